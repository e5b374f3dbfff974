/*
 * Runs queued tasks on new background threads at the chosen ThreadPriority, one thread per task.
 * Pending tasks wait in a first-in, first-out linked list, and a thread starts only while the
 * running count is below MaxDegreeOfParallelism, where 0 means no limit. When a task ends, its
 * thread lowers the count and calls NotifyThreadPool again to start the next waiting task. Inline
 * execution is refused, so every task goes through the queue.
 */
namespace Hi.Parallels;

public class PriorityTaskScheduler : TaskScheduler
{
    int m_currentDegreeOfParallelism;
    System.Threading.ThreadPriority m_threadPriority;
    int m_maxDegreeOfParallelism;
    public System.Threading.ThreadPriority ThreadPriority
    {
        get => m_threadPriority;
        set => m_threadPriority = value;
    }
    public int MaxDegreeOfParallelism
    {
        get => m_maxDegreeOfParallelism;
        set => m_maxDegreeOfParallelism = value;
    }

    // インスタンスを初期化します。
    public PriorityTaskScheduler(System.Threading.ThreadPriority threadPriority)
    {
        ThreadPriority = threadPriority;
    }

    // キューに蓄積されたタスクのサポートを実行します。
    protected override IEnumerable<Task> GetScheduledTasks()
    {
        return m_Tasks;
    }

    // タスクをキューに蓄積します。
    private readonly LinkedList<Task> m_Tasks = new LinkedList<Task>();
    protected override void QueueTask(Task task)
    {
        lock(m_Tasks)
        {
            m_Tasks.AddLast(task);
        }
        NotifyThreadPool();
    }

    private void NotifyThreadPool()
    {
        #region タスクを取得する
        Task task;
        lock(m_Tasks)
        {
            // && binds tighter than ||, so this stops when the queue is empty or when a nonzero
            // limit is reached; with a limit of 2 and two tasks running, a third stays queued
            // until one of them finishes.
            if(m_Tasks.Count== 0
                 ||MaxDegreeOfParallelism!= 0
                 &&m_currentDegreeOfParallelism>=MaxDegreeOfParallelism)
            {
                return;
            }
            else
            {
                #region タスクを取得する
                task = m_Tasks.First.Value;
                m_Tasks.RemoveFirst();
                // The count goes up under the same lock as the check above, so two callers cannot
                // both pass the limit test for one free slot.
                m_currentDegreeOfParallelism++;
                var t = new System.Threading.Thread(() =>
                {
                    try
                    {
                        TryExecuteTask(task);
                    }
                    finally
                    {
                        // The count goes down under the list lock, and then the queue is checked
                        // again, so tasks left waiting by the limit still get started.
                        lock(m_Tasks)
                        {
                            m_currentDegreeOfParallelism--;
                        }
                        NotifyThreadPool();
                    }
                })
                { IsBackground = true, Priority = ThreadPriority };
                t.Start();
                #endregion
            }
        }
        #endregion
    }

    // タスク不能時はスレッドにエンキューできないことを示す。
    protected override bool TryExecuteTaskInline(
        Task task, bool taskWasPreviouslyQueued)
    {
        return false;
    }
}
