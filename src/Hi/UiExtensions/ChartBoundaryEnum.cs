/*
 * Chart boundary flags where None is zero and each other member is one combinable bit.
 */
using System;

namespace Hi.UiExtensions
{
    [Flags]
    public enum ChartBoundaryEnum
    {
        None = 0b_0000,
        Fixed = 0b_0001,
        LowerLimit = 0b_0010,
        UpperLimit = 0b_0100,
    }
}
