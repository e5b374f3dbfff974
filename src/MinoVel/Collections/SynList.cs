/*
 * A list wrapper in which most members lock the inner List<T> before using it, so those calls run
 * one at a time across threads. The same object is exposed through Lock, so callers can hold it
 * across a sequence of calls. ToList and the copy constructor take copies under that lock.
 */
using System.Collections;

namespace MinoVel.Collections;

/// <summary>
/// スレッドセーフな List
/// </summary>
/// <typeparam name="T"></typeparam>
public class SynList<T>(int cap = 8) : IList<T>
{
    #region PRIVATE_VALUES

    private List<T> list = new List<T>(cap);

    #endregion PRIVATE_VALUES

    #region INTERFACE

    public SynList(IEnumerable<T> ts) : this()
    {
        list.AddRange(ts);
    }

    public SynList(SynList<T> src) : this()
    {
        // Holds the source's lock while copying, so the copy does not interleave with the source's
        // own locked members.
        lock (src.list)
        {
            list = [.. src.list];
        }
    }

    /// <summary>
    /// Lock is the object every locking member uses; locking it groups several calls into one step.
    /// </summary>
    public object Lock => list;

    public T this[int index]
    {
        get
        {
            lock (list)
            {
                return list[index];
            }
        }

        set
        {
            lock (list)
            {
                list[index] = value;
            }
        }
    }

    public int Count
    {
        get
        {
            lock (list)
            {
                return list.Count;
            }
        }
    }

    public bool IsReadOnly => ((IList<T>)list).IsReadOnly;

    /// <summary>
    /// Data returns the inner list itself, and using it directly skips the lock. Setting it
    /// replaces the object that Lock returns and that later calls lock on.
    /// </summary>
    public List<T> Data { get => list; set => list = value; }

    public void Add(T item)
    {
        lock (list)
        {
            list.Add(item);
        }
    }

    public int AddAndGetIndex(T item)
    {
        // The add and the index read share one lock, so the returned index is where this item was
        // added.
        lock (list)
        {
            list.Add(item);
            return list.Count - 1;
        }
    }

    public void Clear()
    {
        lock (list)
        {
            list.Clear();
        }
    }

    public bool Contains(T item)
    {
        lock (list)
        {
            return list.Contains(item);
        }
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        lock (list)
        {
            list.CopyTo(array, arrayIndex);
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        lock (list)
        {
            return list.GetEnumerator();
        }
    }

    public int IndexOf(T item)
    {
        lock (list)
        {
            return list.IndexOf(item);
        }
    }

    public void Insert(int index, T item)
    {
        lock (list)
        {
            list.Insert(index, item);
        }
    }

    public bool Remove(T item)
    {
        lock (list)
        {
            return list.Remove(item);
        }
    }

    public void RemoveAt(int index)
    {
        lock (list)
        {
            list.RemoveAt(index);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        lock (list)
        {
            return list.GetEnumerator();
        }
    }

    public List<T> ToList()
    {
        lock (list)
        {
            return [.. list];
        }
    }
    #endregion INTERFACE
}
