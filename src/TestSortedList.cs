/// <summary>
/// Runs a console self-check of MinoVel.Collections.SortedListUtil against small
/// SortedList&lt;int,string&gt; fixtures keyed 10, 20, 30 and so on. Each case is a lambda handed
/// to Check, which adds it to the shared passed and failed tallies held by ref and counts a thrown
/// exception as a failure. Floor lookups, ceiling lookups and key-range lookups are tested in turn.
/// The totals are then printed, and the process exits with code 1 if any case failed.
/// </summary>
internal class TestSortedList
{
    internal static void Run()
	{
        System.Console.WriteLine(ml.pu.A());
        int passed = 0;
        int failed = 0;
        System.Console.WriteLine(ml.pu.a());
        // Indices 0 to 4 hold keys 10 to 50, so each expected index below is the key divided by
        // ten, minus one.
        System.Collections.Generic.SortedList<int, string> list = new();
        list.Add(10, ml.pu.B());
        list.Add(20, ml.pu.b());
        list.Add(30, ml.pu.C());
        list.Add(40, ml.pu.c());
        list.Add(50, ml.pu.D());

		Check(() =>
		{
			int index;
            // An exact key match reports CriticalFound with that key's own index rather than
            // FoundFloor.
            return MinoVel.Collections.SortedListUtil.GetFloorListIndex(list, 30, out index) == MinoVel.SearchResult.CriticalFound && index == 2;
		},
		ml.pu.d(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            // 35 has no entry, so its floor is the largest smaller key, 30, at index 2.
            return MinoVel.Collections.SortedListUtil.GetFloorListIndex(list, 35, out index) == MinoVel.SearchResult.FoundFloor && index == 2;
		},
		ml.pu.E(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            // No key is at or below 5, so the expected result is NotExisted with index -1.
            return MinoVel.Collections.SortedListUtil.GetFloorListIndex(list, 5, out index) == MinoVel.SearchResult.NotExisted && index == -1;
		},
		ml.pu.e(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            // A key above the last one floors to the final entry, index 4 (key 50).
            return MinoVel.Collections.SortedListUtil.GetFloorListIndex(list, 60, out index) == MinoVel.SearchResult.FoundFloor && index == 4;
		},
		ml.pu.F(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            // The two trailing arguments limit the search to a window of indices; the floor of 35
            // at index 2 lies inside 1..4 and is still found.
            return MinoVel.Collections.SortedListUtil.GetFloorListIndex(list, 35, out index, 1, 4) == MinoVel.SearchResult.FoundFloor && index == 2;
		},
		ml.pu.f(),
		ref passed,
		ref failed);



		System.Collections.Generic.SortedList<int, string> emptyList = new();

		Check(() =>
		{
			int index;
            return MinoVel.Collections.SortedListUtil.GetFloorListIndex(emptyList, 10, out index) == MinoVel.SearchResult.NotExisted && index == -1;
		},
		ml.pu.G(),
		ref passed,
		ref failed);
		
		Check(() =>
		{
			int index;
            return MinoVel.Collections.SortedListUtil.GetFloorListIndex(list, 25, out index) == MinoVel.SearchResult.FoundFloor && index == 1;
		},
		ml.pu.g(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            // A window whose start, 2, exceeds its second bound, 1, is expected to find nothing,
            // even though key 20 floors 25 in the full list.
            return MinoVel.Collections.SortedListUtil.GetFloorListIndex(list, 25, out index, 2, 1) == MinoVel.SearchResult.NotExisted && index == -1;
		},
		ml.pu.H(),
		ref passed,
		ref failed);



		System.Console.WriteLine(ml.pu.h());

		Check(() =>
		{
			int index;
            return MinoVel.Collections.SortedListUtil.GetCeilListIndex(list, 30, out index) == MinoVel.SearchResult.CriticalFound && index == 2;
		},
		ml.pu.d(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            return MinoVel.Collections.SortedListUtil.GetCeilListIndex(list, 35, out index) == MinoVel.SearchResult.FoundCeil && index == 3;
		},
		ml.pu.I(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            // Below the first key the ceiling is index 0, while the floor lookup for the same key
            // reports NotExisted.
            return MinoVel.Collections.SortedListUtil.GetCeilListIndex(list, 5, out index) == MinoVel.SearchResult.FoundCeil && index == 0;
		},
		ml.pu.e(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            // This mirrors the floor test: above key 50 no ceiling exists, whereas the floor of 60
            // was index 4.
            return MinoVel.Collections.SortedListUtil.GetCeilListIndex(list, 60, out index) == MinoVel.SearchResult.NotExisted && index == -1;
		},
		ml.pu.F(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            return MinoVel.Collections.SortedListUtil.GetCeilListIndex(list, 35, out index, 1, 4) == MinoVel.SearchResult.FoundCeil && index == 3;
		},
		ml.pu.f(),
		ref passed,
		ref failed);

		Check(() =>
		{
			int index;
            return MinoVel.Collections.SortedListUtil.GetCeilListIndex(emptyList, 10, out index) == MinoVel.SearchResult.NotExisted && index == -1;
		},
		ml.pu.G(),
		ref passed,
		ref failed);
		
		Check(() =>
		{
			int index;
            return MinoVel.Collections.SortedListUtil.GetCeilListIndex(list, 25, out index) == MinoVel.SearchResult.FoundCeil && index == 2;
		},
		ml.pu.g(),
		ref passed,
		ref failed);

		System.Collections.Generic.SortedList<int, string> shortList = new();
        shortList.Add(10, ml.pu.B());
        shortList.Add(20, ml.pu.b());

		Check(() =>
		{
			int index;
            // The window 0,2 spans the whole two-entry list; the ceiling of 15 is key 20 at the
            // last index, 1.
            return MinoVel.Collections.SortedListUtil.GetCeilListIndex(shortList, 15, out index, 0, 2) == MinoVel.SearchResult.FoundCeil && index == 1;
		},
		ml.pu.i(),
		ref passed,
		ref failed);



		System.Console.WriteLine(ml.pu.J());

		System.Collections.Generic.SortedList<int, string> longList = new();
        longList.Add(10, ml.pu.B());
        longList.Add(20, ml.pu.b());
        longList.Add(30, ml.pu.C());
        longList.Add(40, ml.pu.c());
        longList.Add(50, ml.pu.D());
        longList.Add(60, ml.pu.j());
        longList.Add(70, ml.pu.K());
		
		Check(() =>
		{
            // Expected range 1..5 runs from key 20 to key 60, the entries just outside 25 and 55.
            var range = MinoVel.Collections.SortedListUtil.GetIndexRangeByKeyBoundary(longList, 25, true, 55, true);
			return range is not null && range.min == 1 && range.max == 5;
		},
		ml.pu.k(),
		ref passed,
		ref failed);

		Check(() =>
		{
			// Without the end ceiling, the range stops at the floor of 55, index 4 (key 50), one
			// short of the inclusive case's ceiling index 5 (key 60).
			var range = MinoVel.Collections.SortedListUtil.GetIndexRangeByKeyBoundary(longList, 25, true, 55, false);
			return range is not null && range.min == 1 && range.max == 4;
		},
		ml.pu.L(),
		ref passed,
		ref failed);

		Check(() =>
		{
			// An exclusive lower bound of 25 moves min from index 1 (key 20) to index 2 (key 30).
			// Each inclusive flag widens the range to the entry beyond a key that isn't present:
			// the floor below the begin, the ceiling above the end (index 5, key 60).
			var range = MinoVel.Collections.SortedListUtil.GetIndexRangeByKeyBoundary(longList, 25, false, 55, true);
			return range is not null && range.min == 2 && range.max == 5;
		},
		ml.pu.l(),
		ref passed,
		ref failed);

		Check(() =>
		{
			// Bounds beyond both ends of the list are expected to yield its full index span, 0
			// through 6.
			var range = MinoVel.Collections.SortedListUtil.GetIndexRangeByKeyBoundary(longList, 5, true, 100, true);
			return range is not null && range.min == 0 && range.max == 6;
		},
		ml.pu.M(),
		ref passed,
		ref failed);

		Check(() =>
		{
			// Both exclusive bounds lie below the first key, 10, so no entry falls between them
			// and the call is expected to return null instead of a range.
			var range = MinoVel.Collections.SortedListUtil.GetIndexRangeByKeyBoundary(longList, 5, false, 8, false);
			return range is null;
		},
		ml.pu.m(),
		ref passed,
		ref failed);

		Check(() =>
		{
			// Window 1..5 covers indices 1 through 4, so the ceiling of 55 (index 5) lies outside
			// it and the end falls back to its floor, index 4.
			var range = MinoVel.Collections.SortedListUtil.GetIndexRangeByKeyBoundary(longList, 25, true, 55, true, 1, 5);
			return range is not null && range.min == 1 && range.max == 4;
		},
		ml.pu.N(),
		ref passed,
		ref failed);



        // Both tallies are printed; the nonzero exit code below lets a calling script detect a
        // failed run.
        System.Console.WriteLine(ml.pu.n() + passed + ml.pu.O() + failed + ml.pu.o());
        if (failed > 0)
        {
		    System.Environment.Exit(1);
        }
    }

	private static void Check(System.Func<bool> test, string name, ref int passed, ref int failed)
	{
		try
		{
			// The test is invoked inside the try, so an exception thrown by the utility is counted
			// as a failure instead of ending the whole run.
			if (test())
			{
				System.Console.WriteLine(ml.pu.P() + name);
				passed++;
			}
			else
			{
				System.Console.WriteLine(ml.pu.p() + name);
				failed++;
			}
		}
		catch (System.Exception ex)
		{
			// The exception's message is appended after the case name.
			System.Console.WriteLine(ml.pu.Q() + name + ml.pu.q() + ex.Message);
			failed++;
		}
	}
}
