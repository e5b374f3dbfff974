/*
 * xUnit checks of the collection extensions and list types: a sub-list view that writes through to
 * its source, SynList, a lazily filled linked list, an index-range enumerable, dictionary helpers,
 * linked-list node walks, a capped enqueue and gap filling by resolution. Each test builds its own
 * data and shares no state.
 */
using MinoVel.Collections;

namespace Tests;

public class CollectionTests
{
    [Fact]
    public void SubList_EditsGoToTheSourceWithinTheView()
    {
        List<int> source = [0, 1, 2, 3, 4, 5];
        var sub = source.GetSubList(1, 4);
        Assert.Equal([1, 2, 3], sub);
        // Add lands at source index 4, just before the 4 outside the view, and Insert and the
        // indexer add the view start 1 to their index.
        sub.Add(9);
        sub.Insert(0, 7);
        sub[1] = 8;
        Assert.Equal([0, 7, 8, 2, 3, 9, 4, 5], source);
        // The view is now [7, 8, 2, 3, 9]; 4 and 5 sit only outside it, so IndexOf and Remove do
        // not find them.
        Assert.Equal((5, 3, -1, true), (sub.Count, sub.IndexOf(3), sub.IndexOf(4), sub.Contains(9)));
        Assert.True(sub.Remove(2));
        Assert.False(sub.Remove(5));
        var copy = new int[4];
        sub.CopyTo(copy, 0);
        Assert.Equal([7, 8, 3, 9], copy);
        sub.Clear();
        Assert.Equal([0, 4, 5], source);
        Assert.Empty(sub);
    }

    [Fact]
    public void SynList_AddsWithTheOwnIndexAndCopiesSnapshots()
    {
        var list = new SynList<int>(new[] { 1, 2 });
        Assert.Equal(2, list.AddAndGetIndex(3));
        // The copy and the ToList snapshot hold their own items, so the edits below leave both at
        // [1, 2, 3].
        var copy = new SynList<int>(list);
        var snapshot = list.ToList();
        list.RemoveAt(0);
        list.Insert(0, 5);
        list[1] = 6;
        Assert.Equal([5, 6, 3], list);
        Assert.Equal([1, 2, 3], copy);
        Assert.Equal([1, 2, 3], snapshot);
        Assert.Equal((1, true), (list.IndexOf(6), list.Remove(3)));
        Assert.Equal([5, 6], list);
    }

    [Fact]
    public void LazyLinkedList_PullsOnDemandAndTakesSourceChanges()
    {
        var list = new LazyLinkedList<int>([1, 2, 3]);
        // Nothing is pulled at first; reading First pulls one item.
        Assert.Equal(0, list.Count);
        Assert.Equal(1, list.First.Value);
        Assert.Equal((1, 1), (list.Count, list.Last.Value));
        // Prepended items come before the rest of the source, appended ones after it.
        list.AppendSource([5]);
        list.PrependSource([4]);
        // ExhaustedLast pulls the rest, which the source now yields as 4, 2, 3, 5.
        Assert.Equal(5, list.ExhaustedLast.Value);
        Assert.Equal([1, 4, 2, 3, 5], list);
        Assert.Equal((5, true), (list.Count, list.IsExhausted));
        Assert.Equal([2, 4, 1], list.Last.Previous.Previous.EnumerateBack().Select(n => n.Value));

        var second = list.First.Next;
        list.TruncateAfter(second);
        Assert.Equal((2, 4), (list.Count, list.Last.Value));
        list.AppendSource([6]);
        // Enumerating from a node pulls as it goes, so 6 comes from the source appended after
        // truncation.
        Assert.Equal([4, 6], second.Enumerate().Select(n => n.Value));
        Assert.Throws<ArgumentException>(() => list.TruncateAfter(new LazyLinkedList<int>([1]).First));

        list.ReplaceSource([7, 8]);
        Assert.Equal(7, list.Last.Next.Value);
        // Dispose ends pulling: 7 was already taken by Last.Next, and 8 never joins the list.
        list.Dispose();
        Assert.Equal([1, 4, 6, 7], list);
        Assert.Null(new LazyLinkedList<int>().First);
    }

    [Fact]
    public void ListIndexBasedEnumerable_YieldsFromBeginUpToEnd()
    {
        List<int> source = [0, 1, 2, 3, 4];
        var range = source.GetIndexBasedEnumerable(1, 3);
        Assert.Equal([1, 2], range);
        Assert.Equal(source, source.GetIndexBasedEnumerable());
        using var enumerator = range.GetEnumerator();
        // The enumerator made before End changed still stops after 1 and 2; a fresh enumeration
        // reads up to the new End of 5.
        range.End = 5;
        Assert.True(enumerator.MoveNext());
        Assert.True(enumerator.MoveNext());
        Assert.False(enumerator.MoveNext());
        enumerator.Reset();
        Assert.True(enumerator.MoveNext());
        Assert.Equal(1, enumerator.Current);
        Assert.Equal([1, 2, 3, 4], range);
    }

