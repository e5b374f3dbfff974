/*
 * Exposes a time value, as a TimeSpan, that callers can read and overwrite.
 */
using System;

namespace Hi.Physics {
    public interface ITimeGetter {
        TimeSpan Time { get; set; }
    }
}
