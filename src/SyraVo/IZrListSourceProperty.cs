/*
 * Holds a settable function that yields an IGetZrList whenever it is invoked.
 */
using System;

namespace SyraVo
{
    public interface IZrListSourceProperty
    {
        Func<IGetZrList> ZrListSource { get; set; }
    }
}
