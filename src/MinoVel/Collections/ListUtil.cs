/*
 * Extension methods over sorted IList and List values. They find the floor (the last item at or
 * below a key) and the ceil (the first item at or above it), either by halving an index window or
 * by walking from a start index. Interpolated values and key-bounded sublists are built on top of
 * those searches. The floor, ceil and nearest searches report a SearchResult: CriticalFound for an
 * exact key match, FoundFloor or FoundCeil for a neighbour, or NotExisted with the out index set
 * to -1. Interpolation hands the neighbouring items and the caller's key and item arithmetic
 * delegates to MathUtil. Every search assumes the list is already sorted ascending by the
 * extracted key, and nothing here checks that.
 */
using System.Numerics;
using SyraVo;

namespace MinoVel.Collections
{
    /// <summary>
    /// Stateless holder for the extension methods, so each method works only on its arguments.
    /// </summary>
    public static class ListUtil
    {
        /// <summary>
        /// Swaps two elements in place through the indexer. Both reads happen before either write,
        /// so an index out of range fails before any element changes. Equal indices just write the
        /// same value back.
        /// </summary>
        public static void Swap<TItem>(this IList<TItem> src, int indexA, int indexB)
        {
            var tmp = src[indexA];
            src[indexA] = src[indexB];
            src[indexB] = tmp;
        }

        /// <summary>
        /// Hands the list and both bounds to ListIndexBasedEnumerable unchanged; how the bounds are
        /// read is left to that type.
        /// </summary>
        public static ListIndexBasedEnumerable<TItem> GetIndexBasedEnumerable<TItem>(this IList<TItem> src, int begin, int end)
        {
            return new(src, begin, end);
        }

        /// <summary>
        /// Covers the whole list by passing 0 and src.Count, so end is given as one past the last
        /// index here.
        /// </summary>
        public static ListIndexBasedEnumerable<TItem> GetIndexBasedEnumerable<TItem>(this IList<TItem> src)
        {
            return GetIndexBasedEnumerable(src, 0, src.Count);
        }

        /// <summary>
        /// Passes both indices to SubList as given; no bounds are checked at this level.
        /// </summary>
        public static SubList<TItem> GetSubList<TItem>(this IList<TItem> src, int beginIndex, int endIndex)
        {
            return new SubList<TItem>(src, beginIndex, endIndex);
        }

        /// <summary>
        /// Derives the ordering from the sign of the distance delegate, which must be negative when
        /// the item lies below the key, zero on a match and positive above it. The same delegate
        /// then also measures closeness.
        /// </summary>
        public static SearchResult GetNearestIndex<TItem, TItemKey>
            (this IList<TItem> src, TItemKey key, Func<TItem, TItemKey, double> itemToKeyDistanceFunc, out int index)
        {
            return GetNearestIndex(src, key, (item, key) => Math.Sign(itemToKeyDistanceFunc(item, key)), itemToKeyDistanceFunc, out index);
        }

        /// <summary>
        /// Returns the index of the item closest to key, measured by the absolute value of the
        /// distance delegate. Keys 0, 1, 2 with key 1.4 give a floor at 1 (distance 0.4) against
        /// 0.6 to item 2, so index 1 and FoundFloor come back. Key 1.5 ties and gives index 2 with
        /// FoundCeil.
        /// </summary>
        public static SearchResult GetNearestIndex<TItem, TItemKey>
            (this IList<TItem> src, TItemKey key, Func<TItem, TItemKey, int> itemCompareToKeyFunc, Func<TItem, TItemKey, double> itemToKeyDistanceFunc, out int index)
        {
            // The nearest item is either the floor or the item right after it, so one floor search
            // narrows the choice to two candidates.
            var sr = GetFloorIndex(src, key, itemCompareToKeyFunc, out var floorIndex);
            //floor -> n, ceil -> n+1

            switch (sr)
            {
                case SearchResult.CriticalFound:
                    index = floorIndex;
                    return SearchResult.CriticalFound;

                case SearchResult.FoundFloor:
                    // A floor at the last index has no right neighbour, so it is the nearest item
                    // however far beyond it the key lies.
                    if (floorIndex == src.Count - 1)
                    {
                        index = floorIndex;
                        return SearchResult.FoundFloor;
                    }

                    // floorIndex + 1 is the ceil because the floor search stops on the last item
                    // below the key.
                    var distToNextItem = itemToKeyDistanceFunc(src[floorIndex + 1], key);
                    //判断key离floor和ceil哪个更近
                    if (Math.Abs(itemToKeyDistanceFunc(src[floorIndex], key)) <
                        Math.Abs(distToNextItem))
                    {
                        index = floorIndex;
                        return SearchResult.FoundFloor;
                    }

                    // Ties in absolute distance land here because the comparison above is strict,
                    // so a key exactly midway picks the ceil.
                    index = floorIndex + 1;
                    return SearchResult.FoundCeil;

                case SearchResult.NotExisted:
                    // NotExisted on a non-empty list means key lies below the first item, so item
                    // 0 is nearest and is reported as a ceil.
                    if (src.Count != 0)
                    {
                        index = 0;
                        return SearchResult.FoundCeil;
                    }

                    index = -1;
                    return SearchResult.NotExisted;

                default:
                    // GetFloorIndex returns only CriticalFound, FoundFloor or NotExisted, so this
                    // branch only guards the switch.
                    throw new InvalidProgramException();
            }
        }

        /// <summary>
        /// Bisects the inclusive range [low, high] and returns the index of an element the comparer
        /// calls equal, or -1 when none is. The comparer receives the search value first and the
        /// element second, so a negative result sends the search left. With duplicate matches, any
        /// one of their indices may be returned. An empty list sets high to -1, and the loop never
        /// runs.
        /// </summary>
        public static int GetIndexByBinarySearch<TItem, TSearch>
            (this IList<TItem> sortedItems, TSearch value, Func<TSearch, TItem, int> comparer)
        {
            if (sortedItems is null) throw new ArgumentNullException(nameof(sortedItems));

            if (comparer is null) throw new ArgumentNullException(nameof(comparer));

            var low = 0;
            var high = sortedItems.Count - 1;

            while (low <= high)
            {
                // Adding half the distance to low, instead of halving low + high, keeps the sum
                // from overflowing int.
                var pivotIndex = low + (high - low) / 2;
                var comparison = comparer(value, sortedItems[pivotIndex]);
                if (comparison < 0)
                {
                    // Moving past the pivot on either side shrinks the range on every pass, which
                    // is what ends the loop when nothing matches.
                    high = pivotIndex - 1;
                }
                else if (comparison > 0)
                {
                    low = pivotIndex + 1;
                }
                else
                {
                    return pivotIndex;
                }
            }

            return -1;
        }

