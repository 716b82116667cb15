using System.Runtime.InteropServices;

// The program's own native types, sized by the offsets that Module1 reads and writes.

// A model: the index vector (a std.UIntVector) sits at offset 8.
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct Model
{
}

// A map from model name to index, as its tree header: head-node pointer at 0, size at 4.
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct RigidModels
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct VerTexFormat
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct VertexFormat
{
}

// Width at 0, height at 4, a counter at 8 and the float buffer at 12.
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct VertexCollection
{
}

// The base-frame flag is the byte at offset 8.
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct VividControl
{
}

// Holds the serial port handle (a gcroot) at offset 0.
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct MARSControl
{
}

// An object that holds a tree at offset 112.
[StructLayout(LayoutKind.Sequential, Size = 120)]
internal struct TreeOwner
{
}

internal struct CVIObject
{
}

internal struct CameraData
{
}

internal struct ShaderLoader
{
}
