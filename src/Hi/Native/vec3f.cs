/*
 * A three-float vector with value equality, which can be narrowed from a double-precision vec3d_t.
 */
using SyraVo;

namespace Hi.Native;

public struct vec3f : IEquatable<vec3f>
{
    public float x;

    public float y;

    public float z;

    public vec3f(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public vec3f(vec3d_t src)
    {
        // Each cast to float drops precision, for example 0.1 becomes 0.100000001490116, and
        // values beyond float range become infinity.
        x = (float)src.x;
        y = (float)src.y;
        z = (float)src.z;
    }

    public override bool Equals(object? obj)
    {
        if (obj is vec3f other)
        {
            return Equals(other);
        }
        return false;
    }

    public bool Equals(vec3f other)
    {
        // Exact float comparison, so a NaN component never equals anything.
        return x == other.x && y == other.y && z == other.z;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, y, z);
    }

    public static bool operator ==(vec3f left, vec3f right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(vec3f left, vec3f right)
    {
        return !(left == right);
    }
}
