/*
 * A flat, box-expandable 3D triangle that returns apex i as a vec3d_t.
 */
namespace SyraVo
{
    public interface ITri3d: IFlat3d, IExpandToBox3d
    {
        vec3d_t GetApex(int i);
    }
}
