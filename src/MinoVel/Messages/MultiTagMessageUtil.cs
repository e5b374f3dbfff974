/*
 * Extension methods on IProgress<object> that wrap a message text or an exception, plus optional
 * tags, in a MultiTagMessage and hand it to the host's Report call. ReportMessage passes the
 * caller's tags straight to the constructor, while the other methods go through MultiTagMessage's
 * named factory methods, one per kind.
 */
using System;

namespace MinoVel.Messages;
public static class MultiTagMessageUtil {
    /// <summary>
    /// Calling with no tags gives an empty array rather than null, unless null is passed
    /// explicitly.
    /// </summary>
    public static void ReportMessage(
    this IProgress<object> host ,
    string msg , params string[] tags) {
        host.Report(new MultiTagMessage(msg , tags));
    }

    public static void ReportSuccess(
        this IProgress<object> host ,
        string message , params string[] otherTags) {
        host.Report(MultiTagMessage.Success(message , otherTags));
    }

    public static void ReportProgress(
        this IProgress<object> host ,
        string message , params string[] otherTags) {
        host.Report(MultiTagMessage.Progress(message , otherTags));
    }

    public static void ReportWarning(
        this IProgress<object> host ,
        string message , params string[] otherTags) {
        host.Report(MultiTagMessage.Warning(message , otherTags));
    }

    public static void ReportError(
        this IProgress<object> host ,
        string message , params string[] otherTags) {
        host.Report(MultiTagMessage.Error(message , otherTags));
    }

    public static void ReportInfo(
        this IProgress<object> host ,
        string message , params string[] otherTags) {
        host.Report(MultiTagMessage.Info(message , otherTags));
    }

    /// <summary>
    /// The exception object itself goes to the factory, not only its message text.
    /// </summary>
    public static void ReportException(
        this IProgress<object> host ,
        Exception exception , params string[] otherTags) {
        host.Report(MultiTagMessage.Exception(exception , otherTags));
    }
}
