/*
 * Groups non-negative indices into fixed-size ranges aligned to multiples of segmentSize, and
 * reads data one range at a time through a caller-supplied bulk reader. AlignedSegments sorts the
 * indices and yields each range together with the indices that fall in it. ReadSegment turns one
 * bulk-read result into a lookup keyed by index. CreateOrderedGetter returns a getter that caches
 * the most recently read range in captured variables that every call updates, so it reads the
 * fewest ranges when indices are requested in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MinoVel.ParallelBulkUtils
{
    public static class SegmentedReadUtil
    {
        public static IEnumerable<(int begin, int end, List<int> indices)> AlignedSegments(
            IEnumerable<int> indices, int segmentSize)
        {
            if (segmentSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(segmentSize), segmentSize,
                    ExceptionMessages.SegmentSizeMustBePositive);
            }

            // Validation sits outside the iterator so a bad segmentSize throws at call time rather
            // than on first enumeration.
            return AlignedSegmentsIterator(indices, segmentSize);
        }

        private static IEnumerable<(int begin, int end, List<int> indices)> AlignedSegmentsIterator(
            IEnumerable<int> indices, int segmentSize)
        {
            List<int>? currentSegmentIndices = null;
            int currentSegmentBegin = 0;

            // Sorting makes all indices of a range arrive consecutively, so each range is yielded
            // once; duplicate indices stay in the list.
            foreach (var index in indices.OrderBy(static x => x))
            {
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(indices), index,
                        ExceptionMessages.IndexCannotBeNegative);
                }

                // Rounds down to a multiple of segmentSize, e.g. index 23 with size 10 gives begin
                // 20 and end 30.
                var segmentBegin = index / segmentSize * segmentSize;
                if (currentSegmentIndices is null || segmentBegin != currentSegmentBegin)
                {
                    if (currentSegmentIndices is not null)
                    {
                        // The previous range is complete once an index with a new begin appears.
                        yield return (currentSegmentBegin, currentSegmentBegin + segmentSize, currentSegmentIndices);
                    }

                    currentSegmentIndices = [];
                    currentSegmentBegin = segmentBegin;
                }

                currentSegmentIndices.Add(index);
            }

            if (currentSegmentIndices is not null)
            {
                // Flushes the last range; empty input yields nothing.
                yield return (currentSegmentBegin, currentSegmentBegin + segmentSize, currentSegmentIndices);
            }
        }

        public static Dictionary<int, TData> ReadSegment<TData>(
            ReadBulkDelegate<TData> readBulk,
            Func<TData, int> getIndex,
            int begin,
            int end)
        {
            var rows = readBulk(begin, end);
            var values = new Dictionary<int, TData>(rows?.Count ?? 0);
            if (rows is null)
            {
                return values;
            }

            foreach (var row in rows)
            {
                // A later row with the same index overwrites an earlier one.
                values[getIndex(row)] = row;
            }

            return values;
        }

        public static Func<int, TData> CreateOrderedGetter<TData>(
            int segmentSize,
            Func<int, int, Dictionary<int, TData>> readSegment)
            where TData : class
        {
            if (segmentSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(segmentSize), segmentSize,
                    ExceptionMessages.SegmentSizeMustBePositive);
            }

            Dictionary<int, TData>? segment = null;
            var segmentBegin = 0;

            return index =>
            {
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(index), index,
                        ExceptionMessages.IndexCannotBeNegative);
                }

                // Reloads only when the index leaves the cached range; e.g. with size 10, indices
                // 3, 7, 12 read 0–10 once, then 10–20.
                if (segment is null || index < segmentBegin || index >= segmentBegin + segmentSize)
                {
                    segmentBegin = index / segmentSize * segmentSize;
                    // A null result is cached as empty, so further indices in that range do not
                    // trigger another read.
                    segment = readSegment(segmentBegin, segmentBegin + segmentSize) ?? new Dictionary<int, TData>();
                }

                // An index with no row in its range returns null.
                return segment.TryGetValue(index, out var value) ? value : null!;
            };
        }
    }
}
