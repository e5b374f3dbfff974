/*
 * Runs each queued task on its own newly created background thread at the configured priority, in
 * first-in-first-out order. QueueTask appends under a lock on the queue, which also guards the
 * running count, and then tries to start one task. Each finished task's thread then tries to start
 * the next queued task.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Hi.Parallels;

public class PriorityBasedTaskScheduler : TaskScheduler
{
    /// <summary>Gets the ThreadPriority to use for newly created threads.</summary>
    public ThreadPriority ThreadPriority { get; set; }
    /// <summary>Gets the maximum allowed concurrency level of this scheduler.</summary>
    public int MaxDegreeOfParallelism { get; set; }



    /// <summary>
    /// 任务队列
    /// </summary>
    private readonly LinkedList<Task> taskQueue = new LinkedList<Task>();
    private int runningTaskCount = 0;

    public PriorityBasedTaskScheduler(ThreadPriority threadPriority)
    {
        ThreadPriority = threadPriority;
    }

    protected override IEnumerable<Task> GetScheduledTasks()
    {
        return taskQueue;
    }

    protected override void QueueTask(Task task)
    {
        lock (taskQueue)
        {
            taskQueue.AddLast(task);
        }
        NotifyThreadPool();
    }

    /// <summary>
    /// 收到新的任务
    /// </summary>
    private void NotifyThreadPool()
    {
        Task? taskToExecute = null;
        lock (taskQueue)
        {
            if (taskQueue.Count == 0) return;
            // check also MaxDegreeOfParallelism
            if (MaxDegreeOfParallelism != 0 && runningTaskCount >= MaxDegreeOfParallelism) return;

            taskToExecute = taskQueue.First!.Value;
            taskQueue.RemoveFirst();
            runningTaskCount++;


            Thread newThread = new(new ThreadStart(() =>
            {
                try
                {
                    // run the task
                    TryExecuteTask(taskToExecute);
                }
                finally
                {
                    lock (taskQueue)
                    {
                        // Decrementing before the next notify frees the slot that call needs to
                        // start another queued task.
                        runningTaskCount--;
                    }
                    NotifyThreadPool();
                }
            }))
            {
                IsBackground = true,
                Priority = ThreadPriority
            };
            newThread.Start();

        }
    }

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
        // Refusing inline execution keeps every task on a thread with the configured priority.
        return false;
    }
}
