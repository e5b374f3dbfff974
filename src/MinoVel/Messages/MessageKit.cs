/*
 * Routes message entries through a handler chain on a replaceable default instance. The static
 * constructor creates that instance and subscribes a handler that writes each entry to the console
 * and returns it unchanged. The static Add* helpers pass the current Default to MessageHostUtil.
 * The OnAdding accessors update the handler field with a compare-and-swap loop so that concurrent
 * subscribes and unsubscribes are not lost.
 */
using System;
using System.Threading;

namespace MinoVel.Messages;

public interface IMessageKit
{
    object Add(object entry);
}

public class MessageKit : IMessageKit
{
    private static MessageKit defaultKit;
    private Func<object, object> onAdding;

    static MessageKit()
    {
        defaultKit = new();
        defaultKit.OnAdding += Default_OnAdding;
    }

    public static object Default_OnAdding(object arg)
    {
        Console.WriteLine(arg);
        return arg;
    }

    /// <summary>
    /// Assigning Default redirects the static helpers; a newly constructed instance starts with no
    /// handlers.
    /// </summary>
    public static MessageKit Default { get => defaultKit; set => defaultKit = value; }

    public static void AddMessage(string message) => MessageHostUtil.AddMessage(Default, message);
    public static void AddProgress(string message) => MessageHostUtil.AddProgress(Default, message);
    public static void AddWarning(string message) => MessageHostUtil.AddWarning(Default, message);
    public static void AddError(string message) => MessageHostUtil.AddError(Default, message);
    public static void AddSuccess(string message) => MessageHostUtil.AddSuccess(Default, message);
    public static void AddInfo(string message) => MessageHostUtil.AddInfo(Default, message);
    public static void AddException(Exception exception) => MessageHostUtil.AddException(Default, exception);

    public event Func<object, object> OnAdding
    {
        add
        {
            while (true)
            {
                var current = onAdding;
                var combined = (Func<object, object>)Delegate.Combine(current, value);
                // If another thread changed onAdding after it was read, the swap fails and the
                // loop retries with the fresh value.
                if (Interlocked.CompareExchange(ref onAdding, combined, current) == current) break;
            }
        }
        remove
        {
            while (true)
            {
                var current = onAdding;
                var remaining = (Func<object, object>)Delegate.Remove(current, value);
                if (Interlocked.CompareExchange(ref onAdding, remaining, current) == current) break;
            }
        }
    }
    /// <param name="entry">use this object, instead of create a new one.</param>
    public object Add(object entry) => onAdding?.Invoke(entry);
}
