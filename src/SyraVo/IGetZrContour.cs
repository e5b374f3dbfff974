/*
 * Returns a list of PairZr contour values for a latitude angle resolution in radians.
 */
using System.Collections.Generic;

namespace SyraVo
{
    public interface IGetZrContour
    {
        IList<PairZr> GetZrContour(double latitudeAngleResolution_rad);
    }
}
