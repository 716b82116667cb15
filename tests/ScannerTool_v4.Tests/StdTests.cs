/*
 * Checks the std container helpers in Module1 by laying out their memory by hand. One test covers
 * the allocators: null for a zero count, 32-byte-aligned blocks above 4096 bytes, and refusal of
 * oversized counts. Other tests cover vectors, strings and the ordered model registry. The helpers
 * at the end build these objects: Put copy-constructs a string from a managed one, Vec writes a
 * vector's first, last and end pointers, Nulled checks that those three words are zero, and Arr
 * copies floats out. Get reads back the characters of a string.
 */
using System;
using Xunit;

public unsafe class StdTests
{
    [Fact]
    public void ArraysAreNullSmallAlignedOrRefusedAndFreedByCount()
    {
        // Each entry pairs an allocator with its matching free call and the element size in bytes;
        // chars are two bytes, so FreeBytes gets twice the count.
        var kinds = new (Func<uint, IntPtr> a, Action<IntPtr, uint> f, uint size)[]
        {
            (n => (IntPtr)Module1.AllocateChars(n, null, true), (p, n) => Module1.FreeBytes((sbyte*)p, 2 * n), 2),
            (n => (IntPtr)Module1.AllocateUInts(n, null, true), (p, n) => Module1.FreeUInts((uint*)p, n), 4),
            (n => (IntPtr)Module1.AllocateVerTexFormats(n, null, true), (p, n) => Module1.FreeVerTexFormats((VerTexFormat*)p, n), 20),
            (n => (IntPtr)Module1.AllocateVertexFormats(n, null, true), (p, n) => Module1.FreeVertexFormats((VertexFormat*)p, n), 24),
            (n => (IntPtr)Module1.AllocateTreeNodes(n, null, true), (p, n) => Module1.FreeTreeNodes((std.TreeNode*)p, n), 60),
            (n => (IntPtr)Module1.AllocateCameraPointers(n, null, true), (p, n) => Module1.FreeUInts((uint*)p, n), 4),
            (n => (IntPtr)Module1.AllocateObjectPointers(n, null, true), (p, n) => Module1.FreeObjectPointers((CVIObject**)p, n), 4),
            (n => (IntPtr)Module1.AllocateStrings(n, null, true), (p, n) => Module1.FreeStrings((std.String*)p, n), 24),
            (n => (IntPtr)Module1.AllocateCollectionPointers(n, null, true), (p, n) => Module1.FreeCollectionPointers((VertexCollection**)p, n), 4),
        };
        foreach (var (a, f, size) in kinds)
        {
            Assert.Equal(IntPtr.Zero, a(0));
            f(a(2), 2);
            // The smallest count whose total reaches 4096 bytes: for size 20, 4115/20 = 205
            // elements, or 4100 bytes; for size 4, 1024 elements, exactly 4096.
            uint n = (4095 + size) / size;
            byte* p = (byte*)a(n);
            Assert.Equal(0u, (uint)p & 31);
            // The 4 bytes just before a large block hold an earlier address, 4 to 35 bytes below
            // the aligned pointer.
            Assert.InRange((uint)(p - *(byte**)(p - 4)), 4u, 35u);
            f((IntPtr)p, n);
            Assert.Equal("bad array new length", Assert.Throws<OutOfMemoryException>(() => a(uint.MaxValue / size + 1)).Message);
            // Even the largest count whose byte total still fits in a uint is refused with the
            // same message.
            Assert.Equal("bad array new length", Assert.Throws<OutOfMemoryException>(() => a(uint.MaxValue / size)).Message);
        }
    }

