/*
 * Guards a HashSet with a ReaderWriterLockSlim. Count, Contains, TryGetValue and CloneContent take
 * the read lock, so they may run together, while every change takes the write lock. Content and
 * ReaderWriterLock are public so callers can lock for compound steps themselves, and any use of
 * Content outside that lock goes around the guard. Dispose releases the lock, after which entering
 * it throws ObjectDisposedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Hi.Parallels;

public class ThreadSafeSet<T> : IDisposable
{
    public ReaderWriterLockSlim ReaderWriterLock => m_ReaderWriterLock;
    private readonly ReaderWriterLockSlim m_ReaderWriterLock;
    public HashSet<T> Content => m_Content;
    private readonly HashSet<T> m_Content;

    public ThreadSafeSet(HashSet<T> src, LockRecursionPolicy lockRecursionPolicy)
    {
        // The given set is stored as is, not copied, so other references to it also reach the
        // guarded content.
        m_Content = src;
        m_ReaderWriterLock = new ReaderWriterLockSlim(lockRecursionPolicy);
    }

    public ThreadSafeSet(LockRecursionPolicy lockRecursionPolicy)
        : this(new HashSet<T>(), lockRecursionPolicy)
    {
    }

    public ThreadSafeSet(int capacity, LockRecursionPolicy lockRecursionPolicy)
        : this(new HashSet<T>(capacity), lockRecursionPolicy)
    {
    }

    public int Count
    {
        get
        {
            // The count can be out of date once the read lock is released, so it cannot guard a
            // later Add or Remove.
            using (ReaderWriterLockUtil.ReadLock(ReaderWriterLock))
            {
                return Content.Count;
            }
        }
    }

    public bool Add(T item)
    {
        using (ReaderWriterLockUtil.WriteLock(ReaderWriterLock))
        {
            // Returns false and leaves the set unchanged when an equal item is already present.
            return Content.Add(item);
        }
    }

    public void Clear()
    {
        using (ReaderWriterLockUtil.WriteLock(ReaderWriterLock))
        {
            Content.Clear();
        }
    }

    public bool Contains(T item)
    {
        using (ReaderWriterLockUtil.ReadLock(ReaderWriterLock))
        {
            return Content.Contains(item);
        }
    }

    public int EnsureCapacity(int capacity)
    {
        using (ReaderWriterLockUtil.WriteLock(ReaderWriterLock))
        {
            return Content.EnsureCapacity(capacity);
        }
    }

    public bool Remove(T item)
    {
        using (ReaderWriterLockUtil.WriteLock(ReaderWriterLock))
        {
            return Content.Remove(item);
        }
    }

    public void TrimExcess()
    {
        using (ReaderWriterLockUtil.WriteLock(ReaderWriterLock))
        {
            Content.TrimExcess();
        }
    }

    public bool TryGetValue(T equalValue, [MaybeNullWhen(false)] out T actualValue)
    {
        using (ReaderWriterLockUtil.ReadLock(ReaderWriterLock))
        {
            // actualValue is the stored instance that the set's comparer finds equal to
            // equalValue, which may differ from the argument.
            return Content.TryGetValue(equalValue, out actualValue);
        }
    }

    public void UnionWith(IEnumerable<T> other)
    {
        using (ReaderWriterLockUtil.WriteLock(ReaderWriterLock))
        {
            // other is fully enumerated while the write lock is held, so readers wait until the
            // whole union is done.
            Content.UnionWith(other);
        }
    }

    public HashSet<T> CloneContent()
    {
        using (ReaderWriterLockUtil.ReadLock(ReaderWriterLock))
        {
            // Returns a snapshot that later changes do not affect; this constructor builds it with
            // the default equality comparer, not the source set's comparer.
            return new HashSet<T>(Content);
        }
    }

    #region IDisposable
    private bool _Disposed = false;
    /// <summary>
    /// _Disposed makes repeated calls do nothing, and with disposing false the lock is left alone.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_Disposed)
        {
            if (disposing)
            {
                ReaderWriterLock.Dispose();
            }

            _Disposed = true;
        }
    }

    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
