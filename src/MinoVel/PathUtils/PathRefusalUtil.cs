using MinoVel.Messages;
using System;
using System.IO;

namespace MinoVel.PathUtils;

public static class PathRefusalUtil
{
    /// <summary>
    /// Reports a path refusal's message to <paramref name="messageProgress"/>,
    /// with <paramref name="path"/> quoted in it. Does nothing if
    /// <paramref name="refusal"/> is <see cref="PathRefusal.None"/>.
    /// </summary>
    public static void ReportPathRefusal(this IProgress<IMessage> messageProgress, PathRefusal refusal, string path)
    {
        switch (refusal)
        {
            // None reports nothing, which MessageId and Describe rely on to return null.
            case PathRefusal.None:
                break;
            case PathRefusal.NoBaseDirectory:
                MessageUtil.ConfigurationErrorFmt(messageProgress, ml.pu.Ck(), $"Can't use a relative path ({path}) when there's no file to resolve it against.");
                break;
            case PathRefusal.NotAPath:
                MessageUtil.ConfigurationErrorFmt(messageProgress, ml.pu.Cl(), $"Not a path: {path}");
                break;
            case PathRefusal.OutsideRoots:
                MessageUtil.ConfigurationErrorFmt(messageProgress, ml.pu.Cm(), $"Refusing to use a path outside the permitted locations: {path}");
                break;
            case PathRefusal.LinkLeavesRoots:
                MessageUtil.ConfigurationErrorFmt(messageProgress, ml.pu.Cn(), $"Refusing a path which goes through a link outside the permitted locations: {path}");
                break;
            case PathRefusal.HardLinkOutsideRoots:
                MessageUtil.ConfigurationErrorFmt(messageProgress, ml.pu.Co(), $"Refusing a path which goes through a file hardlinked outside the permitted locations: {path}");
                break;
            case PathRefusal.Unresolvable:
                MessageUtil.ConfigurationErrorFmt(messageProgress, ml.pu.Cp(), $"Refusing a path which only stops existing during the operation: {path}");
                break;
            case PathRefusal.ReadOnlyRoot:
                MessageUtil.ConfigurationErrorFmt(messageProgress, ml.pu.Cq(), $"Refusing to write within read-only locations: {path}");
                break;
            // Unknown values report nothing, so new refusal kinds must be added here or they are
            // silently dropped.
            default:
                break;
        }
    }

    /// <summary>
    /// The message id <see cref="ReportPathRefusal"/> reports <paramref name="refusal"/>
    /// under, or <see langword="null"/> if it's <see cref="PathRefusal.None"/>.
    /// </summary>
    /// <remarks>
    /// Exists for tests, which shouldn't need the English text's exact
    /// wording to check they reported the right kind of refusal.
    /// </remarks>
    public static string? MessageId(PathRefusal refusal)
    {
        // The path text doesn't affect the id, so any placeholder does.
        return FirstMessage(refusal, "x")?.GetId();
    }

    /// <summary>
    /// The English text <see cref="ReportPathRefusal"/> reports
    /// <paramref name="refusal"/> with, quoting <paramref name="path"/> in it,
    /// or <see langword="null"/> if it's <see cref="PathRefusal.None"/>.
    /// </summary>
    /// <remarks>
    /// Exists for callers that aren't scripts, which can phrase the same
    /// refusal a scripted operation would've gotten through
    /// <see cref="ReportPathRefusal"/> in a message of their own shape.
    /// </remarks>
    public static string? Describe(PathRefusal refusal, string path)
    {
        return FirstMessage(refusal, path)?.GetNotification();
    }


    private static IMessage? FirstMessage(PathRefusal refusal, string path)
    {
        // Runs the real reporting into a collector, so the id and text always match what
        // ReportPathRefusal sends.
        MessageCollector messageCollector = new MessageCollector();

        ReportPathRefusal(messageCollector, refusal, path);

        if (messageCollector.Messages.Count > 0)
        {
            return messageCollector.Messages[0];
        }

        return null;
    }
}

/// <summary>
/// A path's refusal, for callers that aren't scripts—which have no message
/// handling to report through—and so throw this instead, via
/// <see cref="PathPolicy.Resolve"/>.
/// </summary>
public sealed class PathRefusedException : IOException
{
    private readonly PathRefusal refusal;
    private readonly string refusedPath;

    /// <summary>
    /// Falls back to a generic message when Describe gives null, as it does for None or an unknown
    /// refusal.
    /// </summary>
    public PathRefusedException(PathRefusal refusal, string path) : base(PathRefusalUtil.Describe(refusal, path) ?? $"Path refused: ({path})")
    {
        this.refusal = refusal;
        refusedPath = path;
    }

    /// <summary>
    /// Why the path wasn't permitted.
    /// </summary>
    public PathRefusal Refusal => refusal;

    /// <summary>
    /// The path that was refused, as it would've been resolved—combined with
    /// the base directory, if it was relative.
    /// </summary>
    public string RefusedPath => refusedPath;
}
