/*
 * Exposes a read-only radial relief angle, measured in radians as its suffix states.
 */
using SyraVo.Resolution;
using System.Runtime.CompilerServices;

namespace Hi.Milling
{
    public interface IGetRadialReliefAngle
    {
        /// <summary>
        /// 腹部余隙角 rad
        /// </summary>
        double RadialReliefAngle_rad { get; }
    }
}
