/*
 * Enumerable over the index range [Begin, End) of a list; with Begin 2 and End 5 it yields items
 * 2, 3 and 4. Each GetEnumerator starts at the current Begin, so property changes affect only
 * later enumerations.
 */
using System.Collections;
using System.Collections.Generic;

namespace MinoVel.Collections;

public class ListIndexBasedEnumerable<T>(IList<T> source, int begin, int end) : IEnumerable<T>
{
    #region Properties
    public IList<T> Source  { get => source; set => source  = value; }
    public int      Begin { get => begin; set => begin = value; }
    public int      End   { get => end;   set => end   = value; }
    #endregion

    #region Functions
    public IEnumerator<T> GetEnumerator() => new ListIndexBasedIEnumerator<T>(Source, Begin, Begin, End);
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    #endregion
}