        public static int GetIndexByBinarySearch<TItem>(this IList<TItem> sortedItems, TItem value)
        {
            // Comparer<TItem>.Default orders by TItem's own comparison, so TItem must provide one.
            return GetIndexByBinarySearch(sortedItems, value, Comparer<TItem>.Default);
        }

        public static int GetIndexByBinarySearch<TItem>(this IList<TItem> sortedItems, TItem value, IComparer<TItem> comparer)
        {
            // comparer.Compare takes (x, y), which lines up with the value-then-element order the
            // delegate overload expects.
            return GetIndexByBinarySearch(sortedItems, value, comparer.Compare);
        }

        //这个和C++的lower_bound不等价
        public static SearchResult GetFloorIndex<Item, ItemKey>
            (this IList<Item> sortedItems, ItemKey key, Func<Item, ItemKey, int> comparingFunc, out int index)
        {
            // Halves the window [begin, end). begin stays at 0 or at an item below the key, and
            // end stays at count or at an item above it; an equal item ends the search at once.
            // When mid repeats, the window can shrink no further and begin is the floor. The
            // exception is when begin never moved and item 0 itself is above the key. Keys 0..6
            // with key 5.5: mid 3 and mid 5 raise begin, mid 6 lowers end, mid 5 raises begin
            // again and then repeats, giving FoundFloor at 5.
            var count = sortedItems.Count;
            // With no items the loop would read sortedItems[0], so an empty list is answered
            // before it.
            if (count == 0)
            {
                index = -1;
                return SearchResult.NotExisted;
            }

            var begin = 0;
            var end = count;
            // -1 is never a valid mid, so the first pass can never look like convergence.
            var lastMid = -1;
            while (true)
            {
                var mid = (begin + end) / 2;
                if (lastMid == mid)
                {
                    // Convergence at 0 happens both when item 0 is below the key (end is 1) and
                    // when it is above (end fell to 0). Item 0 is compared again to tell the two
                    // apart. Key -1 over keys 0..6 moves end 3, 1, 0 and ends here as NotExisted.
                    if (mid == 0 && comparingFunc(sortedItems[0], key) > 0)
                    {
                        index = -1;
                        return SearchResult.NotExisted;
                    }

                    index = mid;
                    return SearchResult.FoundFloor;
                }

                switch (Math.Sign(comparingFunc(sortedItems[mid], key)))
                {
                    case 0:
                        index = mid;
                        return SearchResult.CriticalFound;

                    // The comparer result is matched by its sign, so a comparer returning a raw
                    // difference moves begin or end as well.
                    case -1:
                        begin = mid;
                        break;
                    case 1:
                        end = mid;
                        break;
                }

                // Remembering the last mid is what lets the next pass detect that the window
                // stopped shrinking.
                lastMid = mid;
            }
        }

        public static SearchResult GetFloorIndex<TKey, Item>(this IList<Item> sortedItems, TKey key, Func<Item, TKey> getKeyFunc,
            out int index) where TKey : IComparable<TKey>
        {
            // Turns the key selector into the comparer form by comparing each extracted key with
            // the search key through IComparable<TKey>.
            return sortedItems.GetFloorIndex(key, (item, key) => getKeyFunc(item).CompareTo(key), out index);
        }

        public static SearchResult GetFloor<TKey, Item>
        (this IList<Item> sortedItems, TKey keyQuantity, Func<Item, TKey> getKeyQuantityFunc, out Item dst) where TKey : IComparable<TKey>
        {
            // The SearchResult passes through unchanged, so callers can still tell an exact match
            // from a floor.
            var sr = sortedItems.GetFloorIndex(keyQuantity, getKeyQuantityFunc, out var index);
            if (sr == SearchResult.NotExisted)
            {
                // When nothing lies at or below the key, dst is default(Item), which is null for
                // reference types.
                dst = default;
                return sr;
            }

            dst = sortedItems[index];
            return sr;
        }

        public static SearchResult GetCeilIndex<Item, ItemKey>
            (this IList<Item> sortedItems, ItemKey key, Func<Item, ItemKey, int> comparingFunc, out int index)
        {
            // Uses the same window halving as GetFloorIndex, but on convergence the answer is end,
            // the first index known to be above the key. Keys 0..6 with key 0.5: mid 3 and mid 1
            // lower end to 1, mid 0 sets begin to 0, and mid 0 then repeats, giving FoundCeil at
            // 1. With key -1, end falls to 0 and index 0 is the ceil.
            var count = sortedItems.Count;
            if (count == 0)
            {
                index = -1;
                return SearchResult.NotExisted;
            }

            var begin = 0;
            var end = count;
            var lastMid = -1;
            while (true)
            {
                var mid = (begin + end) / 2;
                if (lastMid == mid)
                {
                    // end still at count on convergence means no item compared above the key, so
                    // there is no ceil.
                    if (end == count)
                    {
                        index = -1;
                        return SearchResult.NotExisted;
                    }

                    index = end;
                    return SearchResult.FoundCeil;
                }

                switch (Math.Sign(comparingFunc(sortedItems[mid], key)))
                {
                    case 0:
                        index = mid;
                        return SearchResult.CriticalFound;

                    case -1:
                        begin = mid;
                        break;
                    case 1:
                        end = mid;
                        break;
                }

                lastMid = mid;
            }
        }

        public static SearchResult GetCeilIndex<TKey, Item>(this IList<Item> sortedItems, TKey keyQuantity, Func<Item, TKey> getKeyQuantityFunc,
            out int index) where TKey : IComparable<TKey>
        {
            // As with the floor overload, the key selector is turned into a comparer through
            // CompareTo.
            return sortedItems.GetCeilIndex(keyQuantity, (item, key) => getKeyQuantityFunc(item).CompareTo(key), out index);
        }

