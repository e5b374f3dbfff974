/*
 * Internal bit flags valued 1, 2, 4 and 8, one bit each, so members can be combined.
 */
using System;

namespace Hi.Internal
{
    [Flags]
    internal enum InternalFlags
    {
    Flag1=1, Flag2=2, Flag4=4, Flag8=8,
    }
}
