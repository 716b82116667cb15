// Stand-in for glm's vector and matrix types: single floats, laid out as Module1 reads them.
using System.Runtime.InteropServices;

namespace glm
{
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct vec3
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct vec4
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 36)]
    internal struct mat3
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 64)]
    internal struct mat4
    {
    }
}
