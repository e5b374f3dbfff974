/*
 * Exercises the sorted-list helpers: floor and ceil lookups by key selector, nearest index by a
 * difference function, seeking from a start index in a direction, binary search for an equal item,
 * linear interpolation with a mode for keys beyond the ends, and sublists cut or padded at
 * interpolated keys. Tens gives keys 0 to 40 in steps of 10, and Points gives three vec2d_t keyed
 * by x, so every expected y can be traced by hand. Results come back as SearchResult values, with
 * -1 as the index when nothing is found.
 */
using MinoVel;
using MinoVel.Collections;
using SyraVo;
using static MinoVel.Collections.ListUtil;

namespace Tests;

public class ListUtilTests
{
    private static List<double> Tens() => [0, 10, 20, 30, 40];

    // Points keyed by x: (10, 100), (20, 50), (30, 80).
    private static List<vec2d_t> Points() => [new(10, 100), new(20, 50), new(30, 80)];

    /// <summary>
    /// Renders points as space-separated "x:y" pairs so that a whole sublist compares as one
    /// string.
    /// </summary>
    private static string Text(IEnumerable<vec2d_t> points) => string.Join(" ", points.Select(p => $"{p.x}:{p.y}"));

    [Fact]
    public void FloorCeilAndInterpolation_OfAKeyBetweenItems_UseItsNeighbours()
    {
        var points = Points();
        // Key 12 lies between x 10 and x 20, so the floor is the point with y 100 and the ceil the
        // one with y 50.
        Assert.Equal(SearchResult.FoundFloor, points.GetFloor(12.0, p => p.x, out var floor));
        Assert.Equal(SearchResult.FoundCeil, points.GetCeil(12.0, p => p.x, out var ceil));
        Assert.Equal((100.0, 50.0), (floor.y, ceil.y));
        // Interpolating at 12 gives 100 + (50 - 100) * (12 - 10) / (20 - 10) = 90.
        Assert.Equal(90, points.GetInterpolatedValue(12.0, p => p.x, OuterPolationMode.Nearest).y, 9);
    }

    [Fact]
    public void TestFloorCeil_PrintsTheFloorAndCeilIndicesOfEachBranch()
    {
        var output = new StringWriter();
        var original = Console.Out;
        // TestFloorCeil prints to the console, so output is captured here and the original writer
        // is restored in finally even if the call throws.
        Console.SetOut(output);
        try { TestFloorCeil(); }
        finally { Console.SetOut(original); }
        // Only lines starting with the 8-character "Index = " prefix are kept, and the rest of
        // each is parsed as an index. Key -1 below the list has floor -1, key 7 above it has ceil
        // -1, and keys on items give the same index both ways.
        var indices = output.ToString().Split('\n').Where(l => l.StartsWith("Index = ")).Select(l => int.Parse(l[8..]));
        // Keys -1, 0, 0.5, 3, 4, 5.5, 6, 7 over 0..6: floors, then ceils.
        Assert.Equal([-1, 0, 0, 3, 4, 5, 6, 6, 0, 0, 1, 3, 4, 6, 6, -1], indices);
    }

    [Fact]
    public void FloorAndCeil_OnASingleItem_FindItFromEitherSide()
    {
        List<double> one = [5];
        // No item lies at or below 3 when the only key is 5, while 7 finds 5 as its floor.
        Assert.Equal(SearchResult.NotExisted, one.GetFloorIndex(3.0, x => x, out _));
        Assert.Equal(SearchResult.FoundFloor, one.GetFloorIndex(7.0, x => x, out _));
        Assert.Equal(SearchResult.FoundCeil, one.GetCeilIndex(3.0, x => x, out var ceil));
        Assert.Equal(0, ceil);
        Assert.Equal(SearchResult.NotExisted, one.GetCeilIndex(7.0, x => x, out ceil));
        Assert.Equal(-1, ceil);
        // 5 lies inside the bounds 3 and 8, so it is kept whichever widening flags are set.
        Assert.Equal([5.0], one.GetListByKeyBoundary(x => x, 3.0, false, 8.0, true));
    }

