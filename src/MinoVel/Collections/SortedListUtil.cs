/*
 * Floor, ceiling and nearest-key lookups over SortedList keys, plus extraction of the entries that
 * lie between two key boundaries. The public methods get their answer in one of two ways: a
 * halving search (GetFloorListIndex, GetCeilListIndex) that needs the whole key list sorted, or a
 * linear seek from a given start index that goes forward, backward or both. The key and value
 * variants only turn the found list index into a key or value. Each index search reports how it
 * matched through SearchResult and gives index -1 with NotExisted. The boundary methods compute
 * one inclusive index range and then copy or yield that slice.
 */
namespace MinoVel.Collections;

public static class SortedListUtil
{
    #region INTERFACE

    #region GetByMethod

    /// <summary>
    /// キー検索結果を足切りする。
    /// 求めるキーの近傍があるとき、対応する値を返却する。
    /// 近傍がないとき、値はない。
    /// 足切りメソッドはCrashしない。
    /// Crashが起こり得る場合は ArgumentOutOfRangeException を発行する。
    /// </summary>
    /// <returns>List自体がないときのみ Unable になる。</returns>
    /// <exception cref="ArgumentOutOfRangeException">beginIndex, endIndex の範囲が異常な場合発行。</exception>
    public static SearchResult GetByMethod<TKey, V>(this SortedList<TKey, V> src, TKey key, SearchTargetMode searchMethod, out V resultValue, int beginIndex = 0, int endIndex = -1)
        where TKey : IComparable<TKey>
    {
        // Only Floor and Ceil are dispatched; any other SearchTargetMode value throws
        // NotImplementedException before any search runs.
        switch (searchMethod)
        {
            case SearchTargetMode.Floor:
                return src.GetFloor(key, out resultValue, beginIndex, endIndex);

            case SearchTargetMode.Ceil:
                return src.GetCeil(key, out resultValue, beginIndex, endIndex);

            default:
                throw new NotImplementedException();
        }
    }

    #endregion GetByMethod

    #region GetNearestKey/Value/Index

    /// <summary>
    /// 指定したキーに一番近いキーを返す。
    /// 配列全体でソートされていることが前提。
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static SearchResult GetNearestKey<V>(this SortedList<double, V> src, double key, out double resultKey, int beginIndex = 0, int endIndex = -1)
    {
        SearchResult res = src.GetNearestIndex(key, out int resultIndex, beginIndex, endIndex);

        // NaN marks the no-match case, because resultIndex is -1 then and cannot index Keys.
        resultKey = res == SearchResult.NotExisted ? double.NaN : src.Keys[resultIndex];
        return res;
    }

    /// <summary>
    /// 指定したキーに一番近い値を返す。
    /// 配列全体でソートされていることが前提。
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static SearchResult GetNearestValue<V>(this SortedList<double, V> src, double key, out V resultValue, int beginIndex = 0, int endIndex = -1)
    {
        SearchResult res = src.GetNearestIndex(key, out int resultIndex, beginIndex, endIndex);

        // default(V) is the no-match value, so for value types a real zero value and no match look
        // alike; check the returned SearchResult.
        resultValue = res == SearchResult.NotExisted ? default : src.Values[resultIndex];

        return res;
    }

