/*
 * Expands a box2d_t passed by reference, so the caller's box changes in place.
 */
namespace SyraVo
{
    public interface IExpandToBox2d
    {
        void ExpandToBox2d(ref box2d_t dst);
    }
}
