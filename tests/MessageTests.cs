/*
 * Tests the message helpers: reports into a MessageCollector with severity, category and id;
 * formatted messages that keep their format and arguments; MessageKit's static Add helpers routed
 * through MessageKit.Default; tagged reports sent through IProgress<object>; task exception
 * callbacks; and forwarding reports to an ILogger. ListLogger records each log call's level,
 * formatted text and exception so they can be compared as tuples.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;
using MinoVel.Messages;

namespace Tests;

public class MessageTests
{
    private sealed class ListLogger : ILogger
    {
        public readonly List<(LogLevel Level, string Text, Exception Error)> Entries = [];
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            => Entries.Add((logLevel, formatter(state, exception), exception));
    }

    /// <summary>
    /// Runs the report action on a progress that appends each reported object in order, and returns
    /// them.
    /// </summary>
    private static List<object> Collect(Action<IProgress<object>> report)
    {
        var got = new List<object>();
        report(new ActionProgress<object>(got.Add));
        return got;
    }

    [Fact]
    public void MessageUtil_ReportsIntoACollector_WithSeverityCategoryAndId()
    {
        var collector = new MessageCollector();
        collector.ValidationWarning("W1", "low");
        collector.SystemError(null, "bad");
        // Each message renders as [Category.Severity.Id] text, and the id part is left out when
        // the id is null.
        Assert.Equal(["[Validation.Warning.W1] low", "[System.Error] bad"], collector.Messages.Select(m => m.ToString()));
        // Reporting to a null target must not throw.
        MessageUtil.SystemMessage(null, "X", "nobody listens");
    }

    [Fact]
    public void FmtMessage_RendersInvariantAndKeepsFormatAndArgs()
    {
        var collector = new MessageCollector();
        var culture = CultureInfo.CurrentCulture;
        // Under de-DE, 1.5 would be written "1,5", so the notification "v=1.5" shows that the text
        // is rendered with the invariant culture. The culture is restored in finally.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { collector.ConfigurationErrorFmt("C", $"v={1.5}"); }
        finally { CultureInfo.CurrentCulture = culture; }
        var m = Assert.IsType<SimpleMessage>(Assert.Single(collector.Messages));
        Assert.Equal((Severity.Error, Category.Configuration, "C"), (m.Severity, m.Category, m.Id));
        Assert.Equal("v=1.5", m.Notification);
        Assert.Equal("v={0}", m.Format);
        // The interpolated hole becomes {0} in Format, and its value becomes the single argument.
        Assert.Equal([1.5], m.Args);
    }

    [Fact]
    public void MessageKit_AddHelpers_HandTheDefaultKitTaggedMessages()
    {
        var kit = new MessageKit();
        var got = new List<MultiTagMessage>();
        kit.OnAdding += o => { got.Add((MultiTagMessage)o); return o; };
        var ex = new InvalidOperationException("boom");
        var old = MessageKit.Default;
        // Default is swapped for this kit and restored in finally, so later code keeps the
        // previous kit even if a helper throws.
        MessageKit.Default = kit;
        try
        {
            MessageKit.AddMessage("m-7f3");
            MessageKit.AddProgress("p-7f3");
            MessageKit.AddWarning("w-7f3");
            MessageKit.AddError("e-7f3");
            MessageKit.AddSuccess("s-7f3");
            MessageKit.AddInfo("i-7f3");
            MessageKit.AddException(ex);
        }
        finally { MessageKit.Default = old; }
        // The filter keeps only the messages added here. Each helper puts its kind as the tag, and
        // AddException uses the exception's message as the text.
        Assert.Equal(["[Message] m-7f3", "[Progress] p-7f3", "[Warning] w-7f3", "[Error] e-7f3", "[Success] s-7f3", "[Info] i-7f3", "[Exception] boom"],
            got.Where(m => m.Message.EndsWith("-7f3") || m.Detail == ex).Select(m => m.ToString()));
        Assert.Same(ex, got.Single(m => m.Detail != null).Detail);
        // A null host must not throw.
        MessageHostUtil.AddError(null, "no kit");
    }

    [Fact]
    public void MultiTagMessageUtil_PutsTheKindBeforeOtherTags_ExceptForPlainMessages()
    {
        var ex = new ArgumentException("arg");
        var got = Collect(p =>
        {
            p.ReportMessage("m", "a", "b");
            p.ReportSuccess("s", "t");
            p.ReportProgress("p");
            p.ReportWarning("w", "t");
            p.ReportError("e");
            p.ReportInfo("i");
            p.ReportException(ex, "t");
        }).Cast<MultiTagMessage>().ToList();
        // ReportMessage uses only the tags it is given, while every other helper puts its kind
        // before any extra tags.
        Assert.Equal(["[a,b] m", "[Success,t] s", "[Progress] p", "[Warning,t] w", "[Error] e", "[Info] i", "[Exception,t] arg"], got.Select(m => m.ToString()));
        Assert.Same(ex, got[6].Detail);
        // Detail is set only for the exception report.
        Assert.Null(got[1].Detail);
    }

    [Fact]
    public async Task CatchExceptions_CallsBackOnlyForFailuresNotSilenced()
    {
        var seen = new List<Exception>();
        await Task.FromException(new IOException("io")).CatchExceptions(seen.Add);
        await Task.CompletedTask.CatchExceptions(seen.Add);
        await Task.FromCanceled(new CancellationToken(true)).CatchExceptions(seen.Add);
        await Task.FromException(new IOException("quiet")).CatchExceptions<IOException>(seen.Add);
        await Task.FromException(new InvalidOperationException("loud")).CatchExceptions<IOException>(seen.Add);
        // A failed task calls back with an AggregateException around the failure, while completed
        // and cancelled tasks do not call back. The generic form silences IOException but passes
        // on other exceptions.
        Assert.Equal(["io", "loud"], seen.Select(e => Assert.IsType<AggregateException>(e).InnerException!.Message));
    }

    [Fact]
    public void FromLogger_LogsEachReportAtItsLevel()
    {
        var logger = new ListLogger();
        var progress = ActionProgress<object>.FromLogger(logger);
        var ex = new IOException("disk");
        progress.Report(ex);
        progress.Report(new SimpleMessage(Severity.Warning, "warn"));
        progress.Report(new SimpleMessage(Severity.Error, "err"));
        progress.Report(new SimpleMessage(Severity.Success, (string)null, detail: ex));
        progress.Report(new SimpleMessage(Severity.Success, "ok"));
        progress.Report(42);
        // Exceptions and Error messages log as Error, and Warning logs as Warning. A Success
        // message that carries an exception logs as Error, with a placeholder when its text is
        // null. Other Success messages and plain objects log as Information through their text.
        Assert.Equal(
            [(LogLevel.Error, "Message: disk", ex), (LogLevel.Warning, "Message: warn", null), (LogLevel.Error, "Message: err", null),
             (LogLevel.Error, "Message: [No notification info]", ex), (LogLevel.Information, "Message: ok", null), (LogLevel.Information, "Message: 42", null)],
            logger.Entries);
        // With a null logger, reports are dropped without throwing.
        ActionProgress<object>.FromLogger(null).Report("dropped");
    }
}
