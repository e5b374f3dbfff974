/*
 * Lets an object try to produce an RGB color as a vec3d_t, reporting success through the returned
 * bool.
 */
using SyraVo;

namespace Hi.Coloring
{
    public interface IGetRgb
    {
        bool TryGetRgb(out vec3d_t rgb);
    }
}
