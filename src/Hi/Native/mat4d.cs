/*
 * A 4x4 matrix of sixteen doubles held inline in a fixed buffer, with object equality and both
 * operators routed to the typed Equals(mat4d).
 */
namespace Hi.Native;

public unsafe partial struct mat4d : IEquatable<mat4d>
{
    public fixed double m[16];

    public override bool Equals(object? obj)
    {
        if (obj is mat4d other)
        {
            return Equals(other);
        }
        return false;
    }

    public static bool operator ==(mat4d left, mat4d right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(mat4d left, mat4d right)
    {
        return !(left == right);
    }
}