        public static SearchResult GetCeil<TKey, Item>
        (this IList<Item> sortedItems, TKey keyQuantity, Func<Item, TKey> getKeyQuantityFunc, out Item dst) where TKey : IComparable<TKey>
        {
            var sr = sortedItems.GetCeilIndex(keyQuantity, getKeyQuantityFunc, out var index);
            if (sr == SearchResult.NotExisted)
            {
                // dst is default(Item) when every item lies below the key.
                dst = default;
                return sr;
            }

            dst = sortedItems[index];
            return sr;
        }

        //找到key的floor
        private static SearchResult ForwardSeek<TKey, Item>(this IList<Item> sortedItems, TKey key, Func<Item, TKey> getKeyFunc, out int floorIndex, int startIndex) where TKey : IComparable<TKey>
        {
            // Walks up from startIndex, remembering the last item below the key, and stops at the
            // first item above it. The cost therefore grows with the distance walked, not with the
            // list length. Items before startIndex are never examined: if the item at startIndex
            // is already above the key, the result is NotExisted even when an earlier item would
            // be the floor. A startIndex at or past Count skips the loop.
            var result = SearchResult.NotExisted;
            floorIndex = -1;
            for (int c = sortedItems.Count, i = startIndex; i < c; i++)
            {
                switch (Math.Sign(getKeyFunc(sortedItems[i]).CompareTo(key)))
                {
                    case 0:
                        floorIndex = i;
                        return SearchResult.CriticalFound;

                    case -1:
                        floorIndex = i;
                        result = SearchResult.FoundFloor;
                        break;

                    case 1:
                        // The first item above the key closes the walk; result is still NotExisted
                        // if no lower item was seen.
                        return result;
                }
            }
            // Running off the end means every examined item was below the key, so the last one
            // recorded is the floor.
            return result;
        }

        private static SearchResult BackwardSeek<TKey, Item>(this IList<Item> sortedItems, TKey key, Func<Item, TKey> getKeyFunc, out int floorIndex, int startIndex) where TKey : IComparable<TKey>
        {
            // Walks down, skipping items above the key, until the first item at or below it. A
            // startIndex of -1, which FreeSeek passes when starting at 0, skips the loop and
            // yields NotExisted.
            for (var i = startIndex; i > -1; i--)
            {
                switch (Math.Sign(getKeyFunc(sortedItems[i]).CompareTo(key)))
                {
                    case 0:
                        floorIndex = i;
                        return SearchResult.CriticalFound;

                    case 1:
                        break;
                    case -1:
                        floorIndex = i;
                        return SearchResult.FoundFloor;
                }
            }

            floorIndex = -1;
            return SearchResult.NotExisted;
        }

        private static SearchResult FreeSeek<TKey, Item>(this IList<Item> sortedItems, TKey key, Func<Item, TKey> getKeyFunc, out int floorIndex, int startIndex) where TKey : IComparable<TKey>
        {
            // Picks the direction from the item at startIndex: below the key means the floor is
            // that item or a later one, above means it is earlier. Keys 0..6 with key 4.5 and
            // start 2: item 2 is below, so ForwardSeek from 3 passes 3 and 4, stops at 5, and
            // returns FoundFloor at 4.
            switch (Math.Sign(getKeyFunc(sortedItems[startIndex]).CompareTo(key)))
            {
                case 0:
                    floorIndex = startIndex;
                    return SearchResult.CriticalFound;

                case -1:
                    switch (ForwardSeek(sortedItems, key, getKeyFunc, out floorIndex, startIndex + 1))
                    {
                        // NotExisted from the forward walk means the next item was already above
                        // the key or startIndex was the last index, so startIndex itself is the
                        // floor.
                        case SearchResult.NotExisted:
                            floorIndex = startIndex;
                            return SearchResult.FoundFloor;

                        case SearchResult.CriticalFound:
                            return SearchResult.CriticalFound;

                        case SearchResult.FoundFloor:
                            return SearchResult.FoundFloor;

                        // ForwardSeek never returns FoundCeil, so this case only guards the
                        // switch.
                        case SearchResult.FoundCeil:
                        default:
                            throw new ApplicationException();
                    }

                case 1:
                    // Starting at startIndex - 1 avoids comparing the item at startIndex again,
                    // since it is already known to be above the key.
                    return BackwardSeek(sortedItems, key, getKeyFunc, out floorIndex, startIndex - 1);

                default:
                    // Math.Sign of an int yields only -1, 0 or 1, so this branch is not reached.
                    throw new ApplicationException();
            }
        }

        /// <summary>
        /// Finds the floor by walking from seekingStartIndex instead of bisecting, one comparison
        /// per item passed. Forward and Backward walk one way only and can miss a floor on the
        /// other side of the start. Free chooses the direction from the item at the start.
        /// </summary>
        public static SearchResult GetFloorIndexBySeek<TItem, TKey>(
            this IList<TItem> src,
            TKey key,
            Func<TItem, TKey> getKeyFunc,
            out int floorIndex,
            int seekingStartIndex, SeekDirection seekDirection = SeekDirection.Free)
            where TKey : IComparable<TKey>
        {
            // FreeSeek reads src[seekingStartIndex] unconditionally, so an empty list must be
            // answered before dispatch.
            if (src.Count == 0)
            {
                floorIndex = -1;
                return SearchResult.NotExisted;
            }

            // A start past the end is pulled back to the last index; a negative start is not
            // adjusted here.
            if (seekingStartIndex >= src.Count)
            {
                seekingStartIndex = src.Count - 1;
            }

            switch (seekDirection)
            {
                case SeekDirection.Forward:
                    return ForwardSeek(src, key, getKeyFunc, out floorIndex, seekingStartIndex);

                case SeekDirection.Backward:
                    return BackwardSeek(src, key, getKeyFunc, out floorIndex, seekingStartIndex);

                case SeekDirection.Free:
                    return FreeSeek(src, key, getKeyFunc, out floorIndex, seekingStartIndex);

                default:
                    throw new ApplicationException();
            }
        }

        public static SearchResult GetFloorBySeek<TItem, TKey>(
            this IList<TItem> src,
            TKey key,
            Func<TItem, TKey> getKeyFunc,
            out TItem floorValue,
            out int floorIndex,
            int seekingStartIndex,
            SeekDirection seekDirection = SeekDirection.Free)
            where TKey : IComparable<TKey>
        {
            // Runs the seek and then reads the item at the found index, returning both floorIndex
            // and the item.
            var r = GetFloorIndexBySeek(src, key, getKeyFunc, out floorIndex, seekingStartIndex, seekDirection);
            if (r == SearchResult.NotExisted)
            {
                floorValue = default;
                return r;
            }

            floorValue = src[floorIndex];
            return r;
        }

