/*
 * Checks that the native vector and matrix structs store their components as contiguous doubles or
 * floats in declared order. Checks that mat4d equality and hashing look at every one of its
 * sixteen values. The tests reinterpret each struct as a span of primitives through MemoryMarshal,
 * so single components can be read and written directly.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Hi.Native;
using SyraVo;

namespace Tests;

public class NativeLayoutTests
{
    /// <summary>
    /// Reinterprets one mat4d as a span of 16 doubles over the same storage. Because m is passed by
    /// ref, writes through the span change the caller's variable itself.
    /// </summary>
    private static Span<double> Values(ref mat4d m) => MemoryMarshal.Cast<mat4d, double>(MemoryMarshal.CreateSpan(ref m, 1));

    [Fact]
    public void NativeVectors_FromManagedVectors_KeepTheComponentsInOrder()
    {
        var v2 = new vec2d(new vec2d_t(1.5, -2));
        Assert.Equal(new vec2d(1.5, -2), v2);
        Assert.True(v2 != new vec2d(-2, 1.5));
        Assert.Equal([1.5, -2], MemoryMarshal.Cast<vec2d, double>(MemoryMarshal.CreateSpan(ref v2, 1)).ToArray());

        // Converting to vec3f narrows each double to float: 0.1 rounds to the nearest float, and
        // 1e40 is beyond the float maximum of about 3.4e38, so it becomes positive infinity.
        var v3 = new vec3f(new vec3d_t(0.1, 1e40, -3));
        Assert.Equal(new vec3f(0.1f, float.PositiveInfinity, -3), v3);
        Assert.Equal([0.1f, float.PositiveInfinity, -3], MemoryMarshal.Cast<vec3f, float>(MemoryMarshal.CreateSpan(ref v3, 1)).ToArray());
        // 12 bytes is three 4-byte floats with no padding, and 128 bytes is sixteen 8-byte
        // doubles.
        Assert.Equal(12, Unsafe.SizeOf<vec3f>());
        Assert.Equal(128, Unsafe.SizeOf<mat4d>());
    }

    [Fact]
    public void Mat4d_Equality_ComparesAllSixteenValues()
    {
        var a = new mat4d();
        for (var i = 0; i < 16; i++) Values(ref a)[i] = i + 1;
        var b = a;
        Assert.True(a == b);
        Assert.True(a.Equals((object)b));
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        for (var i = 0; i < 16; i++)
        {
            var c = a;
            // c is copied from a on each pass, so exactly one value differs from a each time.
            Values(ref c)[i] = -1;
            Assert.True(a != c, $"value {i}");
        }
        Assert.False(a.Equals(new vec2d(1, 2)));

        var zero = new mat4d();
        var negativeZero = new mat4d();
        // IEEE comparison treats -0.0 as equal to 0.0, so the matrices must compare equal and also
        // hash alike.
        Values(ref negativeZero)[5] = -0.0;
        Assert.Equal(zero, negativeZero);
        Assert.Equal(zero.GetHashCode(), negativeZero.GetHashCode());
    }
}