    [Fact]
    public void FloorAndCeil_OfCharKeys_FollowTheSignOfTheirRawDifference()
    {
        List<char> letters = ['a', 'e', 'i', 'm'];
        Assert.Equal(SearchResult.FoundFloor, letters.GetFloorIndex('g', x => x, out var floor));
        Assert.Equal(SearchResult.FoundCeil, letters.GetCeilIndex('g', x => x, out var ceil));
        Assert.Equal(SearchResult.FoundFloor, letters.GetFloorIndexBySeek('g', x => x, out var seek, 0));
        // 'g' lies between 'e' and 'i', so the floor is index 1 and the ceil index 2, and seeking
        // from index 0 reaches the same floor.
        Assert.Equal((1, 2, 1), (floor, ceil, seek));
    }

    [Theory]
    [InlineData(15, SearchResult.FoundCeil, 2)]   // a tie goes to the ceil
    [InlineData(14, SearchResult.FoundFloor, 1)]
    [InlineData(20, SearchResult.CriticalFound, 2)]
    [InlineData(-3, SearchResult.FoundCeil, 0)]
    [InlineData(45, SearchResult.FoundFloor, 4)]
    public void GetNearestIndex_PicksTheCloserNeighbour(double key, SearchResult result, int index)
    {
        // The difference item - k tells the search which side the key is on. For key 14, item 10
        // is 4 away and item 20 is 6 away, so the floor index 1 wins. A key on an item is reported
        // as CriticalFound, and a key beyond either end falls to the only neighbour.
        Assert.Equal(result, Tens().GetNearestIndex(key, (item, k) => item - k, out var found));
        Assert.Equal(index, found);
    }

    [Fact]
    public void Searches_OnAnEmptyList_ReportNotExisted()
    {
        var empty = new List<double>();
        Assert.Equal(SearchResult.NotExisted, empty.GetNearestIndex(1.0, (item, k) => item - k, out var nearest));
        Assert.Equal(SearchResult.NotExisted, empty.GetFloorBySeek(1.0, x => x, out _, out var seeked, 0));
        Assert.Equal(SearchResult.NotExisted, empty.GetCeilBySeek(1.0, x => x, out _, out var seekedCeil, 0));
        // Every search on an empty list reports NotExisted and sets its index to -1.
        Assert.Equal((-1, -1, -1), (nearest, seeked, seekedCeil));
        // Interpolating over an empty list is refused, and the boundary list comes back empty.
        Assert.False(empty.TryGetInterpolatedValue(1.0, x => x, out _));
        Assert.Empty(empty.GetListByKeyBoundary(x => x, 0.0, true, 1.0, true));
    }

    [Fact]
    public void GetIndexByBinarySearch_FindsOnlyAnEqualItem()
    {
        var tens = Tens();
        Assert.Equal(3, tens.GetIndexByBinarySearch(30.0));
        // Only an equal item counts: 25 between items and 50 past the end both give -1.
        Assert.Equal(-1, tens.GetIndexByBinarySearch(25.0));
        Assert.Equal(-1, tens.GetIndexByBinarySearch(50.0));
        // The comparer takes the searched value first.
        Assert.Equal(1, tens.GetIndexByBinarySearch("10", (s, item) => double.Parse(s).CompareTo(item)));
        // Both a null comparer and a null list throw ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => tens.GetIndexByBinarySearch("10", null));
        Assert.Throws<ArgumentNullException>(() => ((List<double>)null).GetIndexByBinarySearch("10", (s, item) => 0));
    }

