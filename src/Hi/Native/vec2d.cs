/*
 * A two-double vector with value equality, where exact component comparison backs Equals, both
 * operators and the hash.
 */
using SyraVo;

namespace Hi.Native;

public struct vec2d : IEquatable<vec2d>
{
    public double x;

    public double y;

    public vec2d(double x, double y)
    {
        this.x = x;
        this.y = y;
    }

    public vec2d(vec2d_t src)
    {
        x = src.x;
        y = src.y;
    }

    public override bool Equals(object? obj)
    {
        if (obj is vec2d other)
        {
            return Equals(other);
        }
        return false;
    }

    public bool Equals(vec2d other)
    {
        // Exact double comparison: a NaN component makes a vector unequal even to itself, while
        // 0.0 and -0.0 compare equal.
        return x == other.x && y == other.y;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, y);
    }

    public static bool operator ==(vec2d left, vec2d right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(vec2d left, vec2d right)
    {
        return !(left == right);
    }
}
