/*
 * Exposes a read-only diameter, measured in millimetres as the property suffix states.
 */
using SyraVo.Resolution;
using System.Numerics;
using System.Runtime.CompilerServices;


namespace Hi.Milling
{
    public interface IGetDiameter
    {
        /// <summary>
        /// 直径 mm
        /// </summary>
        double Diameter_mm { get; }
    }
}
