/*
 * A triangle of three vertices plus a normal, built from explicit values or copied from a Tri3d's
 * ps[0], ps[1], ps[2] and n.
 */
using SyraVo;

namespace Hi.Native;

public struct tri3d
{
    public vec3d p0;

    public vec3d p1;

    public vec3d p2;

    public vec3d n;
    
    public tri3d(vec3d p0, vec3d p1, vec3d p2, vec3d n)
    {
        this.p0 = p0;
        this.p1 = p1;
        this.p2 = p2;
        this.n = n;
    }

    public tri3d(Tri3d src)
    {
        p0 = new vec3d(src.ps[0]);
        p1 = new vec3d(src.ps[1]);
        p2 = new vec3d(src.ps[2]);
        // The normal is copied as given, not recomputed from the three vertices.
        n = new vec3d(src.n);
    }
}
