/*
 * Plain min/max corner pair copied from a Box2d, which converts itself back to a Box2d to run
 * ExpandToBox2d.
 */
using SyraVo;

namespace Hi.Native;

public struct box2d
{
    public vec2d min;

    public vec2d max;

    public box2d(Box2d src)
    {
        min = new vec2d(src.Min);
        max = new vec2d(src.Max);
    }

    public void ExpandToBox2d(Box2d dst)
    {
        Box2d box2d = new Box2d(this);
        box2d.ExpandToBox2d(dst);
    }
}