        //找到key的ceil
        private static SearchResult ForwardSeekForCeil<TKey, Item>(this IList<Item> sortedItems, TKey key, Func<Item, TKey> getKeyFunc, out int ceilIndex, int startIndex) where TKey : IComparable<TKey>
        {
            // Walks up past items below the key and returns the first item at or above it. Running
            // off the end means every examined item was below the key, so there is no ceil.
            for (int c = sortedItems.Count, i = startIndex; i < c; i++)
            {
                switch (Math.Sign(getKeyFunc(sortedItems[i]).CompareTo(key)))
                {
                    case 0:
                        ceilIndex = i;
                        return SearchResult.CriticalFound;

                    case 1:
                        ceilIndex = i;
                        return SearchResult.FoundCeil;

                    case -1:
                        break;
                }
            }

            ceilIndex = -1;
            return SearchResult.NotExisted;
        }

        private static SearchResult BackwardSeekForCeil<TKey, Item>(this IList<Item> sortedItems, TKey key, Func<Item, TKey> getKeyFunc, out int ceilIndex, int startIndex) where TKey : IComparable<TKey>
        {
            // Mirror of ForwardSeek. It walks down, recording each item above the key, and stops
            // at the first item below it, so the last recorded index is the lowest item above the
            // key. If the item at startIndex is already below the key, the result is NotExisted
            // even when a later item is above it.
            var result = SearchResult.NotExisted;
            ceilIndex = -1;
            for (int i = startIndex; i > -1; i--)
            {
                switch (Math.Sign(getKeyFunc(sortedItems[i]).CompareTo(key)))
                {
                    case 0:
                        ceilIndex = i;
                        return SearchResult.CriticalFound;

                    case 1:
                        ceilIndex = i;
                        result = SearchResult.FoundCeil;
                        break;

                    case -1:
                        return result;
                }
            }
            return result;
        }

        private static SearchResult FreeSeekForCeil<TKey, Item>(this IList<Item> sortedItems, TKey key, Func<Item, TKey> getKeyFunc, out int ceilIndex, int startIndex) where TKey : IComparable<TKey>
        {
            // An item above the key at startIndex means the ceil is that item or an earlier one,
            // so the walk goes down; below the key means the ceil lies later. Keys 0..6 with key
            // 2.5 and start 5: item 5 is above, and BackwardSeekForCeil from 4 records 4 and 3,
            // stops at 2, and returns FoundCeil at 3.
            switch (Math.Sign(getKeyFunc(sortedItems[startIndex]).CompareTo(key)))
            {
                case 0:
                    ceilIndex = startIndex;
                    return SearchResult.CriticalFound;

                case 1:
                    switch (BackwardSeekForCeil(sortedItems, key, getKeyFunc, out ceilIndex, startIndex - 1))
                    {
                        // NotExisted from the backward walk means the item before startIndex is
                        // below the key or startIndex is 0, so startIndex is the ceil.
                        case SearchResult.NotExisted:
                            ceilIndex = startIndex;
                            return SearchResult.FoundCeil;

                        case SearchResult.CriticalFound:
                            return SearchResult.CriticalFound;

                        case SearchResult.FoundCeil:
                            return SearchResult.FoundCeil;

                        // BackwardSeekForCeil never returns FoundFloor, so this case only guards
                        // the switch.
                        case SearchResult.FoundFloor:
                        default:
                            throw new ApplicationException();
                    }

                case -1:
                    // startIndex + 1 skips the item already known to be below the key.
                    return ForwardSeekForCeil(sortedItems, key, getKeyFunc, out ceilIndex, startIndex + 1);

                default:
                    throw new ApplicationException();
            }
        }

        /// <summary>
        /// Seek-based counterpart of GetCeilIndex. It uses the same empty-list check and start
        /// clamping as GetFloorIndexBySeek, and its directions behave the same way.
        /// </summary>
        public static SearchResult GetCeilIndexBySeek<TItem, TKey>(
            this IList<TItem> src,
            TKey key,
            Func<TItem, TKey> getKeyFunc,
            out int ceilIndex,
            int seekingStartIndex, SeekDirection seekDirection = SeekDirection.Free)
            where TKey : IComparable<TKey>
        {
            if (src.Count == 0)
            {
                ceilIndex = -1;
                return SearchResult.NotExisted;
            }

            if (seekingStartIndex >= src.Count)
            {
                seekingStartIndex = src.Count - 1;
            }

            switch (seekDirection)
            {
                case SeekDirection.Forward:
                    return ForwardSeekForCeil(src, key, getKeyFunc, out ceilIndex, seekingStartIndex);

                case SeekDirection.Backward:
                    return BackwardSeekForCeil(src, key, getKeyFunc, out ceilIndex, seekingStartIndex);

                case SeekDirection.Free:
                    return FreeSeekForCeil(src, key, getKeyFunc, out ceilIndex, seekingStartIndex);

                default:
                    throw new ApplicationException();
            }
        }

        public static SearchResult GetCeilBySeek<TItem, TKey>(this IList<TItem> src,
            TKey key,
            Func<TItem, TKey> getKeyFunc,
            out TItem ceilValue,
            out int ceilIndex,
            int seekingStartIndex, SeekDirection seekDirection = SeekDirection.Free)
            where TKey : IComparable<TKey>
        {
            // ceilValue is default(TItem) when no ceil is found; otherwise both the item and its
            // index are returned.
            var r = GetCeilIndexBySeek(src, key, getKeyFunc, out ceilIndex, seekingStartIndex, seekDirection);
            if (r == SearchResult.NotExisted)
            {
                ceilValue = default;
                return r;
            }

            ceilValue = src[ceilIndex];
            return r;
        }

        /// <summary>
        /// Chooses what GetInterpolatedValue returns for a key outside the span of item keys.
        /// Nearest returns the nearest end item, Extrapolation blends the two end items through
        /// MathUtil, and TypeDefault returns default(TItem).
        /// </summary>
        public enum OuterPolationMode
        {
            Nearest,
            Extrapolation,
            TypeDefault
        }

