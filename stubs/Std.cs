// Stand-in for the parts of the C++ standard library that Module1 uses, over the same 32-bit
// layout: vectors keep first/last/end at 0/4/8; a string (std.String) keeps its characters inline
// at 0 while its capacity (at 20) is below 16, else a heap pointer at 0, and its length at 16; a
// map keeps its head-node pointer at 0 and its size at 4, in 60-byte nodes (left 0, parent 4,
// right 8, colour 12, is-head 13, key string 16, mapped int 40). Maps are kept ordered but not
// rebalanced.
using System.Runtime.InteropServices;

namespace std
{
    // string
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct String
    {
    }

    // vectors: of VertexCollection*, of 4-byte elements, of strings, of CVIObject*, of VerTexFormat,
    // of VertexFormat, of uint and of bytes
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct CollectionPointerVector
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct Vector
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct StringVector
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct ObjectPointerVector
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct VerTexFormatVector
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct VertexFormatVector
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct UIntVector
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct ByteVector
    {
    }

    // map<string, int>, as its tree
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct Tree
    {
    }

    // A tree node, and its value: pair<const string, int>
    [StructLayout(LayoutKind.Sequential, Size = 60)]
    internal struct TreeNode
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal struct TreeNodeValue
    {
    }

    // iterators: one pointer each
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct TreeIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct UIntIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct StringIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ConstStringIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct VectorIterator
    {
    }

    internal struct Allocator
    {
    }

    internal struct ios_base
    {
        internal int _Flags;
    }

    // complex<double>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct ComplexDouble
    {
    }
}

internal unsafe partial class Module1
{
    private static sbyte* StringChars(std.String* text)
    {
        return *(uint*)((byte*)text + 20) >= 16 ? *(sbyte**)text : (sbyte*)text;
    }

    // The byte allocator behind string storage, under FreeBytes's rule: blocks of 0x1000 bytes or
    // more are aligned and keep the real block pointer 4 bytes before them.
    private static sbyte* AllocateBytes(uint _Count)
    {
        return (sbyte*)(_Count >= 0x1000 ? _aligned_malloc(_Count, 32) : @new(_Count));
    }

    // Deallocates _Count bytes. FreeUInts's count _Count >> 2 reaches 0x1000 bytes exactly when
    // _Count does, so the large-block rule is the same.
    internal static void FreeBytes(sbyte* _Ptr, uint _Count)
    {
        FreeUInts((uint*)_Ptr, _Count >> 2);
    }

    // basic_string::_Tidy_deallocate: back to an inline string of _Newsize characters.
    internal static void TidyString(std.String* text, bool _Built, uint _Newsize)
    {
        uint _Capacity = *(uint*)((byte*)text + 20);
        if (_Built && _Capacity >= 16)
        {
            sbyte* _Ptr = *(sbyte**)text;
            for (uint _Idx = 0; _Idx < _Newsize; _Idx++)
            {
                ((sbyte*)text)[_Idx] = _Ptr[_Idx];
            }
            FreeBytes(_Ptr, _Capacity + 1);
        }
        *(uint*)((byte*)text + 20) = 15;
        *(uint*)((byte*)text + 16) = _Newsize;
        ((sbyte*)text)[_Newsize] = 0;
    }

    // basic_string::assign(_Right, _Roff, _Count)
    internal static std.String* AssignSubstring(std.String* text, std.String* _Right, uint _Roff, uint _Count)
    {
        uint _Right_size = *(uint*)((byte*)_Right + 16);
        if (_Roff > _Right_size)
        {
            throw new System.ArgumentOutOfRangeException("_Roff", "invalid string position");
        }
        if (_Count > _Right_size - _Roff)
        {
            _Count = _Right_size - _Roff;
        }
        sbyte* _Source = StringChars(_Right) + _Roff;
        uint _Capacity = *(uint*)((byte*)text + 20);
        if (_Count > _Capacity)
        {
            // Only a longer string than text itself gets here, so _Source does not lie in text.
            uint _Newcapacity = _Count | 15;
            sbyte* _Ptr = AllocateBytes(_Newcapacity + 1);
            if (_Capacity >= 16)
            {
                FreeBytes(*(sbyte**)text, _Capacity + 1);
            }
            *(sbyte**)text = _Ptr;
            *(uint*)((byte*)text + 20) = _Newcapacity;
        }
        // Copies forward, so a substring of text itself, which lies at or above the target, is safe.
        sbyte* _Chars = StringChars(text);
        for (uint _Idx = 0; _Idx < _Count; _Idx++)
        {
            _Chars[_Idx] = _Source[_Idx];
        }
        _Chars[_Count] = 0;
        *(uint*)((byte*)text + 16) = _Count;
        return(text);
    }

