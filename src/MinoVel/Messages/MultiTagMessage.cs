/*
 * A text with a string array of tags, built either directly or through factories that put the
 * kind's MessageFlag name first and any extra tags after it. The exception factory also keeps the
 * exception itself in Detail and uses its Message as the text.
 */
using System;

namespace MinoVel.Messages
{
    /// <summary>
    /// A message with free tags; the factories put the kind, a <see cref="MessageFlag"/> name,
    /// first.
    /// </summary>
    public class MultiTagMessage
    {
        public MultiTagMessage(string message, params string[] tags)
        {
            Message = message;
            // A null tag array becomes empty, so Tags is never null and ToString can join it.
            Tags = tags ?? [];
        }

        public string Message { get; }
        public string[] Tags { get; }

        /// <summary>
        /// The exception that <see cref="Exception(System.Exception, string[])"/> was given, else
        /// null.
        /// </summary>
        public Exception Detail { get; private init; }

        public static MultiTagMessage Success(string message, params string[] otherTags) => Of(MessageFlag.Success, message, otherTags);
        public static MultiTagMessage Progress(string message, params string[] otherTags) => Of(MessageFlag.Progress, message, otherTags);
        public static MultiTagMessage Warning(string message, params string[] otherTags) => Of(MessageFlag.Warning, message, otherTags);
        public static MultiTagMessage Error(string message, params string[] otherTags) => Of(MessageFlag.Error, message, otherTags);
        public static MultiTagMessage Info(string message, params string[] otherTags) => Of(MessageFlag.Info, message, otherTags);
        public static MultiTagMessage Exception(Exception exception, params string[] otherTags)
            => new(exception.Message, [nameof(MessageFlag.Exception), .. otherTags ?? []]) { Detail = exception };

        /// <summary>
        /// An enum's ToString gives the member name, so Warning yields the tag "Warning"; a null
        /// otherTags adds nothing.
        /// </summary>
        private static MultiTagMessage Of(MessageFlag flag, string message, string[] otherTags)
            => new(message, [flag.ToString(), .. otherTags ?? []]);

        /// <summary>
        /// Warning("low space", "disk") prints as "[Warning,disk] low space".
        /// </summary>
        public override string ToString() => $"[{string.Join(",", Tags)}] {Message}";
    }
}