    /// <summary>
    /// 指定したキーに一番近いインデックスを返す。
    /// 配列全体でソートされていることが前提。
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="InvalidProgramException"></exception>
    public static SearchResult GetNearestIndex<V>(this SortedList<double, V> src, double key, out int resultIndex, int beginIndex = 0, int endIndex = -1)
    {
        // resolvedEndIndex is the exclusive end; the unresolved endIndex is passed on below so
        // GetFloorListIndex resolves -1 by itself.
        int resolvedEndIndex = endIndex == -1 ? src.Count : endIndex;

        // The floor of the key is found first. The nearest key is then either that floor or the
        // entry right after it, chosen below by distance.
        SearchResult searchResult = src.GetFloorListIndex(key, out int floorListIndex, beginIndex, endIndex);

        switch (searchResult)
        {
            case SearchResult.CriticalFound:
                resultIndex = floorListIndex;
                return SearchResult.CriticalFound;


            case SearchResult.FoundFloor:

                //配列の最後の要素であればそこを足切りとして採用
                if (floorListIndex == resolvedEndIndex - 1)
                {
                    resultIndex = floorListIndex;
                    return SearchResult.FoundFloor;
                }


                // The distances are compared strictly, so the floor wins only when the next key is
                // farther away and a tie goes to the next key. With keys 1.0 and 2.0, key 1.2
                // gives 0.8 > 0.2 and returns index 0 as FoundFloor. Key 1.5 gives 0.5 against 0.5
                // and returns index 1 as FoundCeil.
                if (src.Keys[floorListIndex + 1] - key > key - src.Keys[floorListIndex])
                {
                    resultIndex = floorListIndex;
                    return SearchResult.FoundFloor;
                }

                resultIndex = floorListIndex + 1;
                return SearchResult.FoundCeil;

            // NotExisted from the floor search means either the key is below every key in the
            // range, or the range is empty (beginIndex at or past the end); the check below tells
            // these apart.
            case SearchResult.NotExisted:

                //キーが範囲の全要素より小さい
                if (resolvedEndIndex > beginIndex)
                {
                    //最初にマッチする。
                    resultIndex = beginIndex;
                    return SearchResult.FoundCeil;
                }

                resultIndex = -1;
                return SearchResult.NotExisted;

            default:
                // GetFloorListIndex returns only CriticalFound, FoundFloor or NotExisted, so this
                // branch is not reached.
                throw new InvalidProgramException();
        }
    }

    #endregion GetNearestKey/Value/Index

    /// <summary>
    /// 開始点から前後どちらにも探索する Floor 探索
    /// </summary>
    static SearchResult SeekFloorFree<TKey, V>(this SortedList<TKey, V> src, TKey key, out int resultListIndex, int seekingStartListIndex)
        where TKey : IComparable<TKey>
    {
        // The switch matches the sign of CompareTo, so keys such as char or short, whose CompareTo
        // returns a raw difference, take the same branches.
        switch (Math.Sign(src.Keys[seekingStartListIndex].CompareTo(key)))
        {
            case 0:
                resultListIndex = seekingStartListIndex;
                return SearchResult.CriticalFound;

            // The start key is below the target, so the floor is the start or a later index. If a
            // forward scan from start+1 finds nothing closer (NotExisted), the start itself is the
            // floor; when the start is the last index, the scan reads nothing and returns
            // NotExisted.
            case -1:
                switch (SeekFloorForward<TKey, V>(src, key, out resultListIndex, seekingStartListIndex + 1))
                {
                    case SearchResult.NotExisted:
                        resultListIndex = seekingStartListIndex;
                        return SearchResult.FoundFloor;

                    case SearchResult.CriticalFound:
                        return SearchResult.CriticalFound;

                    case SearchResult.FoundFloor:
                        return SearchResult.FoundFloor;

                    default:
                        // SeekFloorForward returns only NotExisted, CriticalFound or FoundFloor,
                        // so this branch is not reached.
                        throw new ApplicationException();
                }

            // The start key is above the target, so only earlier indexes can hold the floor; from
            // a start of 0 the backward scan begins at -1, reads nothing and returns NotExisted.
            case 1:
                return SeekFloorBackward<TKey, V>(src, key, out resultListIndex, seekingStartListIndex - 1);

            default:
                // Math.Sign yields only -1, 0 or 1, so this branch is not reached.
                throw new ApplicationException();
        }
    }

