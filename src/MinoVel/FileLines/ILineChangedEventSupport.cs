/*
 * Declares events that carry an IndexedFileLine when a line begins and when it ends.
 */
using System;

namespace MinoVel.FileLines
{
    public interface ILineChangedEventSupport
    {
        event EventHandler<IndexedFileLine> LineBeginEventHandler;
        event EventHandler<IndexedFileLine> LineEndEventHandler;
    }
}
