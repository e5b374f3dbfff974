/*
 * Tests the SortedList extension methods that find the floor, ceiling or nearest entry of a key,
 * plus the helpers that cut out a key range and build a sorted list from a sequence. Floor,
 * ceiling and nearest are searched either within an index window or by seeking from a start index
 * in a given direction. Each SearchResult tells whether the key was hit exactly, answered by its
 * floor or its ceiling, or not found at all. Every test builds a fresh list through List(), so no
 * test sees another's changes.
 */
using MinoVel;
using MinoVel.Collections;

namespace Tests;

public class SortedListUtilTests
{
    // Keys 10..50 at indices 0..4, values "a".."e".
    private static SortedList<double, string> List() => new() { [10] = "a", [20] = "b", [30] = "c", [40] = "d", [50] = "e" };

    [Fact]
    public void FloorCeilAndNearest_OfAKeyBetweenEntries_GiveItsNeighbours()
    {
        var list = List();
        Assert.Equal(SearchResult.FoundFloor, list.GetFloor(24.0, out string floor));
        Assert.Equal(SearchResult.FoundCeil, list.GetCeil(24.0, out string ceil));
        // Key 24 is 4 above key 20 and 6 below key 30, so the nearest value is the floor "b" and
        // the result is FoundFloor.
        Assert.Equal(SearchResult.FoundFloor, list.GetNearestValue(24, out var nearest));
        Assert.Equal(("b", "c", "b"), (floor, ceil, nearest));
    }

    /// <summary>
    /// Each row gives the key, the window's begin and end index, the expected result and the
    /// expected index. The window runs from begin up to but not including end, and end -1 covers
    /// the whole list. In the row for 48, window 1..3 holds keys 20 and 30, so key 30 at index 2
    /// wins even though key 50 is closer.
    /// </summary>
    [Theory]
    [InlineData(25, 0, -1, SearchResult.FoundCeil, 2)]   // a tie goes to the ceiling
    [InlineData(30, 0, -1, SearchResult.CriticalFound, 2)]
    [InlineData(5, 0, -1, SearchResult.FoundCeil, 0)]     // below every key
    [InlineData(60, 0, -1, SearchResult.FoundFloor, 4)]   // above every key
    [InlineData(5, 2, -1, SearchResult.FoundCeil, 2)]     // below the window: its first index
    [InlineData(48, 1, 3, SearchResult.FoundFloor, 2)]    // the window's last index, not key 50
    public void GetNearestIndex_PicksTheCloserNeighbourWithinTheWindow(double key, int begin, int end, SearchResult result, int index)
    {
        var list = List();
        Assert.Equal(result, list.GetNearestIndex(key, out var found, begin, end));
        Assert.Equal(index, found);
        // GetNearestKey with the same window must name the key at the index GetNearestIndex found.
        list.GetNearestKey(key, out var nearestKey, begin, end);
        Assert.Equal(list.Keys[index], nearestKey);
    }

    [Fact]
    public void Lookups_ThatFindNothing_ReportNotExistedWithDefaultOrNaN()
    {
        var list = List();
        Assert.Equal(SearchResult.NotExisted, list.GetFloor(5.0, out string floor, out var floorIndex));
        Assert.Equal(SearchResult.NotExisted, list.GetCeil(60.0, out string ceil, out var ceilIndex));
        // A missing string value comes back as null, and a missing index as -1.
        Assert.Equal((null, -1, null, -1), (floor, floorIndex, ceil, ceilIndex));
        var empty = new SortedList<double, string>();
        Assert.Equal(SearchResult.NotExisted, empty.GetNearestKey(1, out var key));
        // With double keys, an empty lookup reports its key as NaN rather than 0.
        Assert.True(double.IsNaN(key));
        Assert.Equal(SearchResult.NotExisted, empty.GetNearestValue(1, out var value));
        Assert.Null(value);
        Assert.Equal(SearchResult.NotExisted, empty.GetCeilBySeek(1.0, out var seeked, out var seekIndex, 0));
        Assert.Equal((null, -1), (seeked, seekIndex));
    }

    [Fact]
    public void GetByMethod_TakesTheFloorOrTheCeilWithinTheWindow()
    {
        var list = List();
        Assert.Equal(SearchResult.FoundFloor, list.GetByMethod(24.0, SearchTargetMode.Floor, out var floor));
        Assert.Equal(SearchResult.FoundCeil, list.GetByMethod(24.0, SearchTargetMode.Ceil, out var ceil));
        Assert.Equal(("b", "c"), (floor, ceil));
        // Key 30 lies past the window 0..2, so there is no ceiling in it.
        Assert.Equal(SearchResult.NotExisted, list.GetByMethod(24.0, SearchTargetMode.Ceil, out _, 0, 2));
        // Window 2..5 holds keys 30, 40 and 50, so the floor of 44 is 40 and its value is "d".
        Assert.Equal(SearchResult.FoundFloor, list.GetByMethod(44.0, SearchTargetMode.Floor, out var inWindow, 2, 5));
        Assert.Equal("d", inWindow);
    }