        /// <summary>
        /// Finds the floor and ceil of key and blends those two items with the ratio MathUtil
        /// derives from their keys and key. All arithmetic goes through the caller's delegates.
        /// Keys outside the item range are handled by outerPolationMode. The floor and the ceil
        /// come from two separate binary searches using the same comparer.
        /// </summary>
        public static TItem GetInterpolatedValue<TKey, TItem>(
            this List<TItem> sortedItems,
            TKey key,
            Func<TItem, TKey> getKeyFunc,
            Func<TKey, TKey, int> keyCompareFunc,
            Func<TKey, TKey, TKey> keyMinusFunc,
            Func<TKey, TKey, double> keyDivFunc,
            Func<TItem, TItem, TItem> addingFunc,
            Func<TItem, double, TItem> scalingFunc,
            OuterPolationMode outerPolationMode
        )
        {
            var floorResult = sortedItems.GetFloorIndex(key, (item, key) => keyCompareFunc(getKeyFunc(item), key),
                out var indexOfFloor);
            if (floorResult == SearchResult.CriticalFound)
            {
                // An exact key match returns the stored item without calling any arithmetic
                // delegate.
                return sortedItems[indexOfFloor];
            }

            int indexOfCeil;
            // NotExisted here means key is below the first item or the list is empty. Only
            // TypeDefault returns without reading sortedItems[0], so Nearest and Extrapolation
            // throw ArgumentOutOfRangeException on an empty List.
            if (floorResult == SearchResult.NotExisted)
            {
                indexOfFloor = 0;
                switch (outerPolationMode)
                {
                    case OuterPolationMode.TypeDefault:
                        return default;

                    case OuterPolationMode.Nearest:
                        return sortedItems[0];

                    case OuterPolationMode.Extrapolation:
                        // A single item offers no second key to form a ratio from, so it is
                        // returned as it is.
                        if (sortedItems.Count == 1)
                            return sortedItems[0];
                        // Below the range, the first two items form the pair, so key lies outside
                        // the span of the keys the ratio is built from.
                        var ratio = MathUtil.GetInterpolationRatio(getKeyFunc(sortedItems[0]),
                            getKeyFunc(sortedItems[1]),
                            key, keyMinusFunc, keyDivFunc);
                        return MathUtil.Interpolate(sortedItems[0],
                            sortedItems[1],
                            ratio,
                            addingFunc,
                            scalingFunc);

                    default:
                        throw new NotImplementedException();
                }
            }

            var ceilResult = sortedItems.GetCeilIndex(key, (item, key) => keyCompareFunc(getKeyFunc(item), key), out indexOfCeil);
            // NotExisted from the ceil search, after a floor was found, means key is above the
            // last item.
            if (ceilResult == SearchResult.NotExisted)
            {
                var count = sortedItems.Count;
                indexOfCeil = count - 1;
                switch (outerPolationMode)
                {
                    case OuterPolationMode.Nearest:
                        return sortedItems[count - 1];

                    case OuterPolationMode.Extrapolation:
                        if (sortedItems.Count == 1)
                            return sortedItems[0];
                        // Above the range, the last two items, at count - 2 and count - 1, form
                        // the pair.
                        var ratio = MathUtil.GetInterpolationRatio(getKeyFunc(sortedItems[count - 2]),
                            getKeyFunc(sortedItems[count - 1]),
                            key, keyMinusFunc, keyDivFunc);
                        return MathUtil.Interpolate(sortedItems[count - 2],
                            sortedItems[count - 1],
                            ratio,
                            addingFunc,
                            scalingFunc);

                    case OuterPolationMode.TypeDefault:
                        return default;

                    default:
                        throw new NotImplementedException();
                }
            }

            // Both searches succeeded without an exact match, so key lies strictly between the
            // keys of these two neighbouring items.
            var interpolationRatio = MathUtil.GetInterpolationRatio(getKeyFunc(sortedItems[indexOfFloor]),
                getKeyFunc(sortedItems[indexOfCeil]),
                key, keyMinusFunc, keyDivFunc);
            return MathUtil.Interpolate(sortedItems[indexOfFloor],
                sortedItems[indexOfCeil],
                interpolationRatio,
                addingFunc,
                scalingFunc);
        }


        /// <summary>
        /// Same lookup as GetInterpolatedValue, but a key outside the item keys, or an empty list,
        /// returns false with default(TItem) instead of applying an outer-polation mode. An exact
        /// key match returns true with the stored item.
        /// </summary>
        public static bool TryGetInterpolatedValue<TKey, TItem>(
            this List<TItem> sortedItems,
            TKey key,
            Func<TItem, TKey> getKeyFunc,
            Func<TKey, TKey, int> keyCompareFunc,
            Func<TKey, TKey, TKey> keyMinusFunc,
            Func<TKey, TKey, double> keyDivFunc,
            Func<TItem, TItem, TItem> addingFunc,
            Func<TItem, double, TItem> scalingFunc,
            out TItem value
        )
        {
            var floorResult = sortedItems.GetFloorIndex(key, (item, key) => keyCompareFunc(getKeyFunc(item), key),
                out var indexOfFloor);
            if (floorResult == SearchResult.CriticalFound)
            {
                value = sortedItems[indexOfFloor];
                return true;
            }

            if (floorResult == SearchResult.NotExisted)
            {
                value = default;
                return false;
            }

            var ceilResult = sortedItems.GetCeilIndex(key, (item, key) => keyCompareFunc(getKeyFunc(item), key), out var indexOfCeil);
            if (ceilResult == SearchResult.NotExisted)
            {
                value = default;
                return false;
            }

            var interpolationRatio = MathUtil.GetInterpolationRatio(getKeyFunc(sortedItems[indexOfFloor]),
                getKeyFunc(sortedItems[indexOfCeil]),
                key, keyMinusFunc, keyDivFunc);
            value = MathUtil.Interpolate(sortedItems[indexOfFloor],
                sortedItems[indexOfCeil],
                interpolationRatio,
                addingFunc,
                scalingFunc);
            return true;
        }

