/*
 * Builds tasks that carry one argument as task state, and blocks on ValueTask results from
 * synchronous code. The GenTask overloads pass the argument through the Task constructor's state
 * parameter and cast it back inside the delegate. The returned tasks are created but not started,
 * so the caller must call Start or an equivalent.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MinoVel;

public static class TaskUtil
{
    public static Task GenTask<TArg>(
        Action<TArg> func, TArg arg)
    {
        return new Task(d => func((TArg)d!), arg);
    }

    public static Task GenTask<TArg>(
        Action<TArg> func, TArg arg, CancellationToken cancellationToken)
    {
        // If the token is cancelled before the task starts, the task ends as cancelled without
        // running func; func itself never receives the token.
        return new Task(d => func((TArg)d!), arg, cancellationToken);
    }

    public static Task<TResult> GenTask<TArg, TResult>(
        Func<TArg, TResult> func, TArg arg)
    {
        return new Task<TResult>(o => func((TArg)o!), arg);
    }

    public static Task<TResult> GenTask<TArg, TResult>(
        Func<TArg, TResult> func, TArg arg, CancellationToken cancellationToken)
    {
        return new Task<TResult>(o => func((TArg)o!), arg, cancellationToken);
    }

    public static void GetTaskAwaiterResult(this ValueTask valueTask)
    {
        // Converting with AsTask lets GetAwaiter().GetResult() wait for completion and rethrow the
        // first exception unwrapped, not as an AggregateException.
        valueTask.AsTask().GetAwaiter().GetResult();
    }

    public static TResult GetTaskAwaiterResult<TResult>(this ValueTask<TResult> valueTask)
    {
        return valueTask.AsTask().GetAwaiter().GetResult();
    }
}