    // basic_string::compare(_Off, _Nx, _Ptr, _Count)
    internal static int CompareSubstring(std.String* text, uint _Off, uint _Nx, sbyte* _Ptr, uint _Count)
    {
        uint _Size = *(uint*)((byte*)text + 16);
        if (_Off > _Size)
        {
            throw new System.ArgumentOutOfRangeException("_Off", "invalid string position");
        }
        if (_Nx > _Size - _Off)
        {
            _Nx = _Size - _Off;
        }
        byte* _Left = (byte*)StringChars(text) + _Off;
        for (uint _Idx = 0; _Idx < _Nx && _Idx < _Count; _Idx++)
        {
            if (_Left[_Idx] != ((byte*)_Ptr)[_Idx])
            {
                return _Left[_Idx] < ((byte*)_Ptr)[_Idx] ? -1 : 1;
            }
        }
        return _Nx < _Count ? -1 : (_Nx > _Count ? 1 : 0);
    }

    // vector<string>: room for _Count more elements.
    internal static void GrowStringVector(std.StringVector* vector, uint _Count)
    {
        byte* _First = *(byte**)vector;
        uint _Size = (uint)((*(byte**)((byte*)vector + 4) - _First) / 24);
        uint _Capacity = (uint)((*(byte**)((byte*)vector + 8) - _First) / 24);
        uint _Newcapacity = _Capacity + _Capacity / 2;
        if (_Newcapacity < _Size + _Count)
        {
            _Newcapacity = _Size + _Count;
        }
        byte* _Newvec = (byte*)AllocateStrings(_Newcapacity, null, true);
        if (_First != null)
        {
            System.Buffer.MemoryCopy(_First, _Newvec, _Size * 24, _Size * 24);
            FreeStrings((std.String*)_First, _Capacity);
        }
        *(byte**)vector = _Newvec;
        *(byte**)((byte*)vector + 4) = _Newvec + _Size * 24;
        *(byte**)((byte*)vector + 8) = _Newvec + _Newcapacity * 24;
    }

    // map<string, int>::operator[]: the mapped int of _Keyval, inserted as 0 when missing.
    internal static int* GetOrInsertValue(std.Tree* map, std.String* _Keyval)
    {
        std.TreeNode* _Head = *(std.TreeNode**)map;
        std.TreeNode* _Parent = _Head;
        std.TreeNode* _Node = *(std.TreeNode**)((byte*)_Head + 4);
        int _Cmp = 0;
        while (*((byte*)_Node + 13) == 0)
        {
            _Cmp = CompareString(_Keyval, (std.String*)((byte*)_Node + 16));
            if (_Cmp == 0)
            {
                return (int*)((byte*)_Node + 40);
            }
            _Parent = _Node;
            _Node = *(std.TreeNode**)((byte*)_Node + (_Cmp < 0 ? 0 : 8));
        }
        std.TreeNode* _New = AllocateTreeNodes(1, null, false);
        *(std.TreeNode**)_New = _Head;
        *(std.TreeNode**)((byte*)_New + 4) = _Parent;
        *(std.TreeNode**)((byte*)_New + 8) = _Head;
        *(ushort*)((byte*)_New + 12) = 0;
        ConstructStringCopy(null, (std.String*)((byte*)_New + 16), _Keyval);
        *(int*)((byte*)_New + 40) = 0;
        if (_Parent == _Head)
        {
            // The first node is the root, the leftmost and the rightmost.
            *(std.TreeNode**)((byte*)_Head + 4) = _New;
            *(std.TreeNode**)_Head = _New;
            *(std.TreeNode**)((byte*)_Head + 8) = _New;
        }
        else if (_Cmp < 0)
        {
            *(std.TreeNode**)_Parent = _New;
            if (*(std.TreeNode**)_Head == _Parent)
            {
                *(std.TreeNode**)_Head = _New;
            }
        }
        else
        {
            *(std.TreeNode**)((byte*)_Parent + 8) = _New;
            if (*(std.TreeNode**)((byte*)_Head + 8) == _Parent)
            {
                *(std.TreeNode**)((byte*)_Head + 8) = _New;
            }
        }
        *(uint*)((byte*)map + 4) += 1;
        return (int*)((byte*)_New + 40);
    }

    // Destroys a node's value: frees its key string.
    internal static void DestroyNodeValue(std.TreeNodeValue* _Val, int _Unused)
    {
        TidyString((std.String*)_Val, true, 0);
    }

    // Erases every node and leaves the tree empty.
    internal static void ClearTree(std.Tree* tree)
    {
        std.TreeNode* _Head = *(std.TreeNode**)tree;
        EraseTree(tree, *(std.TreeNode**)((byte*)_Head + 4));
        *(std.TreeNode**)_Head = _Head;
        *(std.TreeNode**)((byte*)_Head + 4) = _Head;
        *(std.TreeNode**)((byte*)_Head + 8) = _Head;
        *(uint*)((byte*)tree + 4) = 0;
    }

    // ios_base::setf(_Newfmtflags, _Mask)
    internal static int setf(std.ios_base* _Iosbase, int _Newfmtflags, int _Mask)
    {
        int _Oldfmtflags = _Iosbase->_Flags;
        _Iosbase->_Flags = (_Oldfmtflags & ~_Mask) | (_Newfmtflags & _Mask);
        return(_Oldfmtflags);
    }
}
