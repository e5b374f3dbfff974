using System;
using System.Threading.Tasks;

namespace MinoVel.Messages
{
    public static class ExceptionUtil
    {
        public static Task CatchExceptions(this Task task, Action<Exception> onException)
        {
            // The continuation runs whether the task succeeded, faulted or was cancelled;
            // cancellation has no exception, so it is ignored.
            return task.ContinueWith(t =>
            {
                // t.Exception is an AggregateException wrapping the real failures.
                if (t.Exception != null)
                    onException(t.Exception);
            });
        }

        public static Task CatchExceptions<TSilent>(this Task task, Action<Exception> onException)
            where TSilent : Exception
        {
            return task.ContinueWith(t =>
            {
                if (t.Exception == null)
                    return;

                // Silenced only when every inner exception is a TSilent, so other failures mixed in
                // still reach the handler.
                if (t.Exception.InnerExceptions.All(e => e is TSilent))
                    return;

                onException(t.Exception);
            });
        }
    }
}
