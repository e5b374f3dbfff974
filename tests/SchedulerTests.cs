/*
 * Exercises the task schedulers and lock helpers of Hi.Parallels on real threads. Tasks are queued
 * through Task.Factory.StartNew with an explicit scheduler. RunFour records the peak number of
 * tasks running at once, their start order and the priorities of the threads that ran them. The
 * DistributedQueueTaskScheduler tests need starter.Start before any queued work runs and count
 * workers through the Starting and Ending events. Every wait is bounded by Timeout, so a hang
 * fails the test instead of blocking the run.
 */
using Hi.Parallels;

namespace Tests;

public class SchedulerTests
{
    /// <summary>
    /// Upper bound for every join, spin and WaitAsync in this class.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    private static Task Queue(Action action, TaskScheduler scheduler) =>
        Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, scheduler);

    private static void RunOnThreads(int count, Action action)
    {
        // Background threads cannot keep the process alive if one hangs; Join with Timeout asserts
        // that each one finished.
        var threads = Enumerable.Range(0, count).Select(_ => new Thread(() => action()) { IsBackground = true }).ToList();
        threads.ForEach(t => t.Start());
        Assert.All(threads, t => Assert.True(t.Join(Timeout)));
    }

    private static void WaitUntil(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, Timeout));

    // Queues four tasks, the first of which throws; returns the most that ran at once, the start
    // order and the priorities of the threads that ran them.
    private static async Task<(int MaxRunning, List<int> Order, List<ThreadPriority> Priorities)> RunFour(TaskScheduler scheduler)
    {
        int running = 0, maxRunning = 0;
        var order = new List<int>();
        var priorities = new List<ThreadPriority>();
        var tasks = Enumerable.Range(0, 4).Select(i => Queue(() =>
        {
            // One lock guards order, priorities, running and maxRunning together; running is
            // incremented inside it, so maxRunning records the true peak.
            lock (order)
            {
                order.Add(i);
                priorities.Add(Thread.CurrentThread.Priority);
                maxRunning = Math.Max(maxRunning, ++running);
            }
            // The sleep keeps tasks alive long enough to overlap whenever the scheduler allows
            // more than one at a time.
            Thread.Sleep(30);
            lock (order) { running--; }
            if (i == 0) { throw new InvalidOperationException(); }
        }, scheduler)).ToArray();
        // ContinueWith swallows task 0's fault so the await does not throw; each task's status is
        // checked separately afterwards.
        await Task.WhenAll(tasks).ContinueWith(_ => { }).WaitAsync(Timeout);
        Assert.True(tasks[0].IsFaulted);
        Assert.All(tasks.Skip(1), t => Assert.Equal(TaskStatus.RanToCompletion, t.Status));
        return (maxRunning, order, priorities);
    }

    [Fact]
    public void CurrentThreadTaskScheduler_RunsATaskAtOnceOnTheQueuingThread()
    {
        var threadId = 0;
        // The task runs inline inside StartNew, so it has already finished when Queue returns.
        var task = Queue(() => threadId = Environment.CurrentManagedThreadId, new CurrentThreadTaskScheduler());
        Assert.Equal(TaskStatus.RanToCompletion, task.Status);
        Assert.Equal(Environment.CurrentManagedThreadId, threadId);
    }

    [Fact]
    public async Task PriorityTaskScheduler_WithCapOne_RunsAllTasksOneAtATimeInOrderAtItsPriority()
    {
        // With a cap of 1, tasks never overlap and start in the order they were queued.
        var (maxRunning, order, priorities) = await RunFour(new PriorityTaskScheduler(ThreadPriority.BelowNormal) { MaxDegreeOfParallelism = 1 });
        Assert.Equal(1, maxRunning);
        Assert.Equal([0, 1, 2, 3], order);
        Assert.All(priorities, p => Assert.Equal(ThreadPriority.BelowNormal, p));
    }

    [Fact]
    public async Task PriorityBasedTaskScheduler_WithCapTwo_RunsAllTasksAtMostTwoAtOnceAtItsPriority()
    {
        var (maxRunning, order, priorities) = await RunFour(new PriorityBasedTaskScheduler(ThreadPriority.BelowNormal) { MaxDegreeOfParallelism = 2 });
        // With a cap of 2 the peak may be 1 if the timing produces no overlap, and concurrent
        // starts can reorder, so the order is sorted before comparing.
        Assert.InRange(maxRunning, 1, 2);
        Assert.Equal([0, 1, 2, 3], order.Order());
        Assert.All(priorities, p => Assert.Equal(ThreadPriority.BelowNormal, p));
    }

    [Fact]
    public async Task DistributedQueueTaskScheduler_RunsTasksOnlyAfterStartAndWaitAllReturns()
    {
        var starter = new DistributedQueueTaskStarter(2);
        using var scheduler = new DistributedQueueTaskScheduler(starter, 4, 2);
        int count = 0, started = 0;
        scheduler.Starting += () => Interlocked.Increment(ref started);
        var priorities = new List<ThreadPriority>();
        void Count()
        {
            Interlocked.Increment(ref count);
            lock (priorities) { priorities.Add(Thread.CurrentThread.Priority); }
        }
        var first = Queue(Count, scheduler);
        // Before starter.Start is called, the queued task stays unrun for at least 200 ms.
        await Task.Delay(200);
        Assert.False(first.IsCompleted);
        _ = starter.Start();
        WaitUntil(() => started == 2);
        var tasks = Enumerable.Range(0, 5).Select(_ => Queue(Count, scheduler)).Append(first).ToArray();
        // WaitAll blocks, so it runs on a pool thread where the timeout can bound it.
        await Task.Run(scheduler.WaitAll).WaitAsync(Timeout);
        await Task.WhenAll(tasks).WaitAsync(Timeout);
        Assert.Equal(6, count);
        // Work runs on threads at the starter's ThreadPriority.
        Assert.All(priorities, p => Assert.Equal(starter.ThreadPriority, p));
    }

    [Fact]
    public async Task DistributedQueueTaskScheduler_WaitAllWaitsForARunningTaskAndWorkersEndOnDispose()
    {
        var starter = new DistributedQueueTaskStarter(3);
        var scheduler = new DistributedQueueTaskScheduler(starter, 1, 0);
        Assert.Equal(1, scheduler.MaxWorkingTaskNum);
        // The assertions expect a starter of 3 and a scheduler taking 1 to leave IdleTaskNum at 2.
        Assert.Equal(2, starter.IdleTaskNum);
        int started = 0, ended = 0;
        scheduler.Starting += () => Interlocked.Increment(ref started);
        scheduler.Ending += () => Interlocked.Increment(ref ended);
        // WaitAll with nothing queued returns even before the starter is started.
        await Task.Run(scheduler.WaitAll).WaitAsync(Timeout);
        _ = starter.Start();
        WaitUntil(() => started == 1);

        using var gate = new ManualResetEventSlim();
        // The gate keeps this task running, so WaitAll must wait for running work and not only for
        // queued tasks.
        var task = Queue(() => gate.Wait(Timeout), scheduler);
        var waiting = Task.Run(scheduler.WaitAll);
        await Task.Delay(200);
        Assert.False(waiting.IsCompleted);
        gate.Set();
        await waiting.WaitAsync(Timeout);
        Assert.True(task.IsCompleted);

        // Disposing the scheduler ends its single worker, which raises Ending once.
        scheduler.Dispose();
        WaitUntil(() => ended == 1);
    }

    [Fact]
    public void LockUtil_Lock_ExcludesOtherThreadsUntilDisposedOnce()
    {
        var gate = new object();
        // Lock returns a disposable that holds the monitor, so TryEnter on another thread fails.
        var held = gate.Lock();
        var entered = true;
        RunOnThreads(1, () => entered = Monitor.TryEnter(gate));
        Assert.False(entered);
        held.Dispose();
        // The second Dispose must not exit the monitor again; an extra Monitor.Exit would throw
        // SynchronizationLockException.
        held.Dispose();
        Assert.False(Monitor.IsEntered(gate));

        var count = 0;
        // 20000 unsynchronised increments add up exactly only if the lock excludes the other
        // thread.
        RunOnThreads(2, () =>
        {
            for (var i = 0; i < 10000; i++)
            {
                using (gate.Lock()) { count++; }
            }
        });
        Assert.Equal(20000, count);
    }

    [Fact]
    public void ReaderWriterLockUtil_Locks_HoldTheirModeUntilDisposedOnce()
    {
        using var rw = new ReaderWriterLockSlim();
        var read = rw.ReadLock();
        Assert.True(rw.IsReadLockHeld);
        bool shared = false, writable = true;
        RunOnThreads(1, () =>
        {
            // With the main thread holding a read lock, another thread may also read but cannot
            // write; a timeout of 0 makes the write attempt fail at once.
            shared = rw.TryEnterReadLock(0);
            if (shared) { rw.ExitReadLock(); }
            writable = rw.TryEnterWriteLock(0);
        });
        Assert.True(shared);
        Assert.False(writable);
        read.Dispose();
        read.Dispose();
        Assert.False(rw.IsReadLockHeld);

        using (rw.UpgradeableReadLock())
        {
            Assert.True(rw.IsUpgradeableReadLockHeld);
            // Taking the write lock while holding the upgradeable read lock is allowed even under
            // the default NoRecursion policy.
            var write = rw.WriteLock();
            Assert.True(rw.IsWriteLockHeld);
            write.Dispose();
            write.Dispose();
            Assert.False(rw.IsWriteLockHeld);
        }
        Assert.False(rw.IsUpgradeableReadLockHeld);
    }

    [Fact]
    public void ThreadSafeSet_UnderConcurrentAdds_KeepsEveryItem()
    {
        var set = new ThreadSafeSet<int>(LockRecursionPolicy.NoRecursion);
        var next = -1;
        RunOnThreads(2, () =>
        {
            // Interlocked hands out the distinct values 0 to 1999, so a count of 2000 shows that
            // no concurrent add was lost.
            for (var i = 0; i < 1000; i++) { set.Add(Interlocked.Increment(ref next)); }
        });
        Assert.Equal(2000, set.Count);
        Assert.False(set.Add(5));

        // The clone is a snapshot: removing 5 from the set leaves it in the clone.
        var clone = set.CloneContent();
        Assert.True(set.Remove(5));
        Assert.False(set.Contains(5));
        Assert.Contains(5, clone);
        set.UnionWith([5, 3000]);
        Assert.True(set.TryGetValue(3000, out var found));
        Assert.Equal(3000, found);
        set.Clear();
        Assert.Equal(0, set.Count);

        set.Dispose();
        // Once disposed, even Count throws ObjectDisposedException.
        Assert.Throws<ObjectDisposedException>(() => set.Count);
    }
}
