/*
 * Exposes a read-only flute height, measured in millimetres as its suffix states.
 */
using SyraVo.Resolution;
using System.Runtime.CompilerServices;

namespace Hi.Milling
{
    public interface IGetFluteHeight
    {
        /// <summary>
        /// 刃长度
        /// </summary>
        double FluteHeight_mm { get; }
    }
}