    [Fact]
    public void DictionaryUtil_CreatesOnlyMissingValuesAndFindsByKeys()
    {
        var lists = new Dictionary<string, List<int>>();
        // The parameterless overload creates a list once; the second call returns the same list.
        lists.GetOrCreate("a").Add(1);
        lists.GetOrCreate("a").Add(2);
        Assert.Equal([1, 2], lists["a"]);
        var calls = 0;
        var texts = new Dictionary<int, string> { [1] = null };
        Assert.Equal("x", texts.GetOrCreate(2, () => { calls++; return "x"; }));
        Assert.Equal("x", texts.GetOrCreate(2, () => { calls++; return "y"; }));
        Assert.Equal("z", texts.GetOrCreate(3, "z"));
        // An existing key keeps its value, null included; only missing keys take the default or
        // call the factory, which ran once.
        Assert.Null(texts.GetOrCreate(1, "w"));
        Assert.Equal((1, "z"), (calls, texts[3]));

        // Keys are tried in order: 9 is missing, so 3 answers with "z" before 2 is reached.
        Assert.True(texts.TryGetValueByKeys([9, 3, 2], out var found));
        Assert.Equal("z", found);
        Assert.False(texts.TryGetValueByKeys([8, 9], out _));
        // The last argument decides removal: false leaves the entry, true takes it out, so the
        // third call finds nothing.
        Assert.True(texts.Retrieve(2, out var kept, false));
        Assert.True(texts.Retrieve(2, out var taken, true));
        Assert.False(texts.Retrieve(2, out _, false));
        Assert.Equal(("x", "x"), (kept, taken));
    }

    [Fact]
    public void LinkedListNodes_EnumerateForwardAndBackFromANode()
    {
        var list = new LinkedList<int>([1, 2, 3]);
        // Both walks start at the given node itself.
        Assert.Equal([2, 3], list.First.Next.Enumerate().Select(n => n.Value));
        Assert.Equal([2, 1], list.First.Next.EnumerateBack().Select(n => n.Value));
    }

    [Fact]
    public void ThreadSafeEnqueue_DropsTheOldestAtCapacityAndIgnoresNull()
    {
        var list = new LinkedList<string>();
        // At capacity 2 the oldest, "a", drops when "c" arrives; the null is skipped.
        foreach (var s in new[] { "a", "b", null, "c" })
            list.ThreadSafeEnqueue(s, 2);
        // The copy is taken when enumeration starts; later items stay out of it.
        using var snapshot = list.GetThreadSafeEnumerable().GetEnumerator();
        Assert.True(snapshot.MoveNext());
        // Capacity 0 drops nothing here: the list grows to three.
        list.ThreadSafeEnqueue("d", 0);
        Assert.True(snapshot.MoveNext());
        Assert.False(snapshot.MoveNext());
        Assert.Equal(["b", "c", "d"], list);
    }

    [Fact]
    public void GetIntensiveItems_FillsEachWideGapAtTheResolution()
    {
        // 0 to 5 gets 2 and 4 before 5; 6 is close enough; 6 to 10 ends on a whole step, so 10
        // comes once.
        double[] items = [0, 5, 6, 10];
        Assert.Equal([0, 2, 4, 5, 6, 8, 10], items.GetIntensiveItems(2, Math.Abs));
    }

    [Fact]
    public void GetIntensiveItems_StepCountRoundedAboveAWholeNumber_GivesTheItemOnce()
    {
        // 0.3 / 0.1 is just above 3 in floating point.
        double[] items = [0.1, 0.4];
        // Rounding removes the floating-point error left in the generated 0.2 and 0.3.
        Assert.Equal([0.1, 0.2, 0.3, 0.4], items.GetIntensiveItems(0.1, Math.Abs).Select(e => Math.Round(e, 12)));
        // Fill points step from the start of each gap: 5.5 to 9 gives 7.5, not a multiple of 2.
        Assert.Equal([0, 2, 4, 5, 5.5, 7.5, 9], new double[] { 0, 5, 5.5, 9 }.GetIntensiveItems(2, Math.Abs));
    }

    [Fact]
    public void GetIntensiveItems_RefusesABadResolutionAndKeepsCloseItems()
    {
        double[] items = [0, 0.5, double.NaN, 1];
        Assert.Throws<ArgumentOutOfRangeException>(() => items.GetIntensiveItems(0, Math.Abs));
        Assert.Throws<ArgumentOutOfRangeException>(() => items.GetIntensiveItems(double.NaN, Math.Abs));
        // Gaps below the resolution, or of no measurable size, add nothing.
        Assert.Equal(items, items.GetIntensiveItems(2, Math.Abs));
    }
}
