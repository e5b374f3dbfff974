/*
 * Declares events that carry an IndexedFile when a file begins and when it ends.
 */
using System;

namespace MinoVel.FileLines
{
    public interface IFileChangedEventSupport
    {
        event EventHandler<IndexedFile> FileBeginEventHandler;
        event EventHandler<IndexedFile> FileEndEventHandler;
    }
}