        /// <summary>
        /// Double-keyed shortcut: it supplies double comparison, subtraction and division for keys,
        /// and blends items with TItem's own + and * operators.
        /// </summary>
        public static bool TryGetInterpolatedValue<TItem>(
            this List<TItem> sortedItems,
            double keyQuantity,
            Func<TItem, double> getKeyQuantityFunc,
            out TItem value)
            where TItem : IAdditionOperators<TItem, TItem, TItem>, IMultiplyOperators<TItem, double, TItem>
        {
            return sortedItems.TryGetInterpolatedValue(
                keyQuantity,
                getKeyQuantityFunc,
                (a, b) => a.CompareTo(b),
                (a, b) => a - b,
                (a, b) => a / b,
                (a, b) => a + b,
                (a, b) => a * b,
                out value);
        }

        /// <summary>
        /// Fixes the key type to double and fills in key comparison, subtraction and division;
        /// items are still combined through the caller's delegates.
        /// </summary>
        public static TItem GetInterpolatedValue<TItem>(
            this List<TItem> sortedItems,
            double key,
            Func<TItem, double> getKeyFunc,
            Func<TItem, TItem, TItem> itemAddingFunc,
            Func<TItem, double, TItem> itemScalingFunc,
            OuterPolationMode outerPolationMode)
        {
            return sortedItems.GetInterpolatedValue(
                key,
                getKeyFunc,
                (a, b) => a.CompareTo(b),
                (a, b) => a - b,
                (a, b) => a / b,
                itemAddingFunc,
                itemScalingFunc,
                outerPolationMode);
        }

        /// <summary>
        /// TimeSpan minus TimeSpan gives a TimeSpan, and TimeSpan divided by TimeSpan gives a
        /// double, which matches the shapes keyMinusFunc and keyDivFunc need.
        /// </summary>
        public static TItem GetInterpolatedValue<TItem>(
            this List<TItem> sortedItems,
            TimeSpan key,
            Func<TItem, TimeSpan> getKeyFunc,
            Func<TItem, TItem, TItem> itemAddingFunc,
            Func<TItem, double, TItem> itemScalingFunc,
            OuterPolationMode outerPolationMode)
        {
            return sortedItems.GetInterpolatedValue(
                key,
                getKeyFunc,
                (a, b) => a.CompareTo(b),
                (a, b) => a - b,
                (a, b) => a / b,
                itemAddingFunc,
                itemScalingFunc,
                outerPolationMode);
        }

        /// <summary>
        /// Adds item blending through TItem's + and double * operators on top of the double-keyed
        /// overload.
        /// </summary>
        public static TItem GetInterpolatedValue<TItem>(
            this List<TItem> sortedItems,
            double keyQuantity,
            Func<TItem, double> getKeyQuantityFunc,
            OuterPolationMode outerPolationMode)
            where TItem : IAdditionOperators<TItem, TItem, TItem>, IMultiplyOperators<TItem, double, TItem>
        {
            return sortedItems.GetInterpolatedValue(keyQuantity, getKeyQuantityFunc, (a, b) => a + b, (a, b) => a * b, outerPolationMode);
        }

        /// <summary>
        /// TimeSpan-keyed form of the same operator-based shortcut.
        /// </summary>
        public static TItem GetInterpolatedValue<TItem>(
            this List<TItem> sortedItems,
            TimeSpan keyQuantity,
            Func<TItem, TimeSpan> getKeyQuantityFunc,
            OuterPolationMode outerPolationMode)
            where TItem : IAdditionOperators<TItem, TItem, TItem>, IMultiplyOperators<TItem, double, TItem>
        {
            return sortedItems.GetInterpolatedValue(keyQuantity, getKeyQuantityFunc, (a, b) => a + b, (a, b) => a * b, outerPolationMode);
        }

        /// <summary>
        /// Returns a new list for the range beginKey to endKey. It holds the stored items whose
        /// keys fall in the range, plus a blended item at beginKey and at endKey when those keys
        /// fall between two stored items. The bounds are found by linear FindIndex scans. Keys 0,
        /// 10, 20, 30 with range 5 to 25 give fi 1 and ti 3, so the result is the blend at 5, the
        /// items at 10 and 20, and the blend at 25.
        /// </summary>
        public static List<TItem> GetSubListWithInterpolatedHeadAndTail<TKey, TItem>(
            this List<TItem> src,
            TKey beginKey,
            TKey endKey,
            Func<TItem, TKey> getKeyFunc,
            Func<TKey, TKey, int> keyCompareFunc,
            Func<TKey, TKey, TKey> keyMinusFunc,
            Func<TKey, TKey, double> keyDivFunc,
            Func<TItem, TItem, TItem> itemAddingFunc,
            Func<TItem, double, TItem> itemScalingFunc)
        {
            var fi = src.FindIndex(item => keyCompareFunc(getKeyFunc(item), beginKey) >= 0);
            // No item reaches beginKey, so the whole list lies below the range.
            if (fi == -1)
            {
                return new(0);
            }

            // ti is one past the last item with key at or below endKey. The scan starts at fi
            // because earlier items are already below beginKey.
            var ti = src.FindIndex(fi, item => keyCompareFunc(getKeyFunc(item), endKey) > 0);
            if (ti == -1)
            {
                ti = src.Count;
            }

            var res = new List<TItem>();
            // fi > 0 ensures a left neighbour exists. When beginKey is below the first key, the
            // result starts at item 0 with no blended head, and a key equal to beginKey needs
            // none.
            if (keyCompareFunc(getKeyFunc(src[fi]), beginKey) > 0 && fi > 0)
            {
                res.Add(MathUtil.Interpolate(src[fi - 1], src[fi], beginKey, getKeyFunc, keyMinusFunc, keyDivFunc,
                    itemAddingFunc, itemScalingFunc));
            }

            // When no stored item falls in the range, ti equals fi and nothing is copied: keys 0
            // and 10 with range 3 to 7 yield only the blends at 3 and 7.
            res.AddRange(src.GetRange(fi, ti - fi));

            // A tail is blended only when the item before ti is below endKey and an item at ti
            // exists to pair with it; ti equal to Count means endKey is past the last key.
            if (ti > 0 && keyCompareFunc(getKeyFunc(src[ti - 1]), endKey) < 0 && ti < src.Count)
            {
                res.Add(MathUtil.Interpolate(src[ti - 1], src[ti], endKey, getKeyFunc, keyMinusFunc, keyDivFunc,
                    itemAddingFunc, itemScalingFunc));
            }

            return res;
        }

