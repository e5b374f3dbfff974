/*
 * A task scheduler that puts queued tasks into a bounded blocking queue, which a fixed number of
 * worker loops drain. Those loops are added to a DistributedQueueTaskStarter at construction and
 * only run once that starter is started. taskCount counts tasks queued but not yet finished, and
 * the event is set whenever it drops to zero, which is what WaitAll blocks on. Dispose cancels the
 * loops and waits for all of them to exit before disposing shared objects.
 */
using System.Collections.Concurrent;

namespace Hi.Parallels;

public class DistributedQueueTaskScheduler : TaskScheduler, IDisposable
{
	private readonly CancellationTokenSource cts;

	private readonly ManualResetEventSlim mres;

	private Action? starting;

	private Action? ending;

	private readonly BlockingCollection<Task> bc;

	private int taskCount;

	private int workingCount;

	private bool disposed;

	public int MaxWorkingTaskNum { get; }

	public event Action? Starting
	{
		add
		{
			// Lock-free subscribe that retries the compare-exchange until no other thread has
			// changed the delegate in between.
			Action current = starting;
			Action expected;
			do
			{
				expected = current;
				Action combined = (Action)Delegate.Combine(expected, value);
				current = Interlocked.CompareExchange(ref starting, combined, expected);
			}
			while (current != expected);
		}
		remove
		{
			Action current = starting;
			Action expected;
			do
			{
				expected = current;
				Action remaining = (Action)Delegate.Remove(expected, value);
				current = Interlocked.CompareExchange(ref starting, remaining, expected);
			}
			while (current != expected);
		}
	}

	public event Action? Ending
	{
		add
		{
			Action current = ending;
			Action expected;
			do
			{
				expected = current;
				Action combined = (Action)Delegate.Combine(expected, value);
				current = Interlocked.CompareExchange(ref ending, combined, expected);
			}
			while (current != expected);
		}
		remove
		{
			Action current = ending;
			Action expected;
			do
			{
				expected = current;
				Action remaining = (Action)Delegate.Remove(expected, value);
				current = Interlocked.CompareExchange(ref ending, remaining, expected);
			}
			while (current != expected);
		}
	}

	public DistributedQueueTaskScheduler(DistributedQueueTaskStarter starter, int maxIdlingTaskNum, int maxWorkingTaskNum)
	{
		// A zero worker count is raised to one, so at least one loop drains the queue.
		if (maxWorkingTaskNum == 0)
		{
			maxWorkingTaskNum = 1;
		}
		cts = new CancellationTokenSource();
		mres = new ManualResetEventSlim(initialState: true);
		MaxWorkingTaskNum = maxWorkingTaskNum;
		// The capacity bounds how many tasks wait unstarted, and Add blocks once it is full.
		bc = new BlockingCollection<Task>(maxIdlingTaskNum);
		for (int i = 0; i < MaxWorkingTaskNum; i++)
		{
			// Each loop is only registered here and starts running when the starter's Start is
			// called.
			starter.Actions.Add(WorkingProc);
		}
	}

	private void WorkingProc()
	{
		Interlocked.Increment(ref workingCount);
		starting?.Invoke();
		while (!cts.IsCancellationRequested)
		{
			try
			{
				// Blocks until a task arrives. Cancellation makes it throw
				// OperationCanceledException, which ends the loop.
				Task task = bc.Take(cts.Token);
				TryExecuteTask(task);
				task?.Dispose();
				// The count drops only after execution, so WaitAll also waits for tasks still
				// running.
				Interlocked.Decrement(ref taskCount);
			}
			catch (OperationCanceledException)
			{
			}
			// Also reached after cancellation, so waiters are released when the scheduler shuts
			// down. The lock keeps a QueueTask from resetting the event between the check and the
			// set.
			lock (mres)
			{
				if (taskCount == 0)
				{
					mres.Set();
				}
			}
		}
		Interlocked.Decrement(ref workingCount);
		ending?.Invoke();
	}

	protected override IEnumerable<Task> GetScheduledTasks()
	{
		return bc.ToArray();
	}

	protected override void QueueTask(Task task)
	{
		lock (mres)
		{
			// Reset and increment happen together under the lock, so a worker cannot see a zero
			// count and set the event in between.
			mres.Reset();
			Interlocked.Increment(ref taskCount);
		}
		// Added outside the lock because this call may block while the queue is full.
		bc.Add(task);
	}

	protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
	{
		// Inline execution is refused, so every task runs on a worker loop.
		return false;
	}

	public void WaitAll()
	{
		// The event starts set, so this returns at once if nothing was ever queued.
		mres.Wait();
	}

	protected virtual void Dispose(bool disposing)
	{
		if (!disposed)
		{
			if (disposing)
			{
				cts.Cancel();
				// Workers still in their loop use the token, the queue and the event, so they are
				// let out before these are disposed.
				SpinWait.SpinUntil(() => Volatile.Read(ref workingCount) == 0);
				cts.Dispose();
				bc.Dispose();
				mres.Dispose();
			}
			disposed = true;
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}
}
