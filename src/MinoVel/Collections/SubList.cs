/*
 * A live, editable window onto the index range [beginIndex, endIndex) of another IList. Reads and
 * writes are shifted by beginIndex into the source. Each insert or remove goes to the source, and
 * endIndex moves with it to keep Count right. Changes made to the source directly do not update
 * the window's bounds.
 */
using System.Collections;

namespace MinoVel.Collections;

/// <summary>
/// 操作可能な List の一部
/// </summary>
/// <typeparam name="T"></typeparam>
public class SubList<T> : IList<T>
{
    #region PRIVATE_VALUES

    private IList<T> source = null;

    private int beginIndex = 0;

    private int endIndex = 0;

    #endregion PRIVATE_VALUES

    #region INTERFACE

    public SubList(IList<T> source, int beginIndex, int endIndex)
    {
        this.source = source;
        this.beginIndex = beginIndex;
        this.endIndex = endIndex;
    }

    public T this[int index]
    {
        get => source[beginIndex + index];

        set => source[beginIndex + index] = value;
    }

    public int Count => endIndex - beginIndex;

    public bool IsReadOnly => source.IsReadOnly;

    public void Add(T item)
    {
        // Inserting at endIndex places the item just after the window's last element and pushes
        // any later source items up.
        source.Insert(endIndex, item);
        endIndex++;
    }

    public void Clear()
    {
        // Removes from the last index downward, so no removal shifts the indexes still to be
        // removed.
        for (int i = endIndex - 1; i >= beginIndex; i--)
            source.RemoveAt(i);

        endIndex = beginIndex;
    }

    public bool Contains(T item)
    {
        for (int i = beginIndex; i < endIndex; i++)
            if (EqualityComparer<T>.Default.Equals(source[i], item))
                return true;

        return false;
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        for (int i = beginIndex; i < endIndex; i++)
            array[arrayIndex++] = source[i];
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = beginIndex; i < endIndex; i++)
            yield return source[i];
    }

    public int IndexOf(T item)
    {
        for (int i = beginIndex; i < endIndex; i++)
            if (EqualityComparer<T>.Default.Equals(source[i], item))
                return i - beginIndex;

        return -1;
    }

    public void Insert(int index, T item)
    {
        source.Insert(beginIndex + index, item);
        endIndex++;
    }

    public bool Remove(T item)
    {
        int idx = IndexOf(item);
        if (idx < 0) return false;

        RemoveAt(idx);
        return true;
    }

    public void RemoveAt(int index)
    {
        source.RemoveAt(beginIndex + index);
        endIndex--;
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion INTERFACE
}