    /// <summary>
    /// FoundFloorとCriticalFoundの順方向探索
    /// </summary>
    static SearchResult SeekFloorForward<TKey, V>(this SortedList<TKey, V> src, TKey key, out int resultListIndex, int seekingStartListIndex)
        where TKey : IComparable<TKey>
    {
        // Walks upward from the start while keys are below the target, remembering the last such
        // index; the first key above the target ends the walk, and an equal key returns at once.
        // With keys 10, 20, 30, key 25 and start 0, indexes 0 and 1 are remembered and 30 stops
        // the walk, giving 1 as FoundFloor. NotExisted means the first key read was already above
        // the target, or the start was at or past Count.
        SearchResult res = SearchResult.NotExisted;
        resultListIndex = -1;

        int c = src.Count;
        for (int i = seekingStartListIndex; i < c; i++)
        {
            bool isBreak = false;

            switch (Math.Sign(src.Keys[i].CompareTo(key)))
            {
                case 0:
                    resultListIndex = i;
                    return SearchResult.CriticalFound;

                case -1:
                    resultListIndex = i;
                    res = SearchResult.FoundFloor;
                    break;

                case 1:
                    isBreak = true;
                    break;
            }

            // The break inside the switch only leaves the switch, so this flag is what stops the
            // loop.
            if (isBreak) break;
        }

        return res;
    }

    /// <summary>
    /// FoundFloor, CriticalFound, NotExisted の逆方向探索
    /// </summary>
    static SearchResult SeekFloorBackward<TKey, V>(this SortedList<TKey, V> src, TKey key, out int resultListIndex, int seekingStartListIndex)
        where TKey : IComparable<TKey>
    {
        // Walks downward, skipping keys above the target, and returns the first key at or below
        // it, which in sorted keys is the floor. A start below 0 reads nothing and returns
        // NotExisted.
        for (int i = seekingStartListIndex; i > -1; i--)
        {
            switch (Math.Sign(src.Keys[i].CompareTo(key)))
            {
                case 1:
                    break;

                case 0:
                    resultListIndex = i;
                    return SearchResult.CriticalFound;

                case -1:
                    resultListIndex = i;
                    return SearchResult.FoundFloor;
            }
        }

        resultListIndex = -1;
        return SearchResult.NotExisted;
    }

    /// <summary>
    /// 指定した開始点から探索を開始し、見つかった Floor のリストインデックスを返す。
    /// 配列全体でソートされていないパターンも考慮。
    /// ソート順に従った方向のみとした Backward/Forward の他、どちらにも最初にマッチする Free が選択可能。
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="ApplicationException"></exception>
    public static SearchResult GetFloorListIndexBySeek<TKey, V>(this SortedList<TKey, V> src, TKey key, out int floorListIndex, int seekingStartListIndex, SeekDirection seekDirection = SeekDirection.Free)
        where TKey : IComparable<TKey>
    {
        // An empty list returns here, before the clamp below would set the start to -1.
        if (!src.Any())
        {
            floorListIndex = -1;
            return SearchResult.NotExisted;
        }

        //指定したインデックスがマックスインデックス以上であれば、シークの開始はマックスインデックスにする。
        if (seekingStartListIndex >= src.Count) seekingStartListIndex = src.Count - 1;

        // Only the upper end is clamped. A negative start goes to the seek unchanged, where
        // Forward and Free read Keys at that index and Backward returns NotExisted.
        switch (seekDirection)
        {
            // Forward reads only the start and later indexes: if the start key is already above
            // the target, it returns NotExisted even when earlier keys are below it.
            case SeekDirection.Forward:
                //順方向探索
                return src.SeekFloorForward(key, out floorListIndex, seekingStartListIndex);


            case SeekDirection.Backward:

                return src.SeekFloorBackward(key, out floorListIndex, seekingStartListIndex);


            case SeekDirection.Free:
                return src.SeekFloorFree(key, out floorListIndex, seekingStartListIndex);


            default:
                throw new ApplicationException();
        }
    }

