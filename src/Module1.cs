internal unsafe partial class Module1
{
    /// <summary>
    /// Allocates room for _Count two-byte chars. A zero count returns null without allocating, and
    /// a count whose byte size would exceed uint range is rejected before multiplying. When aligned
    /// allocation is requested and the size reaches 4096 bytes, the block is over-allocated, the
    /// returned address is rounded up to 32 bytes and the raw pointer is stored in the 4 bytes just
    /// below it, where the matching free routines read it back. The uint, vertex-format, tree-node,
    /// string and pointer allocators below follow this scheme with their own element sizes.
    /// </summary>
    internal static char* AllocateChars(uint _Count, char* hint, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
        {
            return null;
        }
        if (_Count > uint.MaxValue / 2)
        {
            _Throw_bad_array_new_length();
        }
        void* _Result;
        uint _Size = _Count << 1;
        if (_Try_aligned_allocation && _Size >= 0x1000)
        {
            uint _Alignment = 32;
            // The 35 extra bytes cover up to 31 bytes of rounding plus the 4-byte slot for the raw
            // pointer.
            uint _Block_size = _Size + _Alignment + 3;
            // A block size not above _Size means the addition wrapped around.
            if (_Block_size <= _Size)
            {
                _Throw_bad_array_new_length();
            }
            void* _Ptr = @new(_Block_size);
            if (_Ptr == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            // Adding 35 and clearing the low 5 bits leaves a gap of 4 to 35 bytes below the
            // result. From raw 0x1000 the result is 0x1020, a gap of 32; from 0x101C it is 0x1020,
            // a gap of 4; from 0x101D it is 0x1040, a gap of 35.
            _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
            *(void**)((byte*)_Result - 4) = _Ptr;
        }
        else
        {
            _Result = @new(_Size);
            if (_Result == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return (char*)_Result;
    }

    /// <summary>
    /// The index vector starts 8 bytes into the model; only that vector is tidied.
    /// </summary>
    internal static void DestroyModel(Model* model)
    {
        TidyIndexVector((std.UIntVector*)((byte*)model + 8));
    }

    /// <summary>
    /// The value returned for the name is dereferenced and converted to uint.
    /// </summary>
    internal static uint GetModelIndex(RigidModels* models, std.String* gameModelName)
    {
        return (uint)*GetOrInsertValue((std.Tree*)models, gameModelName);
    }

    internal static void DestroyVerTexVector(std.VerTexFormatVector* vector)
    {
        TidyVerTexVector(vector);
    }

    internal static void DestroyVertexVector(std.VertexFormatVector* vector)
    {
        TidyVertexVector(vector);
    }

    /// <summary>
    /// The iterator receives the pointer stored in the first word of the tree.
    /// </summary>
    internal static std.TreeIterator* GetTreeHead(std.Tree* tree, std.TreeIterator* result)
    {
        *(void**)result = *(void**)tree;
        return(result);
    }

    /// <summary>
    /// Sets the end pointer at offset 4 back to the start pointer, emptying the vector while
    /// keeping its allocation and capacity.
    /// </summary>
    internal static void ClearIndexVector(std.UIntVector* vector)
    {
        *(void**)((byte*)vector + 4) = *(void**)vector;
    }

    /// <summary>
    /// Strings here keep their length at offset 16 and capacity at offset 20; a capacity of 16 or
    /// more means the characters live behind the pointer at offset 0, otherwise inside the string's
    /// own first bytes. The whole of text is compared with the whole of _Right; StringLess does the
    /// same setup and tests for a negative result.
    /// </summary>
    internal static int CompareString(std.String* text, std.String* _Right)
    {
        sbyte* _Right_cstr;
        uint _Right_len = *(uint*)((byte*)_Right + 16);
        if (*(uint*)((byte*)_Right + 20) >= 16)
        {
            _Right_cstr = *(sbyte**)_Right;
        }
        else
        {
            _Right_cstr = (sbyte*)_Right;
        }
        return(CompareSubstring(text, 0, *(uint*)((byte*)text + 16), _Right_cstr, _Right_len));
    }

    /// <summary>
    /// Vectors here are three pointers: first at offset 0, last at 4 and end of capacity at 8. The
    /// capacity is (end - first) / 20 for these 20-byte elements, and all three pointers are nulled
    /// afterwards, so a second tidy does nothing.
    /// </summary>
    internal static void TidyVerTexVector(std.VerTexFormatVector* vector)
    {
        void* _Ptr = *(void**)vector;
        if (_Ptr != null)
        {
            FreeVerTexFormats((VerTexFormat*)_Ptr, (uint)((*(byte**)((byte*)vector + 8) - (byte*)_Ptr) / 20));
            *(void**)vector = null;
            *(void**)((byte*)vector + 4) = null;
            *(void**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Same as TidyVerTexVector with 24-byte elements.
    /// </summary>
    internal static void TidyVertexVector(std.VertexFormatVector* vector)
    {
        void* _Ptr = *(void**)vector;
        if (_Ptr != null)
        {
            FreeVertexFormats((VertexFormat*)_Ptr, (uint)((*(byte**)((byte*)vector + 8) - (byte*)_Ptr) / 24));
            *(void**)vector = null;
            *(void**)((byte*)vector + 4) = null;
            *(void**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Frees the single node whose address is stored in the first word of the tree.
    /// </summary>
    internal static void FreeTreeHead(std.Tree* tree)
    {
        FreeTreeNodes(*(std.TreeNode**)tree, 1);
    }

    /// <summary>
    /// Destroys the nodes under _Rootnode: recursion follows the link at offset 8 while the loop
    /// walks the link at offset 0, and a node whose byte at offset 13 is nonzero ends the walk and
    /// is not freed. The next link is read before the current node is freed, since the node's
    /// memory is gone afterwards.
    /// </summary>
    internal static void EraseTree(std.Tree* tree, std.TreeNode* _Rootnode)
    {
        std.TreeNode* _Node = _Rootnode;
        if (*(sbyte*)((byte*)_Rootnode + 13) == 0)
        {
            do
            {
                EraseTree(tree, *(std.TreeNode**)((byte*)_Node + 8));
                _Node = *(std.TreeNode**)_Node;
                DestroyNodeValue((std.TreeNodeValue*)((byte*)_Rootnode + 16), 0);
                FreeTreeNodes(_Rootnode, 1);
                _Rootnode = _Node;
            }
            while (*(sbyte*)((byte*)_Node + 13) == 0);
        }
    }

    /// <summary>
    /// The shift by 2 divides the byte span by 4, the size of a uint.
    /// </summary>
    internal static void TidyIndexVector(std.UIntVector* vector)
    {
        void* _Ptr = *(void**)vector;
        if (_Ptr != null)
        {
            FreeUInts((uint*)_Ptr, (uint)((*(byte**)((byte*)vector + 8) - (byte*)_Ptr) >> 2));
            *(void**)vector = null;
            *(void**)((byte*)vector + 4) = null;
            *(void**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Wraps the last pointer at offset 4; GetIndexVectorBegin below wraps the first pointer at
    /// offset 0.
    /// </summary>
    internal static std.UIntIterator* GetIndexVectorEnd(std.UIntVector* vector, std.UIntIterator* result)
    {
        *(void**)result = *(void**)((byte*)vector + 4);
        return(result);
    }

    internal static std.UIntIterator* GetIndexVectorBegin(std.UIntVector* vector, std.UIntIterator* result)
    {
        *(void**)result = *(void**)vector;
        return(result);
    }

    /// <summary>
    /// The iterator holds only the string's address.
    /// </summary>
    internal static std.StringIterator* SetStringIterator(std.StringIterator* iterator, std.String* text)
    {
        *(std.String**)iterator = text;
        return(iterator);
    }

    internal static std.ConstStringIterator* SetConstStringIterator(std.ConstStringIterator* iterator, std.String* text)
    {
        *(std.String**)iterator = text;
        return(iterator);
    }

    internal static bool StringLess(std.String* _Left, std.String* _Right)
    {
        sbyte* _Right_cstr;
        uint _Right_len = *(uint*)((byte*)_Right + 16);
        if (*(uint*)((byte*)_Right + 20) >= 16)
        {
            _Right_cstr = *(sbyte**)_Right;
        }
        else
        {
            _Right_cstr = (sbyte*)_Right;
        }
        return CompareSubstring(_Left, 0, *(uint*)((byte*)_Left + 16), _Right_cstr, _Right_len) < 0;
    }

    /// <summary>
    /// Releases a block from AllocateUInts. Counts too large to have been allocated are rejected,
    /// and any failed check ends in _invalid_parameter_noinfo_noreturn. The other free routines
    /// check the same way with their own element sizes.
    /// </summary>
    internal static void FreeUInts(uint* _Ptr, uint _Count)
    {
        if (_Count > uint.MaxValue / 4)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        // The threshold has to match the allocator's, computed from the same count, or an aligned
        // block would be deleted at the wrong address.
        if (_Count * 4 >= 0x1000)
        {
            if (((uint)_Ptr & 31) != 0)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            // The word below the user pointer is where the allocator saved the raw pointer.
            void* _Offset = *(void**)((byte*)_Ptr - 4);
            if (_Offset >= _Ptr)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            // The gap must lie in [4, 35], the only range the allocator's rounding can produce;
            // the raw pointer is what is finally deleted.
            uint _Diff = (uint)((byte*)_Ptr - (byte*)_Offset);
            if (_Diff < 4)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            if (_Diff > 32 + 3)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Ptr = (uint*)_Offset;
        }
        delete(_Ptr);
    }

    /// <summary>
    /// 20-byte elements, matching AllocateVerTexFormats.
    /// </summary>
    internal static void FreeVerTexFormats(VerTexFormat* _Ptr, uint _Count)
    {
        if (_Count > uint.MaxValue / 20)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        if (_Count * 20 >= 0x1000)
        {
            if (((uint)_Ptr & 31) != 0)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            void* _Offset = *(void**)((byte*)_Ptr - 4);
            if (_Offset >= _Ptr)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            uint _Diff = (uint)((byte*)_Ptr - (byte*)_Offset);
            if (_Diff < 4)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            if (_Diff > 32 + 3)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Ptr = (VerTexFormat*)_Offset;
        }
        delete(_Ptr);
    }

    /// <summary>
    /// 24-byte elements, matching AllocateVertexFormats.
    /// </summary>
    internal static void FreeVertexFormats(VertexFormat* _Ptr, uint _Count)
    {
        if (_Count > uint.MaxValue / 24)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        if (_Count * 24 >= 0x1000)
        {
            if (((uint)_Ptr & 31) != 0)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            void* _Offset = *(void**)((byte*)_Ptr - 4);
            if (_Offset >= _Ptr)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            uint _Diff = (uint)((byte*)_Ptr - (byte*)_Offset);
            if (_Diff < 4)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            if (_Diff > 32 + 3)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Ptr = (VertexFormat*)_Offset;
        }
        delete(_Ptr);
    }

    /// <summary>
    /// 60-byte nodes, matching AllocateTreeNodes.
    /// </summary>
    internal static void FreeTreeNodes(std.TreeNode* _Ptr, uint _Count)
    {
        if (_Count > uint.MaxValue / 60)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        if (_Count * 60 >= 0x1000)
        {
            if (((uint)_Ptr & 31) != 0)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            void* _Offset = *(void**)((byte*)_Ptr - 4);
            if (_Offset >= _Ptr)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            uint _Diff = (uint)((byte*)_Ptr - (byte*)_Offset);
            if (_Diff < 4)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            if (_Diff > 32 + 3)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Ptr = (std.TreeNode*)_Offset;
        }
        delete(_Ptr);
    }

    /// <summary>
    /// Same scheme as AllocateChars with 4-byte elements: 1024 uints is the first count to reach
    /// the aligned path.
    /// </summary>
    internal static uint* AllocateUInts(uint _Count, uint* hint, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
        {
            return null;
        }
        if (_Count > uint.MaxValue / 4)
        {
            _Throw_bad_array_new_length();
        }
        void* _Result;
        uint _Size = _Count << 2;
        if (_Try_aligned_allocation && _Size >= 0x1000)
        {
            uint _Alignment = 32;
            uint _Block_size = _Size + _Alignment + 3;
            if (_Block_size <= _Size)
            {
                _Throw_bad_array_new_length();
            }
            void* _Ptr = @new(_Block_size);
            if (_Ptr == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
            *(void**)((byte*)_Result - 4) = _Ptr;
        }
        else
        {
            _Result = @new(_Size);
            if (_Result == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return (uint*)_Result;
    }

    /// <summary>
    /// 20-byte elements; 205 is the first count to reach the aligned path, at 4100 bytes, since 204
    /// gives 4080.
    /// </summary>
    internal static VerTexFormat* AllocateVerTexFormats(uint _Count, VerTexFormat* hint, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
        {
            return null;
        }
        if (_Count > uint.MaxValue / 20)
        {
            _Throw_bad_array_new_length();
        }
        void* _Result;
        uint _Size = _Count * 20;
        if (_Try_aligned_allocation && _Size >= 0x1000)
        {
            uint _Alignment = 32;
            uint _Block_size = _Size + _Alignment + 3;
            if (_Block_size <= _Size)
            {
                _Throw_bad_array_new_length();
            }
            void* _Ptr = @new(_Block_size);
            if (_Ptr == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
            *(void**)((byte*)_Result - 4) = _Ptr;
        }
        else
        {
            _Result = @new(_Size);
            if (_Result == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return (VerTexFormat*)_Result;
    }

    /// <summary>
    /// 24-byte elements; 171 is the first count to reach the aligned path, at 4104 bytes, since 170
    /// gives 4080.
    /// </summary>
    internal static VertexFormat* AllocateVertexFormats(uint _Count, VertexFormat* hint, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
        {
            return null;
        }
        if (_Count > uint.MaxValue / 24)
        {
            _Throw_bad_array_new_length();
        }
        void* _Result;
        uint _Size = _Count * 24;
        if (_Try_aligned_allocation && _Size >= 0x1000)
        {
            uint _Alignment = 32;
            uint _Block_size = _Size + _Alignment + 3;
            if (_Block_size <= _Size)
            {
                _Throw_bad_array_new_length();
            }
            void* _Ptr = @new(_Block_size);
            if (_Ptr == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
            *(void**)((byte*)_Result - 4) = _Ptr;
        }
        else
        {
            _Result = @new(_Size);
            if (_Result == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return (VertexFormat*)_Result;
    }

    /// <summary>
    /// 60-byte nodes; 69 nodes, 4140 bytes, is the first count to reach the aligned path, since 68
    /// gives 4080.
    /// </summary>
    internal static std.TreeNode* AllocateTreeNodes(uint _Count, std.TreeNode* hint, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
        {
            return null;
        }
        if (_Count > uint.MaxValue / 60)
        {
            _Throw_bad_array_new_length();
        }
        void* _Result;
        uint _Size = _Count * 60;
        if (_Try_aligned_allocation && _Size >= 0x1000)
        {
            uint _Alignment = 32;
            uint _Block_size = _Size + _Alignment + 3;
            if (_Block_size <= _Size)
            {
                _Throw_bad_array_new_length();
            }
            void* _Ptr = @new(_Block_size);
            if (_Ptr == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
            *(void**)((byte*)_Result - 4) = _Ptr;
        }
        else
        {
            _Result = @new(_Size);
            if (_Result == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return (std.TreeNode*)_Result;
    }

    /// <summary>
    /// The matrix is read as three consecutive 12-byte vec3 columns; each is scaled in place and
    /// the same matrix returned.
    /// </summary>
    internal static glm.mat3* ScaleMatrix(glm.mat3* matrix, float s)
    {
        ScaleVector((glm.vec3*)matrix, s);
        ScaleVector((glm.vec3*)((byte*)matrix + 12), s);
        ScaleVector((glm.vec3*)((byte*)matrix + 24), s);
        return(matrix);
    }

    /// <summary>
    /// Scales the three floats in place and returns the same vector.
    /// </summary>
    internal static glm.vec3* ScaleVector(glm.vec3* vector, float scalar)
    {
        float* _Values = (float*)vector;
        _Values[0] *= scalar;
        _Values[1] *= scalar;
        _Values[2] *= scalar;
        return(vector);
    }

    /// <summary>
    /// Release only happens while MarsControlOpen is true; otherwise the call does nothing.
    /// </summary>
    internal static void DestroyMarsControl(MARSControl* control)
    {
        if (MarsControlOpen)
        {
            ReleaseMarsControl(control);
        }
    }

    [System.Security.SecuritySafeCritical]
    internal static System.IO.Ports.SerialPort GetSerialPort(gcroot* handle)
    {
        // The handle slot holds the GCHandle as a 32-bit integer; it is turned back into a
        // GCHandle and its target cast to SerialPort.
        System.Runtime.InteropServices.GCHandle _Handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr(*(int*)handle);
        return (System.IO.Ports.SerialPort)_Handle.Target;
    }

    /// <summary>
    /// Replaces the target of the existing handle; no new handle is allocated, so the slot must
    /// already hold one.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough, System.Security.SecurityCritical]
    internal static gcroot* SetSerialPort(gcroot* handle, System.IO.Ports.SerialPort t)
    {
        System.Runtime.InteropServices.GCHandle _Handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr(*(int*)handle);
        _Handle.Target = t;
        return(handle);
    }

    /// <summary>
    /// Frees the handle and writes 0 into the slot, so the slot no longer refers to the freed
    /// handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough, System.Security.SecurityCritical]
    internal static void FreeSerialPort(gcroot* handle)
    {
        System.Runtime.InteropServices.GCHandle _Handle = (System.Runtime.InteropServices.GCHandle)new System.IntPtr(*(int*)handle);
        _Handle.Free();
        *(int*)handle = 0;
    }

    internal static ShaderLoader* ConstructShaderLoader(ShaderLoader* loader)
    {
        return(loader);
    }

    internal static void DestroyShaderLoader(ShaderLoader* loader)
    {
    }

    internal static void DestroyInnerContainer(TreeOwner* owner)
    {
        // The container starts at offset 112 in owner. ClearTree runs before FreeTreeHead on the
        // same address.
        std.Tree* tree = (std.Tree*)((byte*)owner + 112);
        ClearTree(tree);
        FreeTreeHead(tree);
    }

    internal static void DestroyByteVector(std.ByteVector* vector)
    {
        TidyByteVector(vector);
    }

    /// <summary>
    /// Element size is 1, so the byte span is the capacity directly.
    /// </summary>
    internal static void TidyByteVector(std.ByteVector* vector)
    {
        void* _Ptr = *(void**)vector;
        if (_Ptr != null)
        {
            FreeBytes((sbyte*)_Ptr, (uint)(*(byte**)((byte*)vector + 8) - (byte*)_Ptr));
            *(void**)vector = null;
            *(void**)((byte*)vector + 4) = null;
            *(void**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Self-assignment is skipped; otherwise the whole of _Right, from position 0 with the largest
    /// count, is copied.
    /// </summary>
    internal static std.String* AssignString(std.String* text, std.String* _Right)
    {
        if (text != _Right)
        {
            AssignSubstring(text, _Right, 0, unchecked((uint)(-1)));
        }
        return(text);
    }

    /// <summary>
    /// Stores w at offset 0, h at 4 and 0 at 8, then allocates w * h * 6 floats at offset 12. For
    /// 640 by 480 that is 1,843,200 floats, or 7,372,800 bytes. If the float count times 4 would
    /// exceed uint range, the request saturates at uint.MaxValue instead of wrapping to a small
    /// size.
    /// </summary>
    internal static VertexCollection* ConstructVertexCollection(VertexCollection* collection, int w, int h)
    {
        *(int*)collection = w;
        *(int*)((byte*)collection + 4) = h;
        *(int*)((byte*)collection + 8) = 0;
        uint _Size = (uint)(w * h * 3 * 2);
        uint _Mul_result;
        if (_Size <= uint.MaxValue / 4)
        {
            _Mul_result = _Size << 2;
        }
        else
        {
            _Mul_result = uint.MaxValue;
        }
        *(void**)((byte*)collection + 12) = NewArray(_Mul_result);
        return(collection);
    }

    /// <summary>
    /// Frees only the float buffer at offset 12; w, h and the counter keep their values.
    /// </summary>
    internal static void DestroyVertexCollection(VertexCollection* collection)
    {
        delete(*(void**)((byte*)collection + 12), 4u);
    }

    /// <summary>
    /// The old buffer is freed before the new one is allocated, so no contents are kept; the
    /// counter at offset 8 is reset to 0 as in construction.
    /// </summary>
    internal static void ResizeVertexCollection(VertexCollection* collection, int w, int h)
    {
        delete(*(void**)((byte*)collection + 12), 4u);
        *(int*)collection = w;
        *(int*)((byte*)collection + 4) = h;
        *(int*)((byte*)collection + 8) = 0;
        uint _Size = (uint)(w * h * 3 * 2);
        uint _Mul_result;
        if (_Size <= uint.MaxValue / 4)
        {
            _Mul_result = _Size << 2;
        }
        else
        {
            _Mul_result = uint.MaxValue;
        }
        *(void**)((byte*)collection + 12) = NewArray(_Mul_result);
    }

    /// <summary>
    /// Fills all h * w * 6 floats with -999999; nothing is written when that product is zero or
    /// negative.
    /// </summary>
    internal static void ClearVertexCollection(VertexCollection* collection)
    {
        int _Idx = *(int*)((byte*)collection + 4) * *(int*)collection * 3 * 2;
        float* _Ptr = *(float**)((byte*)collection + 12);
        if (0 < _Idx)
        {
            do
            {
                *_Ptr = -999999;
                _Idx--;
                _Ptr = (float*)((byte*)_Ptr + 4);
            }
            while (_Idx > 0);
        }
    }

    /// <summary>
    /// Calls setf with these two values and returns the same stream.
    /// </summary>
    internal static std.ios_base* SetFixedFormat(std.ios_base* _Iosbase)
    {
        setf(_Iosbase, 8192, 12288);
        return(_Iosbase);
    }

    /// <summary>
    /// A fresh control has a zero byte at offset 8, so IsBaseFrameGenerated reports false until
    /// something sets it.
    /// </summary>
    internal static VividControl* ConstructVividControl(VividControl* control)
    {
        *(sbyte*)((byte*)control + 8) = 0;
        *(int*)control = 0;
        *(int*)((byte*)control + 12) = 0;
        return(control);
    }

    internal static bool IsBaseFrameGenerated(VividControl* control)
    {
        return *(byte*)((byte*)control + 8) != 0;
    }

    /// <summary>
    /// Forwards to ProcessImageWithMode with mode 1.
    /// </summary>
    internal static bool ProcessImage(VividControl* control, CVvdImage* ImageData, bool bLog, bool bDark)
    {
        return ProcessImageWithMode(control, ImageData, bLog, bDark, 1);
    }

    /// <summary>
    /// Divides each component by scalar; a zero scalar gives infinities or NaN under IEEE float
    /// rules rather than an exception.
    /// </summary>
    internal static glm.vec3* DivideVector(glm.vec3* result, glm.vec3* v, float scalar)
    {
        float* _Out = (float*)result;
        float* _In = (float*)v;
        _Out[0] = _In[0] / scalar;
        _Out[1] = _In[1] / scalar;
        _Out[2] = _In[2] / scalar;
        return(result);
    }

    internal static void DestroyObjectVector(std.ObjectPointerVector* vector)
    {
        TidyObjectVector(vector);
    }

    /// <summary>
    /// Appends a copy of _Val. Elements are 24-byte strings, with first at offset 0, last at 4 and
    /// end of capacity at 8. The first branch handles _Val lying inside the vector itself.
    /// </summary>
    internal static void PushBackString(std.StringVector* vector, std.String* _Val)
    {
        std.String* _Mylast = *(std.String**)((byte*)vector + 4);
        // _Val counts as an element when it lies in [first, last); its index is saved before any
        // growth.
        if (_Val < _Mylast && *(std.String**)vector <= _Val)
        {
            int _Idx = (int)(((byte*)_Val - *(byte**)vector) / 24);
            if (_Mylast == *(std.String**)((byte*)vector + 8))
            {
                GrowStringVector(vector, 1);
            }
            // Recomputed from the index because GrowStringVector may have moved the storage.
            std.String* _Source = (std.String*)(*(byte**)vector + _Idx * 24);
            std.String* _Obj = *(std.String**)((byte*)vector + 4);
            try
            {
                if (_Obj != null)
                {
                    ConstructStringCopy(null, _Obj, _Source);
                }
            }
            catch
            {
                // On failure the slot is passed to delete and the exception rethrown; because last
                // is advanced only after a successful copy, the size is unchanged.
                delete(_Obj, _Obj);
                throw;
            }
            *(byte**)((byte*)vector + 4) += 24;
        }
        else
        {
            // Growth happens only when last has reached end of capacity.
            if (_Mylast == *(std.String**)((byte*)vector + 8))
            {
                GrowStringVector(vector, 1);
            }
            ConstructStringCopy((std.Allocator*)vector, *(std.String**)((byte*)vector + 4), _Val);
            *(byte**)((byte*)vector + 4) += 24;
        }
    }

    internal static void DestroyStringVector(std.StringVector* vector)
    {
        TidyStringVector(vector);
    }

    internal static void DestroyCollectionVector(std.CollectionPointerVector* vector)
    {
        TidyCollectionVector(vector);
    }

    /// <summary>
    /// Frees the pointer array only; the objects it points to are not released here.
    /// </summary>
    internal static void TidyObjectVector(std.ObjectPointerVector* vector)
    {
        void* _Ptr = *(void**)vector;
        if (_Ptr != null)
        {
            FreeObjectPointers((CVIObject**)_Ptr, (uint)((*(byte**)((byte*)vector + 8) - (byte*)_Ptr) >> 2));
            *(void**)vector = null;
            *(void**)((byte*)vector + 4) = null;
            *(void**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Each string from first to last is tidied before the block is freed by its capacity of (end -
    /// first) / 24 elements; the pointers are then nulled.
    /// </summary>
    internal static void TidyStringVector(std.StringVector* vector)
    {
        void* _Ptr = *(void**)vector;
        if (_Ptr != null)
        {
            std.String* _Last = *(std.String**)((byte*)vector + 4);
            std.String* _First = (std.String*)_Ptr;
            if (_First != _Last)
            {
                do
                {
                    TidyString(_First, true, 0);
                    _First = (std.String*)((byte*)_First + 24);
                }
                while (_First != _Last);
            }
            _Ptr = *(void**)vector;
            FreeStrings((std.String*)_Ptr, (uint)((*(byte**)((byte*)vector + 8) - (byte*)_Ptr) / 24));
            *(void**)vector = null;
            *(void**)((byte*)vector + 4) = null;
            *(void**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// Wraps the last pointer at offset 4; GetVectorBegin wraps the first pointer at offset 0.
    /// </summary>
    internal static std.VectorIterator* GetVectorEnd(std.Vector* vector, std.VectorIterator* result)
    {
        *(void**)result = *(void**)((byte*)vector + 4);
        return(result);
    }

    internal static std.VectorIterator* GetVectorBegin(std.Vector* vector, std.VectorIterator* result)
    {
        *(void**)result = *(void**)vector;
        return(result);
    }

    /// <summary>
    /// Same as TidyObjectVector with 4-byte pointer elements; the collections pointed to are not
    /// freed here.
    /// </summary>
    internal static void TidyCollectionVector(std.CollectionPointerVector* vector)
    {
        void* _Ptr = *(void**)vector;
        if (_Ptr != null)
        {
            FreeCollectionPointers((VertexCollection**)_Ptr, (uint)((*(byte**)((byte*)vector + 8) - (byte*)_Ptr) >> 2));
            *(void**)vector = null;
            *(void**)((byte*)vector + 4) = null;
            *(void**)((byte*)vector + 8) = null;
        }
    }

    /// <summary>
    /// The matrix is read as nine floats, each group of three being a column, so each output is the
    /// dot product of v with one column, v times m. With m's first column (1, 2, 0) and v (3, 4,
    /// 5), out[0] is 3 + 8 = 11. v is read into locals first, so result may be the same vector as
    /// v.
    /// </summary>
    internal static glm.vec3* MultiplyVectorMatrix(glm.vec3* result, glm.vec3* v, glm.mat3* m)
    {
        float* _Out = (float*)result;
        float* _M = (float*)m;
        float _New_val_x = ((float*)v)[0];
        float _New_val_y = ((float*)v)[1];
        float _New_val_z = ((float*)v)[2];
        _Out[0] = _M[1] * _New_val_y + _New_val_x * _M[0] + _M[2] * _New_val_z;
        _Out[1] = _M[3] * _New_val_x + _M[4] * _New_val_y + _M[5] * _New_val_z;
        _Out[2] = _M[6] * _New_val_x + _M[7] * _New_val_y + _M[8] * _New_val_z;
        return result;
    }

    /// <summary>
    /// Frees the pointer array only, using the FreeUInts checks for 4-byte elements.
    /// </summary>
    internal static void FreeObjectPointers(CVIObject** _Ptr, uint _Count)
    {
        if (_Count > uint.MaxValue / 4)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        if (_Count * 4 >= 0x1000)
        {
            if (((uint)_Ptr & 31) != 0)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            void* _Offset = *(void**)((byte*)_Ptr - 4);
            if (_Offset >= _Ptr)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            uint _Diff = (uint)((byte*)_Ptr - (byte*)_Offset);
            if (_Diff < 4)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            if (_Diff > 32 + 3)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Ptr = (CVIObject**)_Offset;
        }
        delete(_Ptr);
    }

    /// <summary>
    /// 24-byte strings; the strings themselves have to be tidied beforehand, as TidyStringVector
    /// does.
    /// </summary>
    internal static void FreeStrings(std.String* _Ptr, uint _Count)
    {
        if (_Count > uint.MaxValue / 24)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        if (_Count * 24 >= 0x1000)
        {
            if (((uint)_Ptr & 31) != 0)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            void* _Offset = *(void**)((byte*)_Ptr - 4);
            if (_Offset >= _Ptr)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            uint _Diff = (uint)((byte*)_Ptr - (byte*)_Offset);
            if (_Diff < 4)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            if (_Diff > 32 + 3)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Ptr = (std.String*)_Offset;
        }
        delete(_Ptr);
    }

    /// <summary>
    /// Same scheme as AllocateUInts with 4-byte pointer elements.
    /// </summary>
    internal static CameraData** AllocateCameraPointers(uint _Count, CameraData** hint, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
        {
            return null;
        }
        if (_Count > uint.MaxValue / 4)
        {
            _Throw_bad_array_new_length();
        }
        void* _Result;
        uint _Size = _Count << 2;
        if (_Try_aligned_allocation && _Size >= 0x1000)
        {
            uint _Alignment = 32;
            uint _Block_size = _Size + _Alignment + 3;
            if (_Block_size <= _Size)
            {
                _Throw_bad_array_new_length();
            }
            void* _Ptr = @new(_Block_size);
            if (_Ptr == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
            *(void**)((byte*)_Result - 4) = _Ptr;
        }
        else
        {
            _Result = @new(_Size);
            if (_Result == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return (CameraData**)_Result;
    }

    /// <summary>
    /// Frees the pointer array only, with the 4-byte element checks.
    /// </summary>
    internal static void FreeCollectionPointers(VertexCollection** _Ptr, uint _Count)
    {
        if (_Count > uint.MaxValue / 4)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        if (_Count * 4 >= 0x1000)
        {
            if (((uint)_Ptr & 31) != 0)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            void* _Offset = *(void**)((byte*)_Ptr - 4);
            if (_Offset >= _Ptr)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            uint _Diff = (uint)((byte*)_Ptr - (byte*)_Offset);
            if (_Diff < 4)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            if (_Diff > 32 + 3)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Ptr = (VertexCollection**)_Offset;
        }
        delete(_Ptr);
    }

    /// <summary>
    /// Same scheme as AllocateUInts with 4-byte pointer elements.
    /// </summary>
    internal static CVIObject** AllocateObjectPointers(uint _Count, CVIObject** hint, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
        {
            return null;
        }
        if (_Count > uint.MaxValue / 4)
        {
            _Throw_bad_array_new_length();
        }
        void* _Result;
        uint _Size = _Count << 2;
        if (_Try_aligned_allocation && _Size >= 0x1000)
        {
            uint _Alignment = 32;
            uint _Block_size = _Size + _Alignment + 3;
            if (_Block_size <= _Size)
            {
                _Throw_bad_array_new_length();
            }
            void* _Ptr = @new(_Block_size);
            if (_Ptr == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
            *(void**)((byte*)_Result - 4) = _Ptr;
        }
        else
        {
            _Result = @new(_Size);
            if (_Result == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return (CVIObject**)_Result;
    }

    /// <summary>
    /// 24-byte strings; 171 strings is the first count to reach the aligned path.
    /// </summary>
    internal static std.String* AllocateStrings(uint _Count, std.String* hint, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
        {
            return null;
        }
        if (_Count > uint.MaxValue / 24)
        {
            _Throw_bad_array_new_length();
        }
        void* _Result;
        uint _Size = _Count * 24;
        if (_Try_aligned_allocation && _Size >= 0x1000)
        {
            uint _Alignment = 32;
            uint _Block_size = _Size + _Alignment + 3;
            if (_Block_size <= _Size)
            {
                _Throw_bad_array_new_length();
            }
            void* _Ptr = @new(_Block_size);
            if (_Ptr == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
            *(void**)((byte*)_Result - 4) = _Ptr;
        }
        else
        {
            _Result = @new(_Size);
            if (_Result == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return (std.String*)_Result;
    }

    /// <summary>
    /// Same scheme as AllocateUInts with 4-byte pointer elements.
    /// </summary>
    internal static VertexCollection** AllocateCollectionPointers(uint _Count, VertexCollection** hint, bool _Try_aligned_allocation)
    {
        if (_Count == 0)
        {
            return null;
        }
        if (_Count > uint.MaxValue / 4)
        {
            _Throw_bad_array_new_length();
        }
        void* _Result;
        uint _Size = _Count << 2;
        if (_Try_aligned_allocation && _Size >= 0x1000)
        {
            uint _Alignment = 32;
            uint _Block_size = _Size + _Alignment + 3;
            if (_Block_size <= _Size)
            {
                _Throw_bad_array_new_length();
            }
            void* _Ptr = @new(_Block_size);
            if (_Ptr == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
            *(void**)((byte*)_Result - 4) = _Ptr;
        }
        else
        {
            _Result = @new(_Size);
            if (_Result == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return (VertexCollection**)_Result;
    }

    /// <summary>
    /// A null destination does nothing. Size and capacity are zeroed first so TidyString and
    /// AssignSubstring see an empty inline string before the copy.
    /// </summary>
    internal static void ConstructStringCopy(std.Allocator* allocator, std.String* _Ptr, std.String* source)
    {
        if (_Ptr == null)
        {
            return;
        }
        try
        {
            *(int*)((byte*)_Ptr + 16) = 0;
            *(int*)((byte*)_Ptr + 20) = 0;
            TidyString(_Ptr, false, 0);
            AssignSubstring(_Ptr, source, 0, uint.MaxValue);
        }
        catch
        {
            // If the copy throws, the destination is passed to delete and the exception rethrown.
            delete(_Ptr, _Ptr);
            throw;
        }
    }

    /// <summary>
    /// Runs the main window on an STA thread with visual styles enabled; the window is disposed
    /// whether Run returns or throws, and any exception is rethrown after disposal.
    /// </summary>
    [System.STAThread]
    internal static void Main(string[] args)
    {
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
        ScannerTool_v4.WindowMain mainWindow = new ScannerTool_v4.WindowMain();
        try
        {
            System.Windows.Forms.Application.Run(mainWindow);
        }
        catch
        {
            mainWindow.Dispose();
            throw;
        }
        mainWindow.Dispose();
    }

    /// <summary>
    /// Writes the transpose, result[4 * i + j] = m[4 * j + i], so result[1] takes m[4]. result and
    /// m must be different matrices, because result is zeroed before m is read.
    /// </summary>
    internal static glm.mat4* TransposeMatrix(glm.mat4* result, glm.mat4* m)
    {
        float* _Dst = (float*)result;
        float* _Src = (float*)m;
        _Dst[0] = 0;
        _Dst[1] = 0;
        _Dst[2] = 0;
        _Dst[3] = 0;
        _Dst[4] = 0;
        _Dst[5] = 0;
        _Dst[6] = 0;
        _Dst[7] = 0;
        _Dst[8] = 0;
        _Dst[9] = 0;
        _Dst[10] = 0;
        _Dst[11] = 0;
        _Dst[12] = 0;
        _Dst[13] = 0;
        _Dst[14] = 0;
        _Dst[15] = 0;
        _Dst[0] = _Src[0];
        _Dst[1] = _Src[4];
        _Dst[2] = _Src[8];
        _Dst[3] = _Src[12];
        _Dst[4] = _Src[1];
        _Dst[5] = _Src[5];
        _Dst[6] = _Src[9];
        _Dst[7] = _Src[13];
        _Dst[8] = _Src[2];
        _Dst[9] = _Src[6];
        _Dst[10] = _Src[10];
        _Dst[11] = _Src[14];
        _Dst[12] = _Src[3];
        _Dst[13] = _Src[7];
        _Dst[14] = _Src[11];
        _Dst[15] = _Src[15];
        return(result);
    }

    /// <summary>
    /// Component-wise difference of all four floats; each output is written after its own inputs
    /// are read, so result may be the same vector as left or right.
    /// </summary>
    internal static glm.vec4* SubtractVector(glm.vec4* result, glm.vec4* left, glm.vec4* right)
    {
        float* _Out = (float*)result;
        float* _Left = (float*)left;
        float* _Right = (float*)right;
        _Out[0] = _Left[0] - _Right[0];
        _Out[1] = _Left[1] - _Right[1];
        _Out[2] = _Left[2] - _Right[2];
        _Out[3] = _Left[3] - _Right[3];
        return(result);
    }

    /// <summary>
    /// Wraps both exceptions in a ModuleLoadExceptionHandlerException and throws; the method never
    /// returns normally.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException)
    {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// The two overloads differ only in whether an inner exception is attached.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }
}
