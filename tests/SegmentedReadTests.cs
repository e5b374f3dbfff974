/*
 * Checks SegmentedReadUtil, which reads rows in blocks aligned to multiples of a segment size. It
 * groups requested indices into blocks, keys one block's rows by index, and builds a getter that
 * keeps only the latest block it read. Segment sizes must be positive and indices non-negative.
 */
using MinoVel.ParallelBulkUtils;

namespace Tests;

public class SegmentedReadTests
{
    private sealed record Item(int Index, string Text);

    [Fact]
    public void AlignedSegments_GroupsSortedIndicesIntoAlignedBlocks()
    {
        // With size 100, the indices are sorted with duplicates kept: 3 and 3 fall in [0,100), 120
        // in [100,200), and 250 and 257 in [200,300).
        var segments = SegmentedReadUtil.AlignedSegments([257, 3, 120, 250, 3], 100)
            .Select(s => (s.begin, s.end, string.Join(" ", s.indices)));
        Assert.Equal([(0, 100, "3 3"), (100, 200, "120"), (200, 300, "250 257")], segments);
        Assert.Empty(SegmentedReadUtil.AlignedSegments([], 10));
    }

    [Fact]
    public void AlignedSegments_RefusesSizeAtOnceAndNegativeIndicesOnReading()
    {
        Assert.Throws<ArgumentOutOfRangeException>("segmentSize", () => SegmentedReadUtil.AlignedSegments([1], 0));
        // The size is checked when the call is made, but the negative index is only found when the
        // lazy sequence is enumerated.
        var segments = SegmentedReadUtil.AlignedSegments([5, -1], 10);
        Assert.Throws<ArgumentOutOfRangeException>("indices", () => segments.ToList());
    }

    [Fact]
    public void ReadSegment_KeysRowsByIndex_LastDuplicateWins()
    {
        var asked = (0, 0);
        // Index 3 appears twice and the later row "c" replaces "a"; a reader returning null yields
        // an empty result.
        var rows = SegmentedReadUtil.ReadSegment<Item>((b, e) => { asked = (b, e); return [new(3, "a"), new(4, "b"), new(3, "c")]; }, x => x.Index, 0, 10);
        Assert.Equal((0, 10), asked);
        Assert.Equal("c", rows[3].Text);
        Assert.Equal(2, rows.Count);
        Assert.Empty(SegmentedReadUtil.ReadSegment<Item>((b, e) => null, x => x.Index, 0, 10));
    }

    [Fact]
    public void OrderedGetter_ReadsEachBlockOnceWhileIndicesStayInIt()
    {
        var reads = new List<(int, int)>();
        // The getter keeps one block at a time. 3 and 9 share [0,10) and cause one read, and the
        // missing 5 returns null without a reread. 12 loads [10,20), and 0 must then reread
        // [0,10). 21 loads [20,30), whose reader returns null, so the result is null.
        var get = SegmentedReadUtil.CreateOrderedGetter(10, (b, e) =>
        {
            reads.Add((b, e));
            return b == 20 ? null : Enumerable.Range(b, e - b).Where(i => i != 5).ToDictionary(i => i, i => new Item(i, $"r{i}"));
        });
        Assert.Equal("r3", get(3).Text);
        Assert.Equal("r9", get(9).Text);
        Assert.Null(get(5));
        Assert.Equal("r12", get(12).Text);
        Assert.Equal("r0", get(0).Text);
        Assert.Null(get(21));
        Assert.Equal([(0, 10), (10, 20), (0, 10), (20, 30)], reads);
        Assert.Throws<ArgumentOutOfRangeException>("index", () => get(-1));
        Assert.Throws<ArgumentOutOfRangeException>("segmentSize", () => SegmentedReadUtil.CreateOrderedGetter<Item>(-2, (b, e) => null));
    }
}