    /// <summary>
    /// 指定した開始点から探索を開始し、見つかった Floor の値を返す。
    /// 配列全体でソートされていないパターンも考慮。
    /// ソート順に従った方向のみとした Backward/Forward の他、どちらにも最初にマッチする Free が選択可能。
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="ApplicationException"></exception>
    public static SearchResult GetFloorBySeek<TKey, V>(this SortedList<TKey, V> src, TKey key, out V floorValue, out int floorListIndex, int seekingStartListIndex, SeekDirection seekDirection = SeekDirection.Free)
    where TKey : IComparable<TKey>
    {
        SearchResult result = src.GetFloorListIndexBySeek(key, out floorListIndex, seekingStartListIndex, seekDirection);

        // The index is -1 on NotExisted, so no value is read then.
        if (result == SearchResult.NotExisted)
        {
            floorValue = default;
            return result;
        }

        floorValue = src.Values[floorListIndex];
        return result;
    }

    /// <summary>
    /// 0 <= beginIndex < src.Count-1
    /// 必ず Critical か Floor になる。ないときは值と index に null を入れて Unable にする。
    /// </summary>
    /// <returns>Critical か Floor になる。 Crashしない。</returns>
    /// <exception cref="ArgumentOutOfRangeException">beginIndex, endIndex の範囲が異常な場合のみ発行。</exception>
    public static SearchResult GetFloor<TKey, V>(this SortedList<TKey, V> src, TKey key, out V resultValue, out int floorIndex, int beginIndex = 0, int endIndex = -1)
        where TKey : IComparable<TKey>
    {
        SearchResult res = src.GetFloorListIndex(key, out floorIndex, beginIndex, endIndex);

        // Testing the index has the same effect as testing the result, because GetFloorListIndex
        // gives -1 exactly when it returns NotExisted.
        if (floorIndex < 0)
        {
            resultValue = default;
            return res;
        }

        resultValue = src.Values[floorIndex];

        return res;
    }

    /// <summary>
    /// beginIndex <= key
    /// </summary>
    /// <returns>Critical か Floor になる。 Crashしない。</returns>
    /// <exception cref="ArgumentOutOfRangeException">beginIndex, endIndex の範囲が異常な場合のみ発行。</exception>
    public static SearchResult GetFloor<TKey, V>(this SortedList<TKey, V> src, TKey key, out V resultValue, int beginIndex = 0, int endIndex = -1)
        where TKey : IComparable<TKey>
    {
        return src.GetFloor(key, out resultValue, out int _, beginIndex, endIndex);
    }

    /// <summary>
    /// beginIndex <= key
    /// </summary>
    /// <returns>Critical か Ceil になる。ないときは值と index に null を入れて Unable にする。</returns>
    /// <exception cref="ArgumentOutOfRangeException">beginIndex, endIndex の範囲が異常な場合のみ発行。</exception>
    public static SearchResult GetCeil<TKey, V>(this SortedList<TKey, V> src, TKey key, out V resultValue, out int ceilIndex, int beginIndex = 0, int endIndex = -1)
        where TKey : IComparable<TKey>
    {
        SearchResult res = src.GetCeilListIndex(key, out ceilIndex, beginIndex, endIndex);

        // GetCeilListIndex likewise gives -1 exactly with NotExisted.
        if (ceilIndex < 0)
        {
            resultValue = default;
            return res;
        }

        resultValue = src.Values[ceilIndex];

        return res;
    }

    /// <summary>
    /// beginIndex <= key
    /// </summary>
    /// <returns>Critical か Ceil になる。 Crashしない。</returns>
    /// <exception cref="ArgumentOutOfRangeException">beginIndex, endIndex の範囲が異常な場合のみ発行。</exception>
    public static SearchResult GetCeil<TKey, V>(this SortedList<TKey, V> src, TKey key, out V resultValue, int beginIndex = 0, int endIndex = -1)
        where TKey : IComparable<TKey>
    {
        return src.GetCeil(key, out resultValue, out int _, beginIndex, endIndex);
    }

