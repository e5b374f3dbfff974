/*
 * Wraps the read, upgradeable-read and write modes of ReaderWriterLockSlim in disposable objects
 * for using blocks. Each constructor enters its mode on the calling thread, and Dispose exits it
 * once, then clears the field so further Dispose calls do nothing. ReaderWriterLockSlim ties a
 * held lock to its thread, so Dispose must run on the thread that entered it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Hi.Parallels;

public static class ReaderWriterLockUtil
{
    public static IDisposable ReadLock(this ReaderWriterLockSlim obj)
    {
        return new ReaderWriterLockERead(obj);
    }

    private sealed class ReaderWriterLockERead : IDisposable
    {
        private ReaderWriterLockSlim rwLock;

        internal ReaderWriterLockERead(ReaderWriterLockSlim rwLock)
        {
            this.rwLock = rwLock;
            // If entering throws, for example a recursive entry under a NoRecursion policy, no
            // object is returned and nothing is left to release.
            rwLock.EnterReadLock();
        }

        public void Dispose()
        {
            if (rwLock != null)
            {
                rwLock.ExitReadLock();
                rwLock = null;
            }
        }
    }

    public static IDisposable UpgradeableReadLock(this ReaderWriterLockSlim obj)
    {
        return new EUpgradeable(obj);
    }

    private sealed class EUpgradeable : IDisposable
    {
        private ReaderWriterLockSlim rwLock;

        internal EUpgradeable(ReaderWriterLockSlim rwLock)
        {
            this.rwLock = rwLock;
            // Only one thread at a time can hold upgradeable mode; while holding it, that thread
            // may enter write mode, and it must exit write mode before this Dispose runs.
            rwLock.EnterUpgradeableReadLock();
        }

        public void Dispose()
        {
            if (rwLock != null)
            {
                rwLock.ExitUpgradeableReadLock();
                rwLock = null;
            }
        }
    }

    public static IDisposable WriteLock(this ReaderWriterLockSlim obj)
    {
        return new ReaderWriterLockEWrite(obj);
    }

    private sealed class ReaderWriterLockEWrite : IDisposable
    {
        private ReaderWriterLockSlim rwLock;

        public ReaderWriterLockEWrite(ReaderWriterLockSlim rwLock)
        {
            this.rwLock = rwLock;
            rwLock.EnterWriteLock();
        }

        public void Dispose()
        {
            if (rwLock != null)
            {
                rwLock.ExitWriteLock();
                rwLock = null;
            }
        }
    }
}
