// Stand-in for glm's vector and matrix types: single floats, laid out as Module1 reads them.
using System.Runtime.InteropServices;

namespace glm
{
    // vec3
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct bc
    {
    }

    // vec4
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct ch
    {
    }

    // mat3
    [StructLayout(LayoutKind.Sequential, Size = 36)]
    internal struct bb
    {
    }

    // mat4
    [StructLayout(LayoutKind.Sequential, Size = 64)]
    internal struct bm
    {
    }
}