        public static List<TItem> GetSubListWithInterpolatedHeadAndTail<TItem>(
            this List<TItem> src,
            double beginKey,
            double endKey,
            Func<TItem, double> getKeyFunc,
            Func<TItem, TItem, TItem> itemAddingFunc,
            Func<TItem, double, TItem> itemScalingFunc)
        {
            // Supplies double comparison, subtraction and division for the keys.
            return src.GetSubListWithInterpolatedHeadAndTail(beginKey, endKey, getKeyFunc, (a, b) => a.CompareTo(b),
                (a, b) => a - b, (a, b) => a / b, itemAddingFunc, itemScalingFunc);
        }

        public static List<TItem> GetSubListWithInterpolatedHeadAndTail<TItem>(
            this List<TItem> src,
            TimeSpan beginKey,
            TimeSpan endKey,
            Func<TItem, TimeSpan> getKeyFunc,
            Func<TItem, TItem, TItem> itemAddingFunc,
            Func<TItem, double, TItem> itemScalingFunc)
        {
            // TimeSpan version; subtraction yields TimeSpan and division yields the double ratio.
            return src.GetSubListWithInterpolatedHeadAndTail(beginKey, endKey, getKeyFunc, (a, b) => a.CompareTo(b),
                (a, b) => a - b, (a, b) => a / b, itemAddingFunc, itemScalingFunc);
        }

        /// <summary>
        /// Copies the leading run of items whose keys are at or below endKey. If the run stops
        /// short of endKey and another item follows, it appends an item blended at endKey between
        /// the last item kept and the next one. TakeWhile stops at the first key above endKey, so
        /// an unsorted list is cut early. Keys 0, 10, 20 with endKey 15 keep 0 and 10, then append
        /// a blend at 15 from the items at 10 and 20.
        /// </summary>
        public static List<TItem> GetSubListWithInterpolatedTail<TKey, TItem>(
            this List<TItem> src,
            TKey endKey,
            Func<TItem, TKey> getKeyFunc,
            Func<TKey, TKey, int> keyCompareFunc,
            Func<TKey, TKey, TKey> keyMinusFunc,
            Func<TKey, TKey, double> keyDivFunc,
            Func<TItem, TItem, TItem> itemAddingFunc,
            Func<TItem, double, TItem> itemScalingFunc)
        {
            var subListFullyBelowEnd = src.TakeWhile(item => keyCompareFunc(getKeyFunc(item), endKey) <= 0).ToList();
            // A first item already above endKey leaves the run empty, and no blended value is
            // produced.
            if (subListFullyBelowEnd.Count() == 0)
            {
                return subListFullyBelowEnd;
            }

            // A run ending exactly on endKey already contains its tail item.
            if (keyCompareFunc(getKeyFunc(subListFullyBelowEnd.Last()), endKey) == 0)
            {
                return subListFullyBelowEnd;
            }

            // If the run took every item, endKey is beyond the last key and there is no right
            // neighbour to blend with.
            if (src.Count() > subListFullyBelowEnd.Count())
            {
                var lastValueFullyBelowEnd = subListFullyBelowEnd.Last();
                // The item right after the run is the first one whose key exceeds endKey.
                var firstValueOverEnd = src[subListFullyBelowEnd.Count];
                var ratio = MathUtil.GetInterpolationRatio(
                    getKeyFunc(lastValueFullyBelowEnd),
                    getKeyFunc(firstValueOverEnd),
                    endKey,
                    keyMinusFunc,
                    keyDivFunc);
                subListFullyBelowEnd.Add(MathUtil.Interpolate(lastValueFullyBelowEnd, firstValueOverEnd,
                    ratio, itemAddingFunc, itemScalingFunc));

                return subListFullyBelowEnd;
            }
            else
                return subListFullyBelowEnd;
        }

        /// <summary>
        /// Takes key comparison, subtraction and division from TKey's interfaces, where
        /// IDivisionOperators&lt;TKey, TKey, double&gt; makes key division yield the ratio.
        /// </summary>
        public static List<TItem> GetSubListWithInterpolatedTail<TKey, TItem>(
            this List<TItem> src,
            TKey endKey,
            Func<TItem, TKey> getKeyFunc,
            Func<TItem, TItem, TItem> addingFunc,
            Func<TItem, double, TItem> scalingFunc)
            where TKey : IComparable<TKey>, ISubtractionOperators<TKey, TKey, TKey>, IDivisionOperators<TKey, TKey, double>
        {
            return src.GetSubListWithInterpolatedTail(endKey, getKeyFunc, (a, b) => a.CompareTo(b),
                (a, b) => a - b, (a, b) => a / b, addingFunc, scalingFunc);
        }

        /// <summary>
        /// Draws both key arithmetic and item blending from the operator interfaces of TKey and
        /// TItem.
        /// </summary>
        public static List<TItem> GetSubListWithInterpolatedTail<TKey, TItem>
                (this List<TItem> src,
                    TKey endKey,
                    Func<TItem, TKey> getKeyFunc)
                where TKey : IComparable<TKey>, ISubtractionOperators<TKey, TKey, TKey>, IDivisionOperators<TKey, TKey, double>
                where TItem : IAdditionOperators<TItem, TItem, TItem>, IMultiplyOperators<TItem, double, TItem>
        {
            return src.GetSubListWithInterpolatedTail(endKey,
                getKeyFunc,
                (a, b) => a.CompareTo(b),
                (a, b) => a - b,
                (a, b) => a / b,
                (a, b) => a + b,
                (a, b) => a * b);
        }

        /// <summary>
        /// TimeSpan-keyed form with caller-supplied item blending.
        /// </summary>
        public static List<TItem> GetSubListWithInterpolatedTail<TItem>(
            this List<TItem> src,
            TimeSpan endKey,
            Func<TItem, TimeSpan> getKeyFunc,
            Func<TItem, TItem, TItem> addingFunc,
            Func<TItem, double, TItem> scalingFunc)
        {
            return src.GetSubListWithInterpolatedTail(endKey, getKeyFunc, (a, b) => a.CompareTo(b),
                (a, b) => a - b, (a, b) => a / b, addingFunc, scalingFunc);
        }

