/*
 * Enumerator over list indices from Index up to but excluding End. MoveNext reads Source[Index]
 * and then advances, so Current holds the item just read, and before the first MoveNext it holds
 * the default value.
 */
using System.Collections;
using System.Collections.Generic;

namespace MinoVel.Collections;

public class ListIndexBasedIEnumerator<T>(IList<T> source, int index, int begin, int end) : IEnumerator<T>
{
    #region Properties
    public IList<T> Source { get => source; set => source = value; }
    public int      Index { get => index; set => index = value; }
    public int      Begin { get => begin; set => begin = value; }
    public int      End   { get => end;   set => end   = value; }

    public T Current => current;
    object? IEnumerator.Current => current;
    #endregion

    #region Fields
    private T current = default!;
    #endregion

    #region Functions
    public void Dispose() {}

    public bool MoveNext()
    {
        // Stops at End, not at the list's Count.
        if (Index >= End) return false;
        current = Source[Index];
        Index++;
        return true;
    }

    /// <summary>
    /// Returns to Begin, which need not be the starting index given to the constructor.
    /// </summary>
    public void Reset() => Index = Begin;
    #endregion
}
