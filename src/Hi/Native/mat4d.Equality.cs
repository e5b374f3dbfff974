/*
 * Value equality for the matrix: exact comparison of its sixteen elements, and a hash over the
 * same elements in index order.
 */
namespace Hi.Native;

public unsafe partial struct mat4d
{
    /// <summary>
    /// Compares all sixteen values exactly.
    /// </summary>
    public bool Equals(mat4d other)
    {
        for (var i = 0; i < 16; i++)
        {
            // The first differing element ends the scan.
            if (m[i] != other.m[i])
            {
                return false;
            }
        }
        return true;
    }

    public override int GetHashCode()
    {
        var hash = new HashCode();
        for (var i = 0; i < 16; i++)
        {
            hash.Add(m[i]);
        }
        return hash.ToHashCode();
    }
}
