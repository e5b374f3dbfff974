/*
 * Wraps a text or an exception in a MultiTagMessage whose first tag names its kind and adds it to
 * the kit; with a null kit the null-conditional call is skipped, building the message included.
 */
using System;

namespace MinoVel.Messages
{
    /// <summary>
    /// Hands a kit one <see cref="MultiTagMessage"/> of each kind; a null kit takes nothing.
    /// </summary>
    public static class MessageHostUtil
    {
        public static void AddMessage(IMessageKit kit, string message) => kit?.Add(new MultiTagMessage(message, nameof(MessageFlag.Message)));
        public static void AddProgress(IMessageKit kit, string message) => kit?.Add(MultiTagMessage.Progress(message));
        public static void AddWarning(IMessageKit kit, string message) => kit?.Add(MultiTagMessage.Warning(message));
        public static void AddError(IMessageKit kit, string message) => kit?.Add(MultiTagMessage.Error(message));
        public static void AddSuccess(IMessageKit kit, string message) => kit?.Add(MultiTagMessage.Success(message));
        public static void AddInfo(IMessageKit kit, string message) => kit?.Add(MultiTagMessage.Info(message));
        /// <summary>
        /// A non-null kit needs a non-null exception, since the factory reads its Message.
        /// </summary>
        public static void AddException(IMessageKit kit, Exception exception) => kit?.Add(MultiTagMessage.Exception(exception));
    }
}
