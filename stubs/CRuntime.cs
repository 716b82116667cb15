// Stand-in for the C runtime and the C++ runtime's operators new and delete: blocks come from the
// process heap (Marshal.AllocHGlobal), as the raw memory that Module1 reads.
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    internal static void* @new(uint _Size)
    {
        // A block past int.MaxValue bytes can't be had in a 32-bit process: fail as bad_alloc does.
        if (_Size > int.MaxValue)
        {
            throw new System.OutOfMemoryException();
        }
        return (void*)Marshal.AllocHGlobal((int)_Size);
    }

    // operator new[]
    internal static void* NewArray(uint _Size)
    {
        return @new(_Size);
    }

    internal static void delete(void* _Block)
    {
        Marshal.FreeHGlobal((System.IntPtr)_Block);
    }

    internal static void delete(void* _Block, uint _Size)
    {
        delete(_Block);
    }

    // Placement delete: the storage belongs to the caller.
    internal static void delete(void* _Block, void* _Place)
    {
    }

    // Throws bad_array_new_length.
    internal static void _Throw_bad_array_new_length()
    {
        throw new System.OutOfMemoryException("bad array new length");
    }

    internal static void _invalid_parameter_noinfo_noreturn()
    {
        System.Environment.FailFast("invalid parameter");
    }

    // The real block pointer is stored 4 bytes before the aligned address.
    internal static void* _aligned_malloc(uint _Size, uint _Alignment)
    {
        byte* _Ptr = (byte*)@new(_Size + _Alignment + 3);
        void* _Result = (void*)(((uint)_Ptr + _Alignment + 3) & ~(_Alignment - 1));
        *(void**)((byte*)_Result - 4) = _Ptr;
        return _Result;
    }

    internal static void _aligned_free(void* _Block)
    {
        if (_Block != null)
        {
            delete(*(void**)((byte*)_Block - 4));
        }
    }
}