    /// <summary>
    /// FoundCeil, CriticalFound, NotExisted の順方向探索
    /// </summary>
    static SearchResult SeekCeilForward<TKey, V>(this SortedList<TKey, V> src, TKey key, out int resultListIndex, int seekingStartListIndex)
        where TKey : IComparable<TKey>
    {
        // Skips keys below the target and returns the first key at or above it, which in sorted
        // keys is the ceiling. A start at or past Count reads nothing and returns NotExisted.
        int c = src.Count;

        for (int i = seekingStartListIndex; i < c; i++)
        {
            switch (Math.Sign(src.Keys[i].CompareTo(key)))
            {
                case -1:
                    break;

                case 0:
                    resultListIndex = i;
                    return SearchResult.CriticalFound;

                case 1:
                    resultListIndex = i;
                    return SearchResult.FoundCeil;
            }
        }

        resultListIndex = -1;
        return SearchResult.NotExisted;
    }

    /// <summary>
    /// FoundCeil と CriticalFound の逆方向探索
    /// </summary>
    static SearchResult SeekCeilBackward<TKey, V>(this SortedList<TKey, V> src, TKey key, out int resultListIndex, int seekingStartListIndex)
        where TKey : IComparable<TKey>
    {
        // Walks downward while keys are above the target, remembering the last (lowest) such
        // index, and stops at the first key below it. With keys 10, 20, 30, key 15 and start 2,
        // indexes 2 and 1 are remembered and 10 stops the walk, giving 1 as FoundCeil.
        SearchResult res = SearchResult.NotExisted;
        resultListIndex = -1;

        for (int i = seekingStartListIndex; i > -1; i--)
        {
            bool isBreak = false;

            switch (Math.Sign(src.Keys[i].CompareTo(key)))
            {
                case 0:
                    resultListIndex = i;
                    return SearchResult.CriticalFound;

                case 1:
                    resultListIndex = i;
                    res = SearchResult.FoundCeil;
                    break;

                case -1:
                    isBreak = true;
                    break;
            }

            // The break inside the switch only leaves the switch, so this flag ends the loop.
            if (isBreak) break;
        }

        return res;
    }

    /// <summary>
    /// FoundCeil, CriticalFound, NotExisted の探索
    /// </summary>
    static SearchResult SeekCeilFree<TKey, V>(this SortedList<TKey, V> src, TKey key, out int resultListIndex, int seekingStartListIndex)
        where TKey : IComparable<TKey>
    {
        switch (Math.Sign(src.Keys[seekingStartListIndex].CompareTo(key)))
        {
            case 0:
                resultListIndex = seekingStartListIndex;
                return SearchResult.CriticalFound;

            // The start key is above the target, so the ceiling is the start or an earlier index.
            // If a backward scan from start-1 finds nothing (NotExisted, also when the start is
            // 0), the start itself is the ceiling.
            case 1:
                switch (src.SeekCeilBackward(key, out resultListIndex, seekingStartListIndex - 1))
                {
                    case SearchResult.NotExisted:
                        resultListIndex = seekingStartListIndex;
                        return SearchResult.FoundCeil;

                    case SearchResult.CriticalFound:
                        return SearchResult.CriticalFound;

                    case SearchResult.FoundCeil:
                        return SearchResult.FoundCeil;

                    default:
                        throw new ApplicationException();
                }

            // The start key is below the target, so the ceiling can only be at a later index; from
            // the last index the forward scan reads nothing and returns NotExisted.
            case -1:
                return src.SeekCeilForward(key, out resultListIndex, seekingStartListIndex + 1);

            default:
                throw new ApplicationException();
        }
    }

    /// <summary>
    /// 指定した開始点から探索を開始し、見つかった Ceil のリストインデックスを返す。
    /// 配列全体でソートされていないパターンも考慮。
    /// ソート順に従った方向のみとした Backward/Forward の他、どちらにも最初にマッチする Free が選択可能。
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="ApplicationException"></exception>
    public static SearchResult GetCeilListIndexBySeek<TKey, V>(this SortedList<TKey, V> src, TKey key, out int ceilListIndex, int seekingStartListIndex, SeekDirection seekDirection = SeekDirection.Free)
        where TKey : IComparable<TKey>
    {
        // An empty list returns before the clamp, which would otherwise set the start to -1.
        if (!src.Any())
        {
            ceilListIndex = -1;
            return SearchResult.NotExisted;
        }

        //指定したインデックスがマックスインデックス以上であれば、シークの開始はマックスインデックスにする。
        if (seekingStartListIndex >= src.Count) seekingStartListIndex = src.Count - 1;

        switch (seekDirection)
        {
            // Forward returns the first key at or above the target from the start on; keys before
            // the start are never read, even when one would be a closer ceiling.
            case SeekDirection.Forward:
                //順方向探索
                return src.SeekCeilForward(key, out ceilListIndex, seekingStartListIndex);


            // Backward returns NotExisted when the start key is below the target, even if later
            // keys are above it.
            case SeekDirection.Backward:
                return src.SeekCeilBackward(key, out ceilListIndex, seekingStartListIndex);


            case SeekDirection.Free:
                return src.SeekCeilFree(key, out ceilListIndex, seekingStartListIndex);


            default:
                throw new ApplicationException();
        }
    }

