/*
 * Reports diagnostics through an optional IProgress<IMessage> sink. Each extension method fixes a
 * severity and a category, wraps the id, text and optional detail in a SimpleMessage and passes it
 * to Report. A null host turns every call into a no-op. The plain variants take a ready string,
 * while the Fmt variants take an interpolated FormattableString, whose text is rendered with the
 * invariant culture and whose template and arguments are kept on the message. SimpleMessage cannot
 * be changed once it is built, and its id appears in ToString after category and severity.
 */
using System;

namespace MinoVel.Messages
{
    public static class MessageUtil
    {
        #region Category別報告関数

        #region Category.System

        /// <summary>
        /// When host is null, the null-conditional call skips both the Report call and the
        /// construction of the message.
        /// </summary>
        public static void SystemMessage(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Message, text, Category.System, id, detail));
        }
        public static void SystemSuccess(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Success, text, Category.System, id, detail));
        }
        public static void SystemProgress(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Progress, text, Category.System, id, detail));
        }
        public static void SystemWarning(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Warning, text, Category.System, id, detail));
        }
        public static void SystemError(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Error, text, Category.System, id, detail));
        }

        /// <summary>
        /// This picks the FormattableString overload of SimpleMessage, so Notification holds the
        /// invariant-culture text and Format and Args hold the template and the values.
        /// </summary>
        public static void SystemMessageFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Message, text, Category.System, id, detail));
        }
        public static void SystemSuccessFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Success, text, Category.System, id, detail));
        }
        public static void SystemProgressFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Progress, text, Category.System, id, detail));
        }
        public static void SystemWarningFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Warning, text, Category.System, id, detail));
        }
        public static void SystemErrorFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Error, text, Category.System, id, detail));
        }

        #endregion

        #region Category.Unsupported

        /// <summary>
        /// Unsupported offers message, warning and error severities, with no success or progress
        /// variants.
        /// </summary>
        public static void UnsupportedMessage(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Message, text, Category.Unsupported, id, detail));
        }
        public static void UnsupportedWarning(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Warning, text, Category.Unsupported, id, detail));
        }
        public static void UnsupportedError(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Error, text, Category.Unsupported, id, detail));
        }

        public static void UnsupportedMessageFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Message, text, Category.Unsupported, id, detail));
        }
        public static void UnsupportedWarningFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Warning, text, Category.Unsupported, id, detail));
        }
        public static void UnsupportedErrorFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Error, text, Category.Unsupported, id, detail));
        }

        #endregion

        #region Category.Validation

        /// <summary>
        /// Validation offers only warning and error severities.
        /// </summary>
        public static void ValidationWarning(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Warning, text, Category.Validation, id, detail));
        }
        public static void ValidationError(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Error, text, Category.Validation, id, detail));
        }

        public static void ValidationWarningFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Warning, text, Category.Validation, id, detail));
        }
        public static void ValidationErrorFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Error, text, Category.Validation, id, detail));
        }

        #endregion

        #region Category.Configuration

        /// <summary>
        /// Configuration follows the same pattern as Unsupported: message, warning and error, each
        /// with a Fmt twin.
        /// </summary>
        public static void ConfigurationMessage(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Message, text, Category.Configuration, id, detail));
        }
        public static void ConfigurationWarning(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Warning, text, Category.Configuration, id, detail));
        }
        public static void ConfigurationError(this IProgress<IMessage>? host, string id, string text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Error, text, Category.Configuration, id, detail));
        }

        public static void ConfigurationMessageFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Message, text, Category.Configuration, id, detail));
        }
        public static void ConfigurationWarningFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Warning, text, Category.Configuration, id, detail));
        }
        public static void ConfigurationErrorFmt(this IProgress<IMessage>? host, string id, FormattableString text, object? detail = null)
        {
            host?.Report(new SimpleMessage(Severity.Error, text, Category.Configuration, id, detail));
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// A message record whose fields are all readonly and set only in the constructors. Each value
    /// is exposed both as a property and as a Get method that returns that same property.
    /// </summary>
    public class SimpleMessage : IMessage
    {
        private readonly Severity _severity;
        public Severity Severity => _severity;

        private readonly Category _category;
        public Category Category => _category;

        private readonly string? _id;
        public string? Id => _id;

        private readonly string _notification;
        public string? Notification => _notification;

        private readonly object? _detail = null;
        public object? Detail => _detail;

        /// <summary>
        /// Format and Args stay null for a message built from a plain string. Only the
        /// FormattableString constructor fills them.
        /// </summary>
        private readonly string? _format;
        public string? Format => _format;

        private readonly object?[]? _args;
        public object?[]? Args => _args;

        /// <summary>
        /// Category defaults to System, and id and detail default to null, so the shortest call
        /// needs only a severity and a text.
        /// </summary>
        public SimpleMessage(
            Severity severity,
            string notification,
            Category category = Category.System,
            string? id = null,
            object? detail = null)
        {
            _severity = severity;
            _notification = notification;
            _category = category;
            _id = id;
            _detail = detail;
        }

        /// <summary>
        /// The chained constructor runs first and stores the invariant rendering as Notification.
        /// This body then keeps the raw template and arguments. For example, $"{1.5} items" gives
        /// Notification "1.5 items" under any current culture, Format "{0} items" and Args holding
        /// 1.5.
        /// </summary>
        public SimpleMessage(
            Severity severity,
            FormattableString notification,
            Category category = Category.System,
            string? id = null,
            object? detail = null) : this(severity, FormattableString.Invariant(notification), category, id, detail)
        {
            // Format is the composite template with numbered placeholders, such as "{0} of {1}"
            // for $"{a} of {b}".
            _format = notification.Format;
            _args = notification.GetArguments();
        }

        public Severity GetSeverity() => this.Severity;
        public Category GetCategory() => this.Category;
        public string? GetId() => this.Id;
        public string? GetNotification() => this.Notification;
        public object? GetDetail() => this.Detail;
        public string? GetFormat() => this.Format;
        public object?[]? GetArgs() => this.Args;

        /// <summary>
        /// Builds a bracketed tag of category and severity, adds the id when one is present, then
        /// appends the text. Category.Validation, Severity.Error and id "E1" with text "bad" give
        /// "[Validation.Error.E1] bad", and without an id they give "[Validation.Error] bad".
        /// </summary>
        public override string ToString()
        {
            return $"[{this.Category}.{this.Severity}" + (this.Id != null ? ("." + this.Id) : "") + $"] {this.Notification}";
        }
    }
}
