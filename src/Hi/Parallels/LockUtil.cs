/*
 * Lock turns Monitor.Enter into a disposable for using blocks. Dispose calls Monitor.Exit, then
 * clears the field, so a second Dispose does nothing instead of exiting the monitor twice.
 */
namespace Hi.Parallels;

public static class LockUtil
{
    public static IDisposable Lock(this object obj)
    {
        return new MonitorLock(obj);
    }

    private sealed class MonitorLock : IDisposable
    {
        object? lockObject;
        public MonitorLock(object lockObject)
        {
            this.lockObject = lockObject;
            Monitor.Enter(lockObject);
        }

        public void Dispose()
        {
            if(lockObject != null)
            {
                Monitor.Exit(lockObject);
                lockObject = null;
            }
        }
    }
}
