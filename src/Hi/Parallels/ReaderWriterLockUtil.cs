using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Hi.Parallels;

public static class ReaderWriterLockUtil
{
    /// <summary>
    /// Dispose the result to release the read lock; a second Dispose does nothing.
    /// </summary>
    public static IDisposable ReadLock(this ReaderWriterLockSlim obj)
    {
        return new ReaderWriterLockERead(obj);
    }

    private sealed class ReaderWriterLockERead : IDisposable
    {
        private ReaderWriterLockSlim obj;

        internal ReaderWriterLockERead(ReaderWriterLockSlim d)
        {
            obj = d;
            d.EnterReadLock();
        }

        public void Dispose()
        {
            if (obj != null)
            {
                obj.ExitReadLock();
                obj = null;
            }
        }
    }

    /// <summary>
    /// An upgradeable holder may later take WriteLock on the same lock; only one thread can hold
    /// this mode at a time.
    /// </summary>
    public static IDisposable UpgradeableReadLock(this ReaderWriterLockSlim obj)
    {
        return new EUpgradeable(obj);
    }

    private sealed class EUpgradeable : IDisposable
    {
        private ReaderWriterLockSlim obj;

        internal EUpgradeable(ReaderWriterLockSlim d)
        {
            obj = d;
            d.EnterUpgradeableReadLock();
        }

        public void Dispose()
        {
            if (obj != null)
            {
                obj.ExitUpgradeableReadLock();
                obj = null;
            }
        }
    }

    /// <summary>
    /// Dispose must run on the thread that entered, because ReaderWriterLockSlim tracks ownership
    /// per thread.
    /// </summary>
    public static IDisposable WriteLock(this ReaderWriterLockSlim obj)
    {
        return new ReaderWriterLockEWrite(obj);
    }

    private sealed class ReaderWriterLockEWrite : IDisposable
    {
        private ReaderWriterLockSlim obj;

        public ReaderWriterLockEWrite(ReaderWriterLockSlim d)
        {
            obj = d;
            d.EnterWriteLock();
        }

        public void Dispose()
        {
            if (obj != null)
            {
                obj.ExitWriteLock();
                obj = null;
            }
        }
    }
}
