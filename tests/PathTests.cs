/*
 * Checks how PathRoot normalises and validates root directories, and how path refusals become
 * messages reported through MessageCollector. Each PathRefusal other than None must have its own
 * message id and a description that contains the refused path. PathRefusedException takes its
 * message from that description, or uses a fixed fallback when there is none.
 */
using MinoVel.Messages;
using MinoVel.PathUtils;

namespace Tests;

public class PathTests
{
    /// <summary>
    /// The seven refusal kinds; None is left out because it has neither an id nor a description.
    /// </summary>
    private static readonly PathRefusal[] Refusals =
    [
        PathRefusal.NoBaseDirectory, PathRefusal.NotAPath, PathRefusal.OutsideRoots, PathRefusal.LinkLeavesRoots,
        PathRefusal.HardLinkOutsideRoots, PathRefusal.Unresolvable, PathRefusal.ReadOnlyRoot,
    ];

    [Fact]
    public void PathRoot_NormalisesTheDirectoryAndMarksReadOnlyRoots()
    {
        // "a/.." collapses away and the trailing slash is dropped, giving "/srv/data".
        var root = new PathRoot("/srv/a/../data/", isReadOnly: true);
        Assert.Equal("/srv/data", root.Directory);
        Assert.True(root.IsReadOnly);
        // A read-only root prints as its directory followed by the Lang.readOnlyRootSemantics
        // suffix.
        Assert.Equal("/srv/data" + Lang.readOnlyRootSemantics, root.ToString());
        // The filesystem root keeps its slash instead of being trimmed to empty.
        Assert.Equal("/", new PathRoot("/").ToString());
    }

    [Fact]
    public void PathRoot_RefusesBlankRelativeAndNulContainingPaths()
    {
        // Each case is refused with ParamName "directory": null, whitespace only, a relative path,
        // and an embedded NUL character.
        foreach (var bad in new[] { null, " ", "data/x", "/srv/a\0b" })
        {
            var e = Assert.Throws<ArgumentException>(() => new PathRoot(bad));
            Assert.Equal("directory", e.ParamName);
            Assert.StartsWith(Lang.invalidPathFormat, e.Message);
        }
    }

    [Fact]
    public void ReportPathRefusal_ReportsAConfigurationErrorUnderTheRefusalsId()
    {
        var collector = new MessageCollector();
        collector.ReportPathRefusal(PathRefusal.OutsideRoots, "/etc/passwd");
        // Reporting None adds nothing, which is why Single finds only the OutOfRoots message.
        collector.ReportPathRefusal(PathRefusal.None, "/ok");
        var m = Assert.Single(collector.Messages);
        Assert.Equal((Severity.Error, Category.Configuration), (m.GetSeverity(), m.GetCategory()));
        Assert.Equal(PathRefusalUtil.MessageId(PathRefusal.OutsideRoots), m.GetId());
        Assert.Equal(PathRefusalUtil.Describe(PathRefusal.OutsideRoots, "/etc/passwd"), m.GetNotification());
        Assert.Contains("/etc/passwd", m.GetNotification());
    }

    [Fact]
    public void MessageId_GivesEachRefusalItsOwnId_AndNoneNothing()
    {
        var ids = Refusals.Select(PathRefusalUtil.MessageId).ToList();
        Assert.DoesNotContain(null, ids);
        // Seven distinct values for seven refusals means no two kinds share an id.
        Assert.Equal(7, ids.Distinct().Count());
        Assert.All(Refusals, r => Assert.Contains("/p/q", PathRefusalUtil.Describe(r, "/p/q")));
        Assert.Null(PathRefusalUtil.MessageId(PathRefusal.None));
        Assert.Null(PathRefusalUtil.Describe(PathRefusal.None, "/p"));
    }

    [Fact]
    public void PathRefusedException_CarriesTheDescriptionOrAFallback()
    {
        var e = new PathRefusedException(PathRefusal.ReadOnlyRoot, "/ro/f");
        Assert.Equal(PathRefusalUtil.Describe(PathRefusal.ReadOnlyRoot, "/ro/f"), e.Message);
        Assert.Equal((PathRefusal.ReadOnlyRoot, "/ro/f"), (e.Refusal, e.RefusedPath));
        // For None, Describe gives null, so the message falls back to "Path refused: (path)".
        Assert.Equal("Path refused: (/x)", new PathRefusedException(PathRefusal.None, "/x").Message);
    }
}