    /// <summary>
    /// 指定した開始点から探索を開始し、見つかった Ceil の値を返す。
    /// 配列全体でソートされていないパターンも考慮。
    /// ソート順に従った方向のみとした Backward/Forward の他、どちらにも最初にマッチする Free が選択可能。
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="ApplicationException"></exception>
    public static SearchResult GetCeilBySeek<TKey, V>(this SortedList<TKey, V> src, TKey key, out V ceilValue, out int ceilListIndex, int seekingStartListIndex, SeekDirection seekDirection = SeekDirection.Free)
    where TKey : IComparable<TKey>
    {
        SearchResult result = src.GetCeilListIndexBySeek(key, out ceilListIndex, seekingStartListIndex, seekDirection);

        if (result == SearchResult.NotExisted)
        {
            ceilValue = default;
            return result;
        }

        ceilValue = src.Values[ceilListIndex];
        return result;
    }

    /// <summary>
    /// 配列全体でソートされていることが前提。
    /// beginIndex <= key となる最大の キーのインデックスを返す。
    /// SearchResult.NotExisted となるのは 戻じるのも進むのも失敗したとき。
    /// 0 <= beginIndex < src.Count-1
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static SearchResult GetFloorListIndex<TKey, V>(this SortedList<TKey, V> src, TKey key, out int resultListIndex, int beginListIndex = 0, int endListIndex = -1)
        where TKey : IComparable<TKey>
    {
        // -1 stands for the whole list; from here on endListIndex is exclusive.
        if (endListIndex == -1) endListIndex = src.Count;

        // An empty range, including an empty list, is NotExisted and no key is read.
        if (beginListIndex >= endListIndex)
        {
            resultListIndex = -1;
            return SearchResult.NotExisted;
        }

        // prGC is the previous probe and MayFloorIndex the last probe whose key was below the
        // target. When either repeats, the range can no longer shrink and the loop ends.
        int prGC = -1;
        SearchResult MayFloorIs = SearchResult.NotExisted;
        int MayFloorIndex = -1;

        while (true)
        {
            // Halves [begin, end) each round. A key below the target moves begin onto the probe,
            // not past it, so begin always holds the best floor seen so far; a key above the
            // target moves end onto the probe.
            int gc = (beginListIndex + endListIndex) / 2;

            // Example with keys 10, 20, 30 and key 25: probe 1 (20 < 25) sets begin to 1, probe 2
            // (30 > 25) sets end to 2, then probe (1+2)/2 = 1 repeats MayFloorIndex, so index 1 is
            // returned as FoundFloor. With key 5 the probes are 1, 0, 0, and the repeat ends with
            // NotExisted.
            if ((MayFloorIndex == gc) || (prGC == gc))
            {
                if (MayFloorIs == SearchResult.FoundFloor)
                {
                    resultListIndex = beginListIndex;
                    return SearchResult.FoundFloor;
                }
                else
                {
                    resultListIndex = -1;
                    return SearchResult.NotExisted;
                }
            }

            // A probe outside the list throws ArgumentOutOfRangeException from the Keys indexer;
            // this is how out-of-range begin or end values surface.
            switch (Math.Sign(src.Keys[gc].CompareTo(key)))
            {
                case 0:
                    resultListIndex = gc;
                    return SearchResult.CriticalFound;

                case -1:
                    beginListIndex = gc;
                    MayFloorIndex = gc;
                    MayFloorIs = SearchResult.FoundFloor;
                    break;

                case 1:
                    endListIndex = gc;
                    break;
            }

            prGC = gc;
        }
    }

