/*
 * Generates an Stl using a given two-dimensional polar resolution.
 */
using SyraVo.Resolution;

namespace SyraVo
{
    public interface IGenStl
    {
        Stl GenStl(IPolarResolution2d resolution);
    }
}
