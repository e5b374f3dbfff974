/*
 * Runs every task at once on whichever thread queues or inlines it, so no task ever waits in a
 * queue and GetScheduledTasks has nothing to return.
 */
namespace Hi.Parallels;

public class CurrentThreadTaskScheduler : TaskScheduler
{
    protected override IEnumerable<Task> GetScheduledTasks()
    {
        return Enumerable.Empty<Task>();
    }

    protected override void QueueTask(Task task)
    {
        TryExecuteTask(task);
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
        TryExecuteTask(task);
        return true;
    }
}