    [Theory]
    [InlineData(false, 15, 4, SeekDirection.Free, SearchResult.FoundFloor, 1)]
    [InlineData(false, 25, 0, SeekDirection.Free, SearchResult.FoundFloor, 2)]
    [InlineData(false, 30, 0, SeekDirection.Free, SearchResult.CriticalFound, 3)]
    [InlineData(false, -5, 2, SeekDirection.Free, SearchResult.NotExisted, -1)]
    [InlineData(false, 25, 1, SeekDirection.Forward, SearchResult.FoundFloor, 2)]
    [InlineData(false, 25, 3, SeekDirection.Forward, SearchResult.NotExisted, -1)]
    [InlineData(false, 25, 9, SeekDirection.Backward, SearchResult.FoundFloor, 2)]  // start past the end: the last index
    [InlineData(true, 25, 0, SeekDirection.Free, SearchResult.FoundCeil, 3)]
    [InlineData(true, 25, 4, SeekDirection.Free, SearchResult.FoundCeil, 3)]
    [InlineData(true, 45, 4, SeekDirection.Free, SearchResult.NotExisted, -1)]
    [InlineData(true, 20, 0, SeekDirection.Forward, SearchResult.CriticalFound, 2)]
    [InlineData(true, 25, 4, SeekDirection.Backward, SearchResult.FoundCeil, 3)]
    [InlineData(true, 25, 1, SeekDirection.Backward, SearchResult.NotExisted, -1)]
    public void Seek_FromAStartIndex_FindsTheFloorOrCeilInItsDirection(bool ceil, double key, int start, SeekDirection direction, SearchResult result, int index)
    {
        var tens = Tens();
        double value;
        int found;
        var actual = ceil
            ? tens.GetCeilBySeek(key, x => x, out value, out found, start, direction)
            : tens.GetFloorBySeek(key, x => x, out value, out found, start, direction);
        // When nothing is found, the value is expected to be the default 0. With Forward, a floor
        // behind the start (index 2 from start 3) is not found, and with Backward a ceil ahead of
        // the start (index 3 from start 1) is not found.
        Assert.Equal((result, index, index < 0 ? 0 : tens[index]), (actual, found, value));
    }

    [Theory]
    [InlineData(20, OuterPolationMode.TypeDefault, 50)]  // an exact key gives the stored item
    [InlineData(5, OuterPolationMode.Nearest, 100)]
    [InlineData(5, OuterPolationMode.Extrapolation, 125)]
    [InlineData(5, OuterPolationMode.TypeDefault, 0)]
    [InlineData(40, OuterPolationMode.Nearest, 80)]
    [InlineData(40, OuterPolationMode.Extrapolation, 110)]
    [InlineData(40, OuterPolationMode.TypeDefault, 0)]
    public void GetInterpolatedValue_BeyondTheEnds_FollowsTheOuterMode(double key, OuterPolationMode mode, double y)
    {
        // Below the first key, Nearest gives y 100 and Extrapolation continues the first slope of
        // -5 per unit, giving 100 + 25 = 125. Above the last key, the slope of 3 per unit gives 80
        // + 30 = 110. TypeDefault returns a default point with y 0.
        Assert.Equal(y, Points().GetInterpolatedValue(key, p => p.x, mode).y, 9);
    }

    [Fact]
    public void InterpolatedValue_OfASingleItemOrOutsideTheKeys_IsTheItemOrRefused()
    {
        List<vec2d_t> one = [new(10, 100)];
        // A single item is returned for any key, even with Extrapolation, because there is no
        // second item to set a slope.
        Assert.Equal(100, one.GetInterpolatedValue(30.0, p => p.x, OuterPolationMode.Extrapolation).y);
        Assert.Equal(100, one.GetInterpolatedValue(0.0, p => p.x, OuterPolationMode.Extrapolation).y);
        var points = Points();
        Assert.True(points.TryGetInterpolatedValue(25.0, p => p.x, out var inside));
        // Key 25 is halfway from (20, 50) to (30, 80), giving 65, while keys 5 and 35 lie outside
        // the stored keys and are refused.
        Assert.Equal(65, inside.y, 9);
        Assert.False(points.TryGetInterpolatedValue(5.0, p => p.x, out _));
        Assert.False(points.TryGetInterpolatedValue(35.0, p => p.x, out _));
    }

