/*
 * Adapts a delegate to IProgress<T>, so each Report call goes straight to that delegate. It also
 * builds a reporter that sends objects to a logger: exceptions and IMessage instances are logged
 * as error, warning or information based on their content, and anything else is logged as
 * information text.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;

namespace MinoVel.Messages
{
    public class ActionProgress<T> : IProgress<T>
    {
        readonly Action<T> handler;

        public ActionProgress(Action<T> handler)
        {
            this.handler = handler;
        }

        public void Report(T value) =>
            handler(value);

        /// <summary>
        /// Create a progress reporter that writes to a logger.
        /// </summary>
        public static IProgress<object> FromLogger(ILogger logger)
        {
            // A null logger is replaced with NullLogger.Instance, so reports still run through the
            // same branching but are discarded.
            logger ??= NullLogger.Instance;
            return new ActionProgress<object>(report =>
            {
                if (report is Exception ex)
                    logger.LogError(ex, "Message: {Message}", ex.Message);
                else if (report is IMessage message)
                {
                    var notification = message.GetNotification() ??
                        "[No notification info]";

                    // A detail that is an exception wins over severity, so the entry is logged as
                    // an error with that exception even when severity is Warning.
                    if (message.GetDetail() is Exception innerException)
                        logger.LogError(innerException, "Message: {Message}", notification);
                    else if (message.GetSeverity() == Severity.Error)
                        logger.LogError("Message: {Message}", notification);
                    else if (message.GetSeverity() == Severity.Warning)
                        logger.LogWarning("Message: {Message}", notification);
                    else
                        logger.LogInformation("Message: {Message}", notification);
                }
                else
                    logger.LogInformation("Message: {Message}", report?.ToString());
            });
        }
    }
}