        /// <summary>
        /// Returns the items whose keys fall between begin and end, optionally widened by one
        /// neighbouring item on each side. With isIncludingBeginFloor the start is the floor of
        /// begin, falling back to its ceil when begin is below every key; without it the start is
        /// the ceil. The end is picked the mirror way. Keys 0, 10, 20, 30 with begin 5 and end 25
        /// give indices 0 to 3 with both flags and 1 to 2 with neither.
        /// </summary>
        public static List<TItem> GetListByKeyBoundary<TKey, TItem>(
            this List<TItem> sortedItems,
            Func<TItem, TKey> getKeyQuantityFunc,
            TKey begin,
            bool isIncludingBeginFloor,
            TKey end,
            bool isIncludingEndCeil) where TKey : IComparable<TKey>
        {
            // A reversed range returns empty before any search.
            if (begin.CompareTo(end) > 0)
            {
                return new List<TItem>(0);
            }

            int bi;
            SearchResult bsr;
            if (isIncludingBeginFloor)
            {
                bsr = sortedItems.GetFloorIndex(begin, getKeyQuantityFunc, out bi);
                if (bsr == SearchResult.NotExisted)
                    bsr = sortedItems.GetCeilIndex(begin, getKeyQuantityFunc, out bi);
            }
            else
            {
                bsr = sortedItems.GetCeilIndex(begin, getKeyQuantityFunc, out bi);
            }

            // Without the floor flag, NotExisted means begin is above every key; with the flag,
            // only an empty list leaves both searches empty.
            if (bsr == SearchResult.NotExisted)
            {
                return new List<TItem>(0);
            }

            int ei;
            SearchResult esr;
            if (isIncludingEndCeil)
            {
                esr = sortedItems.GetCeilIndex(end, getKeyQuantityFunc, out ei);
                if (esr == SearchResult.NotExisted)
                    esr = sortedItems.GetFloorIndex(end, getKeyQuantityFunc, out ei);
            }
            else
            {
                esr = sortedItems.GetFloorIndex(end, getKeyQuantityFunc, out ei);
            }

            // Without the ceil flag, NotExisted means end is below every key.
            if (esr == SearchResult.NotExisted)
            {
                return new List<TItem>(0);
            }

            // ei + 1 makes the end index inclusive. With keys 0, 10, 20, 30 and begin 12, end 18,
            // the ceil of begin is 2 and the floor of end is 1, so the count is 0 and the result
            // is empty.
            return sortedItems.GetRange(bi, ei + 1 - bi);
        }

        /// <summary>
        /// Samples the list at z and half an interval to either side, each clamped to the end items
        /// by Nearest. For z 10 and zInterval 4, the keys read are 10, 8 and 12.
        /// </summary>
        public static void GetInterpolatedBoundary<TItem>(
            this List<TItem> scpList,
            double z,
            double zInterval,
            Func<TItem, double> keyFunc,
            out TItem cur,
            out TItem floor,
            out TItem ceil) where TItem : IAdditionOperators<TItem, TItem, TItem>, IMultiplyOperators<TItem, double, TItem>
        {
            cur = scpList.GetInterpolatedValue(z, keyFunc, OuterPolationMode.Nearest);
            floor = scpList.GetInterpolatedValue(z - zInterval / 2, keyFunc, OuterPolationMode.Nearest);
            ceil = scpList.GetInterpolatedValue(z + zInterval / 2, keyFunc, OuterPolationMode.Nearest);
        }

        /// <summary>
        /// Prints floor and then ceil indices for keys around the list 0 to 6, discarding the
        /// SearchResult values. Traced through the searches, the floor lines are -1, 0, 0, 3, 4, 5,
        /// 6, 6 and the ceil lines are 0, 0, 1, 3, 4, 6, 6, -1.
        /// </summary>
        public static void TestFloorCeil()
        {
            var lst = new[]
            {
                0.0, 1, 2, 3, 4, 5, 6
            }.ToList();
            // Integer keys such as -1 make ItemKey int, and double.CompareTo receives them widened
            // to double.
            lst.GetFloorIndex(-1, (x, y) => x.CompareTo(y), out var fi);
            Console.WriteLine($"Index = {fi}");
            lst.GetFloorIndex(0, (x, y) => x.CompareTo(y), out var fi2);
            Console.WriteLine($"Index = {fi2}");
            lst.GetFloorIndex(0.5, (x, y) => x.CompareTo(y), out var fi3);
            Console.WriteLine($"Index = {fi3}");
            lst.GetFloorIndex(3, (x, y) => x.CompareTo(y), out var fi4);
            Console.WriteLine($"Index = {fi4}");
            lst.GetFloorIndex(4, (x, y) => x.CompareTo(y), out var fi5);
            Console.WriteLine($"Index = {fi5}");
            lst.GetFloorIndex(5.5, (x, y) => x.CompareTo(y), out var fi6);
            Console.WriteLine($"Index = {fi6}");
            lst.GetFloorIndex(6, (x, y) => x.CompareTo(y), out var fi7);
            Console.WriteLine($"Index = {fi7}");
            lst.GetFloorIndex(7, (x, y) => x.CompareTo(y), out var fi8);
            Console.WriteLine($"Index = {fi8}");


            lst.GetCeilIndex(-1, (x, y) => x.CompareTo(y), out var ci);
            Console.WriteLine($"Index = {ci}");
            lst.GetCeilIndex(0, (x, y) => x.CompareTo(y), out var ci2);
            Console.WriteLine($"Index = {ci2}");
            lst.GetCeilIndex(0.5, (x, y) => x.CompareTo(y), out var ci3);
            Console.WriteLine($"Index = {ci3}");
            lst.GetCeilIndex(3, (x, y) => x.CompareTo(y), out var ci4);
            Console.WriteLine($"Index = {ci4}");
            lst.GetCeilIndex(4, (x, y) => x.CompareTo(y), out var ci5);
            Console.WriteLine($"Index = {ci5}");
            lst.GetCeilIndex(5.5, (x, y) => x.CompareTo(y), out var ci6);
            Console.WriteLine($"Index = {ci6}");
            lst.GetCeilIndex(6, (x, y) => x.CompareTo(y), out var ci7);
            Console.WriteLine($"Index = {ci7}");
            lst.GetCeilIndex(7, (x, y) => x.CompareTo(y), out var ci8);
            Console.WriteLine($"Index = {ci8}");
        }
    }
}
