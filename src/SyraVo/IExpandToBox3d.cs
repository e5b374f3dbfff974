/*
 * Expands a box3d_t passed by reference, so the caller's box changes in place.
 */
namespace SyraVo
{
    public interface IExpandToBox3d
    {
        void ExpandToBox3d(ref box3d_t dst);
    }
}
