/*
 * Exercises the Module1 runtime helpers through raw pointers to stack-allocated structs:
 * module-load exception factories, vertex collections, glm vector and matrix maths, the
 * serial-port handle, and the Vivid and MARS control objects. Each test builds its struct on the
 * stack, seeds handle slots through the Handle helper, calls Module1 in a set order and checks the
 * fields by pointer arithmetic. The MARS test flips the static Module1.MarsControlOpen flag and
 * restores it in a finally block, so tests that read the flag later start from false.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class ProgramTests
{
    [Fact]
    public void ModuleLoadFailuresRaiseRuntimeExceptions()
    {
        // The one-argument factory throws a ModuleLoadException that carries the given message
        // unchanged.
        Assert.Equal("m", Assert.Throws<CrtImplementationDetails.ModuleLoadException>(() => Module1.ThrowModuleLoadException("m")).Message);
        var inner = new Exception("i");
        var nested = new Exception("n");
        var e = Assert.Throws<CrtImplementationDetails.ModuleLoadException>(() => Module1.ThrowModuleLoadException("m", inner));
        Assert.True(e.Message == "m" && e.InnerException == inner);
        // The nested factory puts its first argument in InnerException and its second in
        // NestedException.
        var h = Assert.Throws<CrtImplementationDetails.ModuleLoadExceptionHandlerException>(() => Module1.ThrowNestedModuleLoadException(inner, nested));
        Assert.True(h.InnerException == inner && h.NestedException == nested);
    }

    [Fact]
    public void VertexCollectionsAreBuiltClearedResizedAndGuarded()
    {
        // Four ints back the collection: the first two take the construction arguments, the third
        // is reset to zero, and the fourth holds a 4-byte buffer pointer that the clear check
        // reads.
        int* p = stackalloc int[4];
        var c = (VertexCollection*)p;
        Assert.True(Module1.ConstructVertexCollection(c, 3, 2) == c);
        Assert.Equal(new[] { 3, 2, 0 }, new[] { p[0], p[1], p[2] });
        p[2] = 5;
        // The third int was set to 5 just before, so resizing to 4 by 5 must both store the new
        // sizes and zero it again.
        Module1.ResizeVertexCollection(c, 4, 5);
        Assert.Equal(new[] { 4, 5, 0 }, new[] { p[0], p[1], p[2] });
        Module1.ClearVertexCollection(c);
        // Clearing fills the first 120 floats of the buffer with -999999f.
        Assert.All(StdTests.Arr(*(float**)(p + 3), 120), f => Assert.Equal(-999999f, f));
        Module1.DestroyVertexCollection(c);
        // A 20000 by 20000 request must fail with OutOfMemoryException.
        Assert.Throws<OutOfMemoryException>(() => Module1.ConstructVertexCollection(c, 20000, 20000));
    }

    [Fact]
    public void GlmMathsUsesEveryComponent()
    {
        float* v = stackalloc float[] { 1, 2, 3 };
        float* m = stackalloc float[] { 1, 2, 3, 4, 5, 6, 7, 8, 10 };
        float* r = stackalloc float[16];
        // Each result component is v dotted with one consecutive triple of m: 1+4+9=14,
        // 4+10+18=32, 7+16+30=53.
        Module1.MultiplyVectorMatrix((glm.vec3*)r, (glm.vec3*)v, (glm.mat3*)m);
        Assert.Equal(new[] { 14f, 32f, 53f }, StdTests.Arr(r, 3));
        // Writing into the source vector still yields 14, 32, 53, so all inputs are read before
        // any output is stored, and the destination pointer is returned.
        Assert.True(Module1.MultiplyVectorMatrix((glm.vec3*)v, (glm.vec3*)v, (glm.mat3*)m) == (glm.vec3*)v);
        Assert.Equal(new[] { 14f, 32f, 53f }, StdTests.Arr(v, 3));
        Module1.DivideVector((glm.vec3*)r, (glm.vec3*)v, 2);
        Assert.Equal(new[] { 7f, 16f, 26.5f }, StdTests.Arr(r, 3));
        Module1.ScaleMatrix((glm.mat3*)m, 2);
        Assert.Equal(new[] { 2f, 4, 6, 8, 10, 12, 14, 16, 20 }, StdTests.Arr(m, 9));
        float* a = stackalloc float[16];
        for (int i = 0; i < 16; i++)
            a[i] = i * i;
        Module1.TransposeMatrix((glm.mat4*)r, (glm.mat4*)a);
        for (int i = 0; i < 16; i++)
            Assert.Equal(a[i % 4 * 4 + i / 4], r[i]);
        // a+12 holds 144, 169, 196, 225 and a+1 holds 1, 4, 9, 16, so the differences are 143,
        // 165, 187, 209.
        Module1.SubtractVector((glm.vec4*)r, (glm.vec4*)(a + 12), (glm.vec4*)(a + 1));
        Assert.Equal(new[] { 143f, 165f, 187f, 209f }, StdTests.Arr(r, 4));
    }

    [Fact]
    public void SerialPortHandleKeepsAndReleasesThePort()
    {
        gcroot h = default;
        Handle(&h);
        var port = new SerialPort();
        Assert.True(Module1.SetSerialPort(&h, port) == &h);
        Assert.Same(port, Module1.GetSerialPort(&h));
        Module1.FreeSerialPort(&h);
        // Freeing the port zeroes the handle slot.
        Assert.Equal(0, *(int*)&h);
    }

    [Fact]
    public void VividControlGeneratesBaseFrameOnlyFromAnImage()
    {
        VividControl c = default;
        CVvdImage image = default;
        *((byte*)&c + 8) = 1;
        Module1.ConstructVividControl(&c);
        Assert.False(Module1.IsBaseFrameGenerated(&c));
        // A null image returns false and leaves the base frame not generated.
        Assert.False(Module1.ProcessImage(&c, null, false, false));
        Assert.False(Module1.IsBaseFrameGenerated(&c));
        Assert.True(Module1.ProcessImage(&c, &image, false, false));
        Assert.True(Module1.IsBaseFrameGenerated(&c));
    }

    [Fact]
    public void MarsControlReleasesItsPortOnlyWhenOpened()
    {
        MARSControl c = default;
        Handle(&c);
        Module1.SetSerialPort((gcroot*)&c, new SerialPort());
        try
        {
            // While MarsControlOpen is false, destroying the control leaves the port in place.
            Module1.DestroyMarsControl(&c);
            Assert.NotNull(Module1.GetSerialPort((gcroot*)&c));
            Module1.MarsControlOpen = true;
            Module1.DestroyMarsControl(&c);
            Assert.Equal(0, *(int*)&c);
        }
        finally
        {
            // Restoring the static flag keeps this test from changing later tests.
            Module1.MarsControlOpen = false;
        }
    }

    /// <summary>
    /// Allocates a GCHandle with no target and stores its pointer, truncated to 32 bits, in the
    /// first four bytes at h.
    /// </summary>
    static void Handle(void* h) => *(int*)h = (int)GCHandle.ToIntPtr(GCHandle.Alloc(null));
}