    /// <summary>
    /// Each row gives ceil or floor, the key, the start index, the direction, the expected result
    /// and the expected index. The rows show that Forward seeks only toward higher indices,
    /// Backward only toward lower ones, and Free either way. For example, the floor of 35 seeking
    /// forward from index 3 (key 40) is NotExisted, and so is the ceiling of 35 seeking backward
    /// from index 1 (key 20).
    /// </summary>
    [Theory]
    [InlineData(false, 35, 0, SeekDirection.Forward, SearchResult.FoundFloor, 2)]
    [InlineData(false, 35, 3, SeekDirection.Forward, SearchResult.NotExisted, -1)]
    [InlineData(false, 35, 4, SeekDirection.Backward, SearchResult.FoundFloor, 2)]
    [InlineData(false, 40, 4, SeekDirection.Backward, SearchResult.CriticalFound, 3)]
    [InlineData(true, 35, 0, SeekDirection.Free, SearchResult.FoundCeil, 3)]
    [InlineData(true, 35, 4, SeekDirection.Free, SearchResult.FoundCeil, 3)]
    [InlineData(true, 35, 9, SeekDirection.Free, SearchResult.FoundCeil, 3)]  // start past the end: the last index
    [InlineData(true, 40, 0, SeekDirection.Free, SearchResult.CriticalFound, 3)]
    [InlineData(true, 60, 2, SeekDirection.Free, SearchResult.NotExisted, -1)]
    [InlineData(true, 35, 0, SeekDirection.Forward, SearchResult.FoundCeil, 3)]
    [InlineData(true, 35, 4, SeekDirection.Backward, SearchResult.FoundCeil, 3)]
    [InlineData(true, 35, 1, SeekDirection.Backward, SearchResult.NotExisted, -1)]
    public void Seek_FromAStartIndex_FindsTheFloorOrCeilInItsDirection(bool ceil, double key, int start, SeekDirection direction, SearchResult result, int index)
    {
        var list = List();
        string value;
        int found;
        var actual = ceil
            ? list.GetCeilBySeek(key, out value, out found, start, direction)
            : list.GetFloorBySeek(key, out value, out found, start, direction);
        Assert.Equal((result, index), (actual, found));
        // A row that finds nothing expects a null value.
        Assert.Equal(index < 0 ? null : list.Values[index], value);
    }

    [Fact]
    public void FloorAndCeil_OfCharKeys_FollowTheSignOfTheirRawDifference()
    {
        var letters = new SortedList<char, int> { ['a'] = 0, ['e'] = 1, ['i'] = 2, ['m'] = 3 };
        // The letter 'g' lies between 'e' at index 1 and 'i' at index 2, so its floor is index 1
        // and both ceiling searches give index 2.
        Assert.Equal(SearchResult.FoundFloor, letters.GetFloorListIndex('g', out var floor));
        Assert.Equal(SearchResult.FoundCeil, letters.GetCeilListIndex('g', out var ceil));
        Assert.Equal(SearchResult.FoundCeil, letters.GetCeilListIndexBySeek('g', out var seek, 0));
        Assert.Equal((1, 2, 2), (floor, ceil, seek));
    }

    [Fact]
    public void ByKeyBoundary_CollectsTheEntriesOfTheIndexRange()
    {
        var list = List();
        // A true flag widens the range to the neighbouring key outside the bound, while false
        // keeps only keys inside it, exact keys included. So (15, true) reaches back to 10 and
        // (35, false) stops at 30, whereas (35, true) reaches on to 40.
        Assert.Equal([10.0, 20, 30], list.GetSortedListByKeyBoundary(15, true, 35, false).Keys);
        Assert.Equal(["b", "c", "d"], list.GetValuesByKeyBoundary(15, false, 35, true));
        Assert.Equal(["b", "c"], list.GetEnumerableByKeyBoundary(20, false, 30, false).Select(p => p.Value));
        // Both bounds above every key and excluded: no range, so nothing.
        Assert.Empty(list.GetSortedListByKeyBoundary(60, false, 70, false));
        Assert.Empty(list.GetValuesByKeyBoundary(60, false, 70, false));
        Assert.Empty(list.GetEnumerableByKeyBoundary(60, false, 70, false));
    }

    [Fact]
    public void ToSortedList_KeysByTheFunctionAndKeepsTheFirstOfEqualKeys()
    {
        // Keys are the first characters 'b', 'a' and 'b'. The second 'b' entry, "bz", is dropped,
        // and the keys come out sorted.
        var sorted = new List<string> { "bx", "ay", "bz" }.ToSortedList(s => s[0]);
        Assert.Equal(['a', 'b'], sorted.Keys);
        Assert.Equal(["ay", "bx"], sorted.Values);
    }
}