    /// <summary>
    /// Ceiling counterpart of GetFloorListIndex with the same halving loop, but the answer is read
    /// from end, which sits on the lowest probe whose key was above the target.
    /// </summary>
    public static SearchResult GetCeilListIndex<TKey, V>(this SortedList<TKey, V> src, TKey key, out int resultListIndex, int beginListIndex = 0, int endListIndex = -1)
        where TKey : IComparable<TKey>
    {
        if (endListIndex == -1) endListIndex = src.Count;

        if (beginListIndex >= endListIndex)
        {
            resultListIndex = -1;
            return SearchResult.NotExisted;
        }

        int prGC = -1;
        // Records that a key above the target was seen, meaning a ceiling exists.
        SearchResult MayCeilIs = SearchResult.NotExisted;
        // Holds the last probe whose key was below the target; it serves only to detect that the
        // range stopped shrinking.
        int MayFloorIndex = -1;

        while (true)
        {
            int gc = (beginListIndex + endListIndex) / 2;

            // Example with keys 10, 20, 30 and key 25: probe 1 sets begin to 1, probe 2 sets end
            // to 2 and marks a ceiling, then probe 1 repeats, so index 2 is FoundCeil. With key 35
            // no probe is above the target, which gives NotExisted. With key 5 the probes 1, 0, 0
            // end with end at 0, returned as FoundCeil.
            if ((MayFloorIndex == gc) || (prGC == gc))
            {
                if (MayCeilIs == SearchResult.FoundCeil)
                {
                    resultListIndex = endListIndex;
                    return SearchResult.FoundCeil;
                }
                else
                {
                    resultListIndex = -1;
                    return SearchResult.NotExisted;
                }
            }

            switch (Math.Sign(src.Keys[gc].CompareTo(key)))
            {
                case 0:
                    resultListIndex = gc;
                    return SearchResult.CriticalFound;

                case -1:
                    beginListIndex = gc;
                    MayFloorIndex = gc;
                    break;

                case 1:
                    endListIndex = gc;
                    MayCeilIs = SearchResult.FoundCeil;
                    break;
            }

            prGC = gc;
        }
    }

    /// <summary>
    /// key と key の間のインデックスの範囲を求める。
    /// 等しいキーは一つの場合。
    /// keyで指定した位置に値がない場合、Floor や Ceil で代用する。
    /// 値がなかったら null を返す。
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static Range<int> GetIndexRangeByKeyBoundary<TKey, V>(this SortedList<TKey, V> src, TKey begin, bool isIncludingBeginFloor, TKey end, bool isIncludingEndCeil, int beginListIndex = 0, int endListIndex = -1)
        where TKey : IComparable<TKey>
    {
        // With isIncludingBeginFloor, the range starts at the largest key at or below begin,
        // falling back to the smallest key at or above begin when begin is below every key;
        // otherwise it starts at that smallest key.
        int beginIdx;
        SearchResult beginRes;
        if (isIncludingBeginFloor)
        {
            beginRes = src.GetFloorListIndex(begin, out beginIdx, beginListIndex, endListIndex);
            if (beginRes == SearchResult.NotExisted) beginRes = src.GetCeilListIndex(begin, out beginIdx, beginListIndex, endListIndex);
        }
        else
        {
            beginRes = src.GetCeilListIndex(begin, out beginIdx, beginListIndex, endListIndex);
        }

        // No key qualifies as the start, so there is no range.
        if (beginRes == SearchResult.NotExisted) return null;

        // The end search is limited to beginIdx onward, so endIdx is never below beginIdx. With
        // isIncludingEndCeil it takes the smallest key at or above end, falling back to the floor;
        // otherwise it takes the largest key at or below end.
        int endIdx;
        SearchResult endRes;
        if (isIncludingEndCeil)
        {
            endRes = src.GetCeilListIndex(end, out endIdx, beginIdx, endListIndex);
            if (endRes == SearchResult.NotExisted) endRes = src.GetFloorListIndex(end, out endIdx, beginIdx, endListIndex);
        }
        else
        {
            endRes = src.GetFloorListIndex(end, out endIdx, beginIdx, endListIndex);
        }

        if (endRes == SearchResult.NotExisted) return null;

        // Callers read both indexes as inclusive. Example with keys 10, 20, 30, 40, begin 15 and
        // end 35: both flags true give 0..3, and both false give 1..2.
        return new Range<int>(beginIdx, endIdx);
    }

