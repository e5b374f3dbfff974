/*
 * Gives an object a settable TimeSpan timecode that can be read and replaced.
 */
using Hi.Physics;
using System;

namespace Hi.Physics
{
    public interface ITimecoded
    {
        TimeSpan Timecode { get; set; }
    }
}
