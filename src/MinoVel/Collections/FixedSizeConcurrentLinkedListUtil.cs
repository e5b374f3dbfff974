/*
 * Two lock-guarded helpers for a System LinkedList used as a bounded buffer. ThreadSafeEnqueue
 * appends and may drop the oldest item, and GetThreadSafeEnumerable reads a snapshot; both default
 * to locking on the list itself, so callers passing a custom locker must pass the same one to
 * both.
 */
using System.Collections;
using System.Collections.Generic;

namespace MinoVel.Collections;

public static class FixedSizeConcurrentLinkedListUtil
{
    #region Functions
    public static void ThreadSafeEnqueue<T>(this LinkedList<T> delegatorLinkedList, T? data, int bufferCapacity,
                                            object? locker = null)
        where T : class
    {
        // Null items are silently ignored rather than stored.
        if (data == null) return;
        if (locker == null) locker = delegatorLinkedList;
        lock (locker)
        {
            // A bufferCapacity of zero or less means unbounded. With capacity 3 holding [a,b,c],
            // enqueuing d removes a, giving [b,c,d].
            if (bufferCapacity > 0                          &&
                delegatorLinkedList.Count >= bufferCapacity &&
                delegatorLinkedList.Any())
                delegatorLinkedList.RemoveFirst();
            delegatorLinkedList.AddLast(data);
        }
    }

    public static IEnumerable<T> GetThreadSafeEnumerable<T>(this LinkedList<T> delegatorLinkedList, object? locker = null)
    {
        if (locker == null) locker = delegatorLinkedList;
        // Because this is an iterator method, the copy is taken on the first MoveNext, not when
        // the method is called; the items are then yielded outside the lock.
        LinkedList<T> copiedSampleList;
        lock (locker)
            copiedSampleList = new LinkedList<T>(delegatorLinkedList);
        foreach (var value in copiedSampleList)
            yield return value;
    }
    #endregion
}