    /// <summary>
    /// This is a lazy iterator: the range search runs on the first MoveNext, not when the method is
    /// called.
    /// </summary>
    public static IEnumerable<KeyValuePair<TKey, V>> GetEnumerableByKeyBoundary<TKey, V>(this SortedList<TKey, V> src, TKey begin, bool isIncludingBeginFloor, TKey end, bool isIncludingEndCeil, int beginIndex = 0, int endIndex = -1)
        where TKey : IComparable<TKey>
    {
        Range<int> range = src.GetIndexRangeByKeyBoundary(begin, isIncludingBeginFloor, end, isIncludingEndCeil, beginIndex, endIndex);

        if (range == null) yield break;

        for (int i = range.min; i < range.max + 1; i++)
        {
            yield return new KeyValuePair<TKey, V>(src.Keys[i], src.Values[i]);
        }
    }

    /// <summary>
    /// begin, end 二つの範囲内の値のリストを取得する。
    /// begin, end が等しいキーで使われている場合、一つのみ取得する。
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public static SortedList<TKey, V> GetSortedListByKeyBoundary<TKey, V>(this SortedList<TKey, V> src, TKey begin, bool isIncludingBeginFloor, TKey end, bool isIncludingEndCeil, int beginIndex = 0, int endIndex = -1)
        where TKey : IComparable<TKey>
    {
        Range<int> range = src.GetIndexRangeByKeyBoundary(begin, isIncludingBeginFloor, end, isIncludingEndCeil, beginIndex, endIndex);

        // An unmatched range gives an empty list, never null.
        if (range == null) return new SortedList<TKey, V>(0);

        // The capacity is the inclusive index count. Add cannot meet a duplicate, because the keys
        // come from one SortedList.
        SortedList<TKey, V> res = new SortedList<TKey, V>(range.max - range.min + 1);

        for (int i = range.min; i < range.max + 1; i++) res.Add(src.Keys[i], src.Values[i]);

        return res;
    }

    public static List<V> GetValuesByKeyBoundary<TKey, V>(this SortedList<TKey, V> src, TKey begin, bool isIncludingBeginFloor, TKey end, bool isIncludingEndCeil, int beginIndex = 0, int endIndex = -1)
        where TKey : IComparable<TKey>
    {
        Range<int> range = src.GetIndexRangeByKeyBoundary(begin, isIncludingBeginFloor, end, isIncludingEndCeil, beginIndex, endIndex);

        // An unmatched range gives an empty list, never null.
        if (range == null) return new List<V>(0);

        List<V> res = new List<V>(range.max - range.min + 1);

        for (int i = range.min; i < range.max + 1; i++) res.Add(src.Values[i]);

        return res;
    }

    public static SortedList<TKey, TValue> ToSortedList<TKey, TValue>(this List<TValue> src, Func<TValue, TKey> keyFunc)
    where TKey : IComparable<TKey>
    {
        // Keys come from keyFunc. When two elements map to the same key, TryAdd keeps the first
        // and drops the later ones without error, so the result can be shorter than src.
        SortedList<TKey, TValue> res = new SortedList<TKey, TValue>(src.Count());

        foreach (var e in src)
        {
            res.TryAdd(keyFunc(e), e);
        }
        return res;
    }
    #endregion INTERFACE
}