    [Theory]
    [InlineData(15, 25, "15:75 20:50 25:65")]
    [InlineData(20, 30, "20:50 30:80")]           // keys on items: nothing added
    [InlineData(0, 40, "10:100 20:50 30:80")]     // beyond the ends: nothing to pair with
    [InlineData(12, 15, "12:90 15:75")]           // no item inside: both ends interpolated
    [InlineData(35, 40, "")]
    public void GetSubListWithInterpolatedHeadAndTail_AddsItemsAtKeysBetweenItems(double begin, double end, string expected)
    {
        // The add and scale functions let points be blended: head 15 gives 100 * 0.5 + 50 * 0.5 =
        // 75, and tail 25 gives 65. A key beyond the ends adds nothing, and a range that holds no
        // item gets both ends interpolated.
        var sub = Points().GetSubListWithInterpolatedHeadAndTail(begin, end, p => p.x, (a, b) => a + b, (a, s) => a * s);
        Assert.Equal(expected, Text(sub));
    }

    [Fact]
    public void GetSubListWithInterpolatedTail_CutsAtTheEndKey()
    {
        List<(TimeSpan t, double v)> items = [(TimeSpan.FromSeconds(0), 0), (TimeSpan.FromSeconds(10), 100), (TimeSpan.FromSeconds(20), 50)];
        List<(TimeSpan t, double v)> Tail(double seconds) => items.GetSubListWithInterpolatedTail(TimeSpan.FromSeconds(seconds), i => i.t,
            (a, b) => (a.t + b.t, a.v + b.v), (a, s) => (a.t * s, a.v * s));
        // The tail at 15 s is halfway between 100 and 50, so its value is 75 and its time 15 s.
        Assert.Equal([0, 100, 75], Tail(15).Select(i => i.v));
        Assert.Equal(TimeSpan.FromSeconds(15), Tail(15)[2].t);
        // A tail key on a stored item adds no extra item, and a key past the last item returns the
        // list unchanged.
        Assert.Equal([0, 100], Tail(10).Select(i => i.v));
        Assert.Equal([0, 100, 50], Tail(25).Select(i => i.v));
        // A key before the first item leaves nothing.
        Assert.Empty(Tail(-1));
        // The overload without blend functions still cuts the points at x 15.
        Assert.Equal([10.0, 15], Points().GetSubListWithInterpolatedTail(15.0, p => p.x).Select(p => p.x));
    }

    [Theory]
    [InlineData(15, true, 25, true, "10 20 30")]
    [InlineData(15, false, 25, false, "20")]
    [InlineData(-5, true, 45, true, "0 10 20 30 40")] // no wider item: the nearer side
    [InlineData(12, false, 18, false, "")]
    [InlineData(25, true, 15, true, "")]            // reversed
    [InlineData(45, false, 50, true, "")]
    public void GetListByKeyBoundary_WidensPastKeysNotStoredWhenIncluding(double begin, bool withFloor, double end, bool withCeil, string expected)
    {
        // With inclusion, keys that are not stored widen to the items beyond them, so 15 to 25
        // gives 10 to 30. Without inclusion only 20 is kept. A reversed range, or a range with no
        // item inside, is empty.
        Assert.Equal(expected, string.Join(" ", Tens().GetListByKeyBoundary(x => x, begin, withFloor, end, withCeil)));
    }

    [Fact]
    public void GetInterpolatedBoundary_SamplesHalfAnIntervalEachSideClampedToTheEnds()
    {
        // Key 28 with interval 8 samples at 24, 28 and 32 along the slope of 3 per unit from (20,
        // 50): 62, then 74, and 32 is clamped to the last key, giving 80.
        Points().GetInterpolatedBoundary(28, 8, p => p.x, out var cur, out var floor, out var ceil);
        Assert.Equal(74, cur.y, 9);
        Assert.Equal(62, floor.y, 9);
        Assert.Equal(80, ceil.y, 9);
    }
}
