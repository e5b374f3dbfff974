/*
 * Collects worker actions and, on Start, runs them all in parallel from one long-running task,
 * using a PriorityTaskScheduler at the configured ThreadPriority.
 */
namespace Hi.Parallels;

public class DistributedQueueTaskStarter
{
	/// <summary>
	/// For example, an initial capacity of 8 with 3 actions added gives 5.
	/// </summary>
	public int IdleTaskNum => Actions.Capacity - Actions.Count;

	public ThreadPriority ThreadPriority { get; set; } = ThreadPriority.BelowNormal;

	internal List<Action> Actions { get; }

	public DistributedQueueTaskStarter(int maxWorkingTaskNum = 0)
	{
		if (maxWorkingTaskNum == 0)
		{
			maxWorkingTaskNum = Environment.ProcessorCount;
		}
		Actions = new List<Action>(maxWorkingTaskNum);
	}

	public Task Start()
	{
		return Task.Factory.StartNew(StartingProc, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
	}

	private void StartingProc()
	{
		Parallel.For(0, Actions.Count, new ParallelOptions
		{
			TaskScheduler = new PriorityTaskScheduler(ThreadPriority)
		}, delegate(int i)
		{
			// Each action usually runs until its scheduler is cancelled, so the Start task lasts
			// until all of them return.
			Actions[i]?.Invoke();
		});
	}
}