    [Fact]
    public void VectorsAreFreedByCapacityAndCleared()
    {
        std.VerTexFormatVector a = default;
        std.VertexFormatVector b = default;
        std.StringVector c = default;
        std.ObjectPointerVector d = default;
        std.CollectionPointerVector e = default;
        std.ByteVector f = default;
        // Each capacity is above 4096 bytes, so every vector is freed through the large-block
        // path; the last offset marks one or two live elements.
        Vec(&a, Module1.AllocateVerTexFormats(300, null, true), 20, 6000);
        Vec(&b, Module1.AllocateVertexFormats(200, null, true), 24, 4800);
        // Two of the 200 slots hold strings longer than 15 characters, so destroying the vector
        // must also release their heap buffers.
        Vec(&c, Module1.AllocateStrings(200, null, true), 48, 4800);
        Put(*(std.String**)&c, "a heap string of some length");
        Put(*(std.String**)&c + 1, "another heap string, longer");
        Vec(&d, Module1.AllocateObjectPointers(1100, null, true), 4, 4400);
        Vec(&e, Module1.AllocateCollectionPointers(1100, null, true), 4, 4400);
        Vec(&f, Module1.AllocateChars(2500, null, true), 1, 5000);
        Module1.DestroyVerTexVector(&a);
        Module1.DestroyVertexVector(&b);
        Module1.DestroyStringVector(&c);
        Module1.DestroyObjectVector(&d);
        Module1.DestroyCollectionVector(&e);
        Module1.DestroyByteVector(&f);
        Assert.True(Nulled(&a) && Nulled(&b) && Nulled(&c) && Nulled(&d) && Nulled(&e) && Nulled(&f));
        std.UIntVector t = default;
        uint* u = Module1.AllocateUInts(1100, null, true);
        Vec(&t, u, 8, 4400);
        std.UIntIterator i = default;
        std.VectorIterator w = default;
        // Two uints are live (8 bytes), so end is u + 2 for both the index-vector and the generic
        // iterators.
        Assert.True(*(uint**)Module1.GetIndexVectorBegin(&t, &i) == u && *(uint**)Module1.GetIndexVectorEnd(&t, &i) == u + 2);
        Assert.True(*(uint**)Module1.GetVectorBegin((std.Vector*)&t, &w) == u && *(uint**)Module1.GetVectorEnd((std.Vector*)&t, &w) == u + 2);
        Module1.ClearIndexVector(&t);
        // Clearing moves last back to first but keeps the 1100-element capacity; Tidy then frees
        // it.
        Assert.True(((uint**)&t)[1] == u && ((uint**)&t)[2] == u + 1100);
        Module1.TidyIndexVector(&t);
    }

    [Fact]
    public void StringsCompareAssignCopyAndPushBack()
    {
        std.String a = default, b = default, c = default, d = default;
        Put(&a, "abc");
        Put(&b, "abcdefghijklmnopqrstuvwxyz");
        Put(&c, "abd");
        // "abc" is a prefix of the alphabet and so sorts first, while "abd" sorts after it because
        // 'd' exceeds 'c' at index 2.
        Assert.True(Module1.CompareString(&a, &b) < 0 && Module1.CompareString(&b, &a) > 0 && Module1.CompareString(&c, &b) > 0);
        Assert.True(Module1.StringLess(&a, &b) && Module1.StringLess(&b, &c) && !Module1.StringLess(&c, &a));
        // A null destination is accepted without effect.
        Module1.ConstructStringCopy(null, &d, &b);
        Module1.ConstructStringCopy(null, null, &b);
        // The copy has equal text but its own buffer.
        Assert.True(Get(&d) == Get(&b) && *(sbyte**)&d != *(sbyte**)&b);
        Assert.True(Module1.CompareString(&d, &b) == 0 && !Module1.StringLess(&d, &b) && !Module1.StringLess(&b, &d));
        // Assigning a 26-character string leaves a capacity of at least 16, the heap form.
        Assert.True(Module1.AssignString(&a, &b) == &a && Get(&a) == Get(&b) && *(uint*)((byte*)&a + 20) >= 16);
        // Self-assignment keeps the text.
        Module1.AssignString(&c, &c);
        Assert.Equal("abd", Get(&c));
        std.StringVector v = default;
        var caps = new int[4];
        for (int k = 0; k < 4; k++)
        {
            Module1.PushBackString(&v, k % 2 == 0 ? &b : &c);
            // Capacity in elements: the pointer distance divided by the 24-byte string size.
            caps[k] = (int)(((byte**)&v)[2] - ((byte**)&v)[0]) / 24;
        }
        Assert.Equal(new[] { 1, 2, 3, 4 }, caps);
        // Pushing element 0 of a full vector of 4 makes capacity 6 (4 plus half) and size 5, and
        // the copy still matches b, though its source sat in the old block.
        Module1.PushBackString(&v, *(std.String**)&v);
        std.String* s = *(std.String**)&v;
        Assert.True(((byte**)&v)[2] - (byte*)s == 6 * 24 && ((byte**)&v)[1] - (byte*)s == 5 * 24);
        Assert.Equal(new[] { Get(&b), "abd", Get(&b), "abd", Get(&b) }, new[] { Get(s), Get(s + 1), Get(s + 2), Get(s + 3), Get(s + 4) });
        Module1.DestroyStringVector(&v);
        Assert.True(Nulled(&v));
        // a, b and d hold heap text and are tidied; c is short and stored inline.
        Module1.TidyString(&a, true, 0);
        Module1.TidyString(&b, true, 0);
        Module1.TidyString(&d, true, 0);
    }

