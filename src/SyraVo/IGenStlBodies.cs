/*
 * Generates a sequence of StlBody items using a given two-dimensional polar resolution.
 */
using SyraVo.Resolution;
using System.Collections.Generic;

namespace SyraVo
{
    public interface IGenStlBodies
    {
        IEnumerable<StlBody> GenStlBodies(IPolarResolution2d resolution);
    }
}
