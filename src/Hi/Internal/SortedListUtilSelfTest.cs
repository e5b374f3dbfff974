/*
 * Runs a console self-test of SortedListUtil against a five-entry list keyed 10 to 50. It prints a
 * pass or fail line for each check and a summary, then ends the process with exit code 1 if any
 * check failed. The checks fix the floor-search results: a key below the first gives NotExisted
 * with index −1, and an exact key gives CriticalFound at its index. A key between two entries
 * gives FoundFloor at the lower one, and a key past the end gives FoundFloor at the last index.
 */
using MinoVel;
using MinoVel.Collections;

namespace Hi.Internal;

internal class SortedListUtilSelfTest
{
    internal static void Run()
    {
        var state = new TestState();
        Console.WriteLine(ml.pu.cs());

        var passed = 0;
        var failed = 0;

        /* Arrange */
        state.List = new SortedList<int, string>();
        state.List.Add(10, ml.pu.B());
        state.List.Add(20, ml.pu.b());
        state.List.Add(30, ml.pu.C());
        state.List.Add(40, ml.pu.c());
        state.List.Add(50, ml.pu.D());

        // GetFloorListIndexBySeek
        for (var hint = 5; hint < 60; hint += 5)
        {
            // Each hint from 5 to 55 repeats the same eight checks, 88 in all, so the results must
            // not depend on where the seek starts.
            Console.WriteLine($"{ml.pu.cT()}{hint}");

            Check(ml.pu.ct(), () => SortedListUtil.GetFloorListIndexBySeek(state.List, 0, out var index, hint, SeekDirection.Free) == SearchResult.NotExisted
                                 && index == -1, ref passed, ref failed);

            Check(ml.pu.cU(), () => SortedListUtil.GetFloorListIndexBySeek(state.List, 5, out var index, hint, SeekDirection.Free) == SearchResult.NotExisted
                                 && index == -1, ref passed, ref failed);

            Check(ml.pu.cu(), () => SortedListUtil.GetFloorListIndexBySeek(state.List, 10, out var index, hint, SeekDirection.Free) == SearchResult.CriticalFound
                                 && index == 0, ref passed, ref failed);

            Check(ml.pu.cV(), () => SortedListUtil.GetFloorListIndexBySeek(state.List, 25, out var index, hint, SeekDirection.Free) == SearchResult.FoundFloor
                                 && index == 1, ref passed, ref failed);

            Check(ml.pu.cv(), () => SortedListUtil.GetFloorListIndexBySeek(state.List, 30, out var index, hint, SeekDirection.Free) == SearchResult.CriticalFound
                                 && index == 2, ref passed, ref failed);

            Check(ml.pu.cW(), () => SortedListUtil.GetFloorListIndexBySeek(state.List, 35, out var index, hint, SeekDirection.Free) == SearchResult.FoundFloor
                                 && index == 2, ref passed, ref failed);

            Check(ml.pu.cw(), () => SortedListUtil.GetFloorListIndexBySeek(state.List, 50, out var index, hint, SeekDirection.Free) == SearchResult.CriticalFound
                                 && index == 4, ref passed, ref failed);

            Check(ml.pu.cX(), () => SortedListUtil.GetFloorListIndexBySeek(state.List, 60, out var index, hint, SeekDirection.Free) == SearchResult.FoundFloor
                                 && index == 4, ref passed, ref failed);
        }

        // GetIndexRangeByKeyBoundary
        var sortedList = new SortedList<int, string>();
        sortedList.Add(10, ml.pu.B());
        sortedList.Add(20, ml.pu.b());
        sortedList.Add(30, ml.pu.C());
        sortedList.Add(40, ml.pu.c());
        sortedList.Add(50, ml.pu.D());

        // The check below expects inclusive bounds 25 and 45 to give indices 1 to 4, which are the
        // entries keyed 20 to 50.
        state.IndexRange = SortedListUtil.GetIndexRangeByKeyBoundary(sortedList, 25, true, 45, true, 0, -1);

        Check(ml.pu.cx(), () => state.IndexRange is not null && state.IndexRange.min == 1 && state.IndexRange.max == 4,
          ref passed, ref failed);

        Console.WriteLine($"{ml.pu.aD()}{passed}{ml.pu.O()}{failed}{ml.pu.cY()}");
        if (failed > 0)
        {
            // Exit code 1 reports the failure to whatever started the process.
            Environment.Exit(1);
        }

        return;

        // A static local function cannot capture variables, so the counters are passed by ref,
        // while the condition lambdas reach the lists through state and captured locals.
        static void Check(string name, Func<bool> condition, ref int passedCount, ref int failedCount)
        {
            if (condition())
            {
                Console.WriteLine($"{ml.pu.cy()}{name}");
                passedCount+=1;
            }
            else
            {
                Console.WriteLine($"{ml.pu.cZ()}{name}");
                failedCount+=1;
            }
        }
    }

    #region nested types

    /// <summary>
    /// Keeps the list and the range on one heap object that the check lambdas share.
    /// </summary>
    private sealed class TestState
    {
        public SortedList<int, string> List;

        public Range<int>? IndexRange;
    }

    #endregion

}