    [Fact]
    public void ModelRegistryFindsInsertsAndIsDestroyed()
    {
        TreeOwner owner = default;
        var models = (RigidModels*)((byte*)&owner + 112);
        std.TreeNode* head = Module1.AllocateTreeNodes(1, null, false);
        *(std.TreeNode**)head = ((std.TreeNode**)head)[1] = ((std.TreeNode**)head)[2] = head;
        *((byte*)head + 13) = 1;
        *(std.TreeNode**)models = head;
        std.String k = default, s = default;
        Put(&k, "scanner");
        // A key that is not present gives index 0.
        Assert.Equal(0u, Module1.GetModelIndex(models, &k));
        *Module1.GetOrInsertValue((std.Tree*)models, &k) = 7;
        foreach (var n in new[] { "mmm", "a model name longer than 15", "zebra", "scanner", "a", "mmm", "the longest model name of all" })
        {
            Put(&s, n);
            // Lookup inserts missing names; "mmm" and "scanner" repeat, so six distinct keys
            // remain.
            Module1.GetModelIndex(models, &s);
            Module1.TidyString(&s, true, 0);
        }
        Assert.Equal(7u, Module1.GetModelIndex(models, &k));
        // The second uint of the registry is the node count.
        Assert.Equal(6u, ((uint*)models)[1]);
        // Keys sit 16 bytes into a node; the head's first link reaches the smallest key "a" and
        // its third the largest "zebra".
        Assert.True(Get((std.String*)(*(byte**)head + 16)) == "a" && Get((std.String*)(((byte**)head)[2] + 16)) == "zebra");
        std.TreeIterator i = default;
        Assert.True(*(std.TreeNode**)Module1.GetTreeHead((std.Tree*)models, &i) == head);
        Module1.DestroyInnerContainer(&owner);
        Assert.Equal(0u, ((uint*)models)[1]);
        Module1.TidyString(&k, true, 0);
        Model m = default;
        // The model's vector starts 8 bytes in and holds two of 1100 uints.
        Vec((byte*)&m + 8, Module1.AllocateUInts(1100, null, true), 8, 4400);
        Module1.DestroyModel(&m);
        Assert.True(Nulled((byte*)&m + 8));
    }

    [Fact]
    public void SetFixedFormatReplacesScientificWithFixed()
    {
        var ios = new std.ios_base { _Flags = 0x1000 | 0x10 };
        Assert.True(Module1.SetFixedFormat(&ios) == &ios);
        // Flag 0x1000 is cleared, 0x2000 is set and 0x10 is kept.
        Assert.Equal(0x2000 | 0x10, ios._Flags);
    }

    internal static void Put(std.String* d, string s)
    {
        // A null-terminated buffer, with each char narrowed to one byte, so only single-byte
        // characters are copied correctly.
        sbyte* c = stackalloc sbyte[s.Length + 1];
        for (int i = 0; i < s.Length; i++)
            c[i] = (sbyte)s[i];
        c[s.Length] = 0;
        std.String h = default;
        *(sbyte**)&h = c;
        ((uint*)&h)[4] = (uint)s.Length;
        ((uint*)&h)[5] = 16 | (uint)s.Length;
        Module1.ConstructStringCopy(null, d, &h);
    }

    /// <summary>
    /// At capacity 16 or more the text is behind the first pointer; below that it is inline in the
    /// first 16 bytes.
    /// </summary>
    internal static string Get(std.String* s) => new string(((uint*)s)[5] >= 16 ? *(sbyte**)s : (sbyte*)s, 0, ((int*)s)[4]);

    /// <summary>
    /// Stores a vector's first pointer, then last and end as byte offsets from it.
    /// </summary>
    internal static void Vec(void* v, void* first, int last, int end)
    {
        ((byte**)v)[0] = (byte*)first;
        ((byte**)v)[1] = (byte*)first + last;
        ((byte**)v)[2] = (byte*)first + end;
    }

    /// <summary>
    /// True when the first three 4-byte words are zero, that is, first, last and end are all null.
    /// </summary>
    internal static bool Nulled(void* v) => ((int*)v)[0] == 0 && ((int*)v)[1] == 0 && ((int*)v)[2] == 0;

    internal static float[] Arr(float* p, int n)
    {
        var r = new float[n];
        for (int i = 0; i < n; i++)
            r[i] = p[i];
        return r;
    }
}
