/*
 * Interpolates and resamples time-indexed samples and extracts Fourier coefficients from them,
 * treating the data between neighbouring samples as straight lines. The point lookups find the
 * floor and ceiling samples around a time and interpolate or extrapolate along that segment. The
 * averaging methods walk a sorted sequence once and integrate it into fixed-width bins by the
 * trapezoidal rule. The Fourier methods integrate each linear segment against cosine and sine in
 * closed form. The series methods trim the data to a whole number of base periods and call the
 * single-frequency methods once per harmonic, optionally on several worker threads.
 */
using MinoVel.Collections;
using SyraVo;

namespace Hi.Physics;

public static class TimeSeriesUtil
{
    /// <summary>
    /// すでにAdd, Scalingの定義済み型であれば, 拡張メソッドが存在するためこれを使うべきである。
    /// 
    /// Adding Func<T, T, T> 基本的にはT type(+はLeft + Right)
    /// Scaling Func<T, double> (T, time)
    /// の定義を引き継いで受け取れる型であればこれでよい
    /// 
    /// 時間を取り扱う上では毎回引数になるのはナンセンス, また, 置換えしたいなどの場合を考えると, クラス(ひいては名前空間)を切って定義してもよい
    /// ここではナイーブにメソッドパラメータで受け取る.
    /// </summary>
    public static T GetInterpolatedValueByTime<T>(
                                      this SortedList<double, T> timeVsValueContour,
                                      double t,
                                      Func<T, T, T> addingFunc,
                                      Func<T, double, T> scalingFunc)
    {
        // startIndex is the lower end of the segment around t. When the search reports
        // CriticalFound, the value stored at that index is returned as is, with no interpolation.
        var searchResult = SortedListUtil.GetFloorListIndex(timeVsValueContour, t, out var startIndex);
        if (searchResult == MinoVel.SearchResult.CriticalFound)
        {
            return timeVsValueContour.Values[startIndex];
        }
        else if(searchResult == MinoVel.SearchResult.NotExisted)
        {
            // When t is before the first key, the first sample is used as the lower end and the
            // ratio is taken against the first segment.
            startIndex = 0;
        }

        // The ceiling search starts at startIndex + 1, so the upper end lies after the lower one.
        // If no such sample exists, t is past the data and the last two entries are used, which
        // extrapolates the final segment. This fallback needs at least two entries.
        if(SortedListUtil.GetCeilListIndex(timeVsValueContour, t, out int terminalIndex, startIndex + 1) == MinoVel.SearchResult.NotExisted)
        {
            terminalIndex = timeVsValueContour.Count - 1;
            startIndex = terminalIndex - 1;
        }

        // addingFunc and scalingFunc let Interpolate combine the two end values for types that
        // have no arithmetic operators.
        var ratio = MathUtil.GetInterpolationRatio(timeVsValueContour.Keys[startIndex], timeVsValueContour.Keys[terminalIndex], t);

        return MathUtil.Interpolate(timeVsValueContour.Values[startIndex], timeVsValueContour.Values[terminalIndex], ratio, addingFunc, scalingFunc);
    }

    /// <summary>
    /// 上記拡張メソッドで (+、SerialMultiplication(double)）の定義済み型<= T のため、オーバーロード定義.
    /// その他もこれにならう
    /// </summary>
    public static double GetInterpolatedValueByTime(
                              this SortedList<double, double> timeVsValueContour,
                              double t)
    {
        // This is the same lookup as the generic overload, but it uses the double arithmetic of
        // Interpolate instead of caller-supplied functions. The exact-hit and out-of-range cases
        // follow the generic overload.
        var searchResult = SortedListUtil.GetFloorListIndex(timeVsValueContour, t, out var startIndex);
        if (searchResult == MinoVel.SearchResult.CriticalFound)
        {
            return timeVsValueContour.Values[startIndex];
        }
        else if (searchResult == MinoVel.SearchResult.NotExisted)
        {
            startIndex = 0;
        }

        if (SortedListUtil.GetCeilListIndex(timeVsValueContour, t, out int terminalIndex, startIndex + 1) == MinoVel.SearchResult.NotExisted)
        {
            terminalIndex = timeVsValueContour.Count - 1;
            startIndex = terminalIndex - 1;
        }

        var ratio = MathUtil.GetInterpolationRatio(timeVsValueContour.Keys[startIndex], timeVsValueContour.Keys[terminalIndex], t);

        return MathUtil.Interpolate(timeVsValueContour.Values[startIndex], timeVsValueContour.Values[terminalIndex], ratio);
    }

    public static double GetInterpolatedValueByTime(
                              this List<TimeValue> timeVsValueContour,
                              TimeSpan t)
    {
        // The list is searched by Timecode through the comparison lambda, so it must already be
        // ordered by Timecode.
        var searchResult = ListUtil.GetFloorIndex(timeVsValueContour, t, (e, time) => e.Timecode.CompareTo(time), out var startIndex);
        if (searchResult == MinoVel.SearchResult.CriticalFound)
        {
            return timeVsValueContour[startIndex].value;
        }
        else if (searchResult == MinoVel.SearchResult.NotExisted)
        {
            startIndex = 0;
        }

        // Unlike the SortedList overloads, this ceiling search is not offset past startIndex, so
        // it can land on the floor index itself. For t before the first sample both indices are 0,
        // and the branch below moves the upper end to the next sample so that the ratio is taken
        // over a non-zero span.
        if (ListUtil.GetCeilIndex(timeVsValueContour, t, (e, time) => e.Timecode.CompareTo(time), out int terminalIndex) == MinoVel.SearchResult.NotExisted)
        {
            terminalIndex = timeVsValueContour.Count - 1;
            startIndex = terminalIndex - 1;
        }
        else if (terminalIndex == startIndex)
        {
            terminalIndex++;
        }

        // The ratio is taken on TimeSpan timecodes, while the values being interpolated are the
        // plain doubles in value.
        var ratio = MathUtil.GetInterpolationRatio(timeVsValueContour[startIndex].Timecode, timeVsValueContour[terminalIndex].Timecode, t);

        return MathUtil.Interpolate(timeVsValueContour[startIndex].value, timeVsValueContour[terminalIndex].value, ratio);
    }

    /// <summary>
    /// Averages a time-sorted sequence over consecutive bins of width timeInterval, the first bin
    /// starting at the first key. Each yielded key is the bin midpoint, and each value is the
    /// trapezoidal integral over the bin divided by its width. At the start of every bin addingFunc
    /// receives default(Data) as its accumulator, so it must treat that value as zero. timeInterval
    /// must be positive: at zero, terminalTimeKey never advances and the inner loop does not end.
    /// </summary>
    public static IEnumerable<KeyValuePair<double, Data>> GetInterpolatedAvgValueByTime<Data>(
                                                                this IEnumerable<KeyValuePair<double, Data>> sortedTimeToValue,
                                                                double timeInterval,
                                                                Func<Data, Data, Data> addingFunc, 
                                                                Func<Data, double, Data> scalingFunc)
    {
        using var enumerator = sortedTimeToValue.GetEnumerator();
        // An empty sequence yields nothing. A single sample also yields nothing, because no area
        // accumulates.
        if(!enumerator.MoveNext())
        {
            yield break;
        }

        // t0 is the start of the current bin and terminalTimeKey its end. startTimecode is the
        // time up to which area has been accumulated, and lastValue is the value at that time.
        var t0 = enumerator.Current.Key;
        var startTimecode = t0;
        var terminalTimeKey = t0 + timeInterval;
        var lastValue = enumerator.Current.Value;
        var tempValues = default(Data);

        double timecode;
        Data sampleValue;
        while(enumerator.MoveNext())
        {
            timecode = enumerator.Current.Key;
            sampleValue = enumerator.Current.Value;

            // This is a loop rather than an if, so one long gap between two samples can close
            // several bins in turn, each ending at a value interpolated at its boundary.
            while (timecode > terminalTimeKey)
            {
                // The boundary value is interpolated on the segment from the last integrated point
                // to the new sample, so the trapezoid stops exactly at the bin end.
                var ratio = MathUtil.GetInterpolationRatio(startTimecode, timecode, terminalTimeKey);
                var terminalValue = MathUtil.Interpolate(lastValue, sampleValue, ratio, addingFunc, scalingFunc);
                
                tempValues = addingFunc(
                               scalingFunc(
                                 addingFunc( 
                                   lastValue,
                                   terminalValue),
                                 (terminalTimeKey - startTimecode)/2d), // use Trapezoidal Rule
                               tempValues);

                yield return new(
                      (t0+terminalTimeKey)/2d, // use Trapezoidal Rule
                      scalingFunc(tempValues, 1/timeInterval));

                // The next bin starts at the boundary with the interpolated value. The rest of the
                // same segment is handled by another pass of this loop or by the steps below.
                startTimecode = terminalTimeKey;
                t0 = terminalTimeKey;
                lastValue = terminalValue;
                terminalTimeKey += timeInterval;
                tempValues = default!;
            }

            // A sample inside the bin only adds its trapezoid and becomes the new integration
            // start.
            if (timecode < terminalTimeKey)
            {
                tempValues = addingFunc(
                               scalingFunc(
                                 addingFunc( 
                                   lastValue,
                                   sampleValue),
                                 (timecode - startTimecode)/2d), // use Trapezoidal Rule
                               tempValues);

                startTimecode = timecode;
                lastValue = sampleValue;
            }
            else //case of(timecode == terminalTimeKey)
            {
                // A sample exactly on the boundary closes the bin without interpolation, and the
                // next bin starts from that sample's own value.
                tempValues = addingFunc(
                               scalingFunc(
                                 addingFunc( 
                                   lastValue,
                                   sampleValue),
                                 (timecode - startTimecode)/2d), // use Trapezoidal Rule
                               tempValues);

                yield return new(
                      (t0+terminalTimeKey)/2d, // use Trapezoidal Rule
                      scalingFunc(tempValues, 1/timeInterval));
                
                startTimecode = terminalTimeKey;
                t0 = terminalTimeKey;
                lastValue = sampleValue;
                terminalTimeKey += timeInterval;
                tempValues = default!;
            }
        }

        // startTimecode differs from t0 only when area has been added since the last boundary, so
        // a trailing partial bin is yielded here. Its average divides by the covered length
        // startTimecode - t0 rather than timeInterval, while its key stays the midpoint of the
        // full nominal bin.
        if(startTimecode != t0)
        {
            yield return new(
                  (t0+terminalTimeKey)/2d, // use Trapezoidal Rule
                  scalingFunc(tempValues, 1/(startTimecode-t0)));
        }
    }

    /// <summary>
    /// This is the double form of the generic bin average, with the add and scale steps written as
    /// arithmetic. It follows the same rules and handles the same cases.
    /// </summary>
    public static IEnumerable<KeyValuePair<double, double>> GetInterpolatedAvgValueByTime(
                                                            this IEnumerable<KeyValuePair<double, double>> sortedTimeToValue,
                                                            double timeInterval)
    {
        using var enumerator = sortedTimeToValue.GetEnumerator();
        if(!enumerator.MoveNext())
        {
            yield break;
        }

        // Example with samples (0,0), (1,2), (3,2) and interval 2. Up to t = 1 the area is
        // (0+2)*1/2 = 1. At t = 3 the boundary value at 2 is 2, which adds (2+2)*1/2 = 2, so key 1
        // is yielded with 3/2 = 1.5. The leftover area (2+2)*1/2 = 2 between 2 and 3 is yielded at
        // the end as key 3 with 2/1 = 2.
        var t0 = enumerator.Current.Key;
        var startTimecode = t0;
        var terminalTimeKey = t0 + timeInterval;
        var lastValue = enumerator.Current.Value;
        var tempValues = 0.0;

        double timecode;
        double sampleValue;
        while(enumerator.MoveNext())
        {
            timecode = enumerator.Current.Key;
            sampleValue = enumerator.Current.Value;

            while (timecode > terminalTimeKey)
            {
                var ratio = MathUtil.GetInterpolationRatio(startTimecode, timecode, terminalTimeKey);
                var terminalValue = MathUtil.Interpolate(lastValue, sampleValue, ratio);
                
                tempValues += (lastValue + terminalValue) * (terminalTimeKey - startTimecode)/2d; // use Trapezoidal Rule

                yield return new(
                      (t0+terminalTimeKey)/2d, // use Trapezoidal Rule
                      tempValues/timeInterval);

                startTimecode = terminalTimeKey;
                t0 = terminalTimeKey;
                lastValue = terminalValue;
                terminalTimeKey += timeInterval;
                tempValues = 0.0;
            }

            if (timecode < terminalTimeKey)
            {
                tempValues += (lastValue + sampleValue) * (timecode - startTimecode)/2d; // use Trapezoidal Rule

                startTimecode = timecode;
                lastValue = sampleValue;
            }
            else //case of (timecode == terminalTimeKey)
            {
                tempValues += (lastValue + sampleValue) * (timecode - startTimecode)/2d; // use Trapezoidal Rule

                yield return new(
                      (t0+terminalTimeKey)/2d, // use Trapezoidal Rule
                      tempValues/timeInterval);
                
                startTimecode = terminalTimeKey;
                t0 = terminalTimeKey;
                lastValue = sampleValue;
                terminalTimeKey += timeInterval;
                tempValues = 0.0;
            }
        }

        // A sequence that ends exactly on a boundary leaves startTimecode equal to t0, so no extra
        // partial bin is yielded.
        if(startTimecode != t0)
        {
            yield return new(
                  (t0+terminalTimeKey)/2d, // use Trapezoidal Rule
                  tempValues/(startTimecode-t0));
        }
    }

    /// <summary>
    /// Gives the mean spacing from the first and last timecodes only, so uneven gaps inside the
    /// list do not change it. For timecodes 0, 1 and 4 seconds it is 4/2 = 2 seconds. The list
    /// needs at least two entries: an empty list fails in Last(), and a single entry divides by
    /// zero.
    /// </summary>
    public static TimeSpan GetAvgTimeInterval(this List<TimeValue> timeValueList)
    {
        return (timeValueList.Last().Timecode - timeValueList.First().Timecode)/(timeValueList.Count - 1);
    }

    /// <summary>
    /// Takes the span from the first to the last item as they stand, so the list is assumed to be
    /// ordered by Timecode. Both an empty list and a single item give zero.
    /// </summary>
    public static TimeSpan GetFullPeriod<TimeItem>(this IList<TimeItem> src) 
        where TimeItem:ITimecoded
    {
        if(src.Count == 0)
        {
            return TimeSpan.Zero;
        }

        return src.Last().Timecode - src.First().Timecode;
    }

    /// <summary>
    /// Derives the period from the first and last timecodes and forwards to the overload that takes
    /// the period explicitly.
    /// </summary>
    public static vec2d_t FourierTransformSingleton(
                          this List<TimeValue> fittedTimeValueList,
                          double kw)
    {
        var fullPeriod = fittedTimeValueList.Last().Timecode - fittedTimeValueList.First().Timecode;

        return FourierTransformSingleton(fittedTimeValueList, kw, fullPeriod);
    }

    /// <summary>
    /// Does the same for several value extractors at once, with one result per extractor.
    /// </summary>
    public static vec2d_t[] FourierTransformSingleton<TimeItem>(
                          this List<TimeItem> fittedTimeValueList,
                          double kw,
                          Func<TimeItem,double>[] getValueFuncs) 
        where TimeItem:ITimecoded
    {
        var fullPeriod = fittedTimeValueList.Last().Timecode - fittedTimeValueList.First().Timecode;

        return FourierTransformSingleton(fittedTimeValueList, kw, fullPeriod, getValueFuncs);
    }
    /// <summary>
    /// Computes the Fourier coefficient pair of the piecewise-linear curve through the samples at
    /// angular frequency kw, over a period of fullPeriod. For kw = 0 the result is the trapezoidal
    /// mean: with samples (0 s, 1) and (2 s, 3) the area is (1+3)*2/2 = 4, and dividing by 2 s
    /// gives (2, 0). For kw ≠ 0 the timecodes must strictly increase, since each segment divides by
    /// its time step. fullPeriod must be non-zero.
    /// </summary>
    public static vec2d_t FourierTransformSingleton(
                          this List<TimeValue> fittedTimeValueList,
                          double kw, 
                          TimeSpan fullPeriod)
    {
        var tPeriod = fullPeriod.TotalSeconds;

        if(kw == 0)
        {
            var preItem = fittedTimeValueList[0];

            var zeroK = 0.0;
            for(int fi = 1; fi < fittedTimeValueList.Count; fi++)
            {
                var fItem = fittedTimeValueList[fi];
                var tDifference = fItem.Timecode.TotalSeconds - preItem.Timecode.TotalSeconds;
                
                var areaDiff = 
                    (fItem.value + preItem.value) * tDifference;
                zeroK += areaDiff;

                preItem = fItem;
            }

            zeroK /= 2;

            return new(zeroK/tPeriod, 0d);
        }

        var preVec = fittedTimeValueList[0];
        var coskw = 0.0;
        var sinkw = 0.0;

        // For kw ≠ 0 the 2/T factor yields the cosine and sine series coefficients. The kw = 0
        // branch above divides by T instead, so it returns the mean.
        var twoDivPeriod = 2/tPeriod;

        var iKw = 1/kw;
        var iKwdivk2 = iKw * iKw;

        for(int fi = 1; fi < fittedTimeValueList.Count; fi++)
        {
            var fVec = fittedTimeValueList[fi];

            var preG = preVec.Timecode.TotalSeconds;
            var gf = fVec.Timecode.TotalSeconds;

            var preF = preVec.value;
            var ff = fVec.value;

            var df = ff - preF;
            var dg = gf - preG;

            // Each segment is the line f(t) = a*t + b through its two samples, with t in absolute
            // seconds. Phase is therefore measured from time zero, not from the first sample.
            var a = df / dg;

            var b = -preG * a + preF;

            // Adds the exact integral of (a t + b) cos(kw t) over the segment. It uses the
            // antiderivative (a t + b) sin(kw t)/kw + a cos(kw t)/kw², evaluated at gf minus its
            // value at preG.
            coskw += (Math.Sin(kw * gf) * iKw * (b + a * gf) + a * iKwdivk2 * Math.Cos(kw * gf)) 
                   - (Math.Sin(kw * preG) * iKw * (b + a * preG) + a * iKwdivk2 * Math.Cos(kw * preG));

            // Does the same for the sine term, using the antiderivative -(a t + b) cos(kw t)/kw +
            // a sin(kw t)/kw².
            sinkw += (- Math.Cos(kw * gf) * iKw * (b + a * gf) + a * iKwdivk2 * Math.Sin(kw * gf))
                   - (- Math.Cos(kw * preG) * iKw * (b + a * preG) + a * iKwdivk2 * Math.Sin(kw * preG));

            preVec = fVec;
        }

        coskw *= twoDivPeriod;
        sinkw *= twoDivPeriod;

        return new(coskw, sinkw);
    }

    /// <summary>
    /// Applies the same integrals as the single-value overload to every extractor in getValueFuncs.
    /// It returns one coefficient pair per extractor, in the same order.
    /// </summary>
    public static vec2d_t[] FourierTransformSingleton<TimeItem>(
                              this List<TimeItem> fittedTimeValueList,
                              double kw,
                              TimeSpan fullPeriod,
                              Func<TimeItem, double>[] getValueFuncs) 
        where TimeItem:ITimecoded
    {
        var tPeriod = fullPeriod.TotalSeconds;
        int valueNum = getValueFuncs.Count();

        if(kw == 0)
        {
            var preItem = fittedTimeValueList[0];

            var zeroK = new double[valueNum];
            for(int fi = 1; fi < fittedTimeValueList.Count; fi++)
            {
                var fItem = fittedTimeValueList[fi];
                var tDifference = (fItem.Timecode - preItem.Timecode).TotalSeconds;
                
                for(int i = 0; i < valueNum; i++)
                {
                    var getValueFunc = getValueFuncs[i];

                    var areaDiff = 
                        (getValueFunc(fItem) + getValueFunc(preItem)) * tDifference;
                    zeroK[i] += areaDiff;
                }

                preItem = fItem;
            }

            // Dividing by tPeriod*2 folds the trapezoid halving and the 1/T of the mean into a
            // single step.
            return Enumerable.Range(0, valueNum).Select(i => new vec2d_t(zeroK[i]/(tPeriod*2), 0d)).ToArray();
        }

        var preVec = fittedTimeValueList[0];
        var coskw = new double[valueNum];
        var sinkw = new double[valueNum];

        var twoDivPeriod = 2/tPeriod;

        var iKw = 1/kw;
        var iKwdivk2 = iKw * iKw;

        for(int fi = 1; fi < fittedTimeValueList.Count; fi++)
        {
            var fVec = fittedTimeValueList[fi];

            var preG = preVec.Timecode.TotalSeconds;
            var gf = fVec.Timecode.TotalSeconds;

            // The sines and cosines depend only on the segment times, so they are computed once
            // per segment and shared by all extractors.
            var gfkw = kw * gf;
            var pgkw = kw * preG;

            var sinkwgf = Math.Sin(gfkw);
            var coskwgf = Math.Cos(gfkw);
            var sinkwpg = Math.Sin(pgkw);
            var coskwpg = Math.Cos(pgkw);

            var _1divkw_sinkwgf = sinkwgf * iKw;
            var iKwdivk2_coskwgf = iKwdivk2 * coskwgf;
            var _1divkw_sinkwpg = sinkwpg * iKw;
            var iKwdivk2_coskwpg = iKwdivk2 * coskwpg;
            var _1divkw_coskwgf = coskwgf * iKw;
            var iKwdivk2_sinkwgf = iKwdivk2 * sinkwgf;
            var _1divkw_coskwpg = coskwpg * iKw;
            var iKwdivk2_sinkwpg = iKwdivk2 * sinkwpg;

            for(int i = 0; i < valueNum; i++)
            {
                var getValueFunc = getValueFuncs[i];

                var preF = getValueFunc(preVec);
                var ff = getValueFunc(fVec);

                var df = ff - preF;
                var dg = gf - preG;

                var a = df / dg;

                var b = -preG * a + preF;
   

                coskw[i] += _1divkw_sinkwgf * (b + a * gf) + a * iKwdivk2_coskwgf 
                          - (_1divkw_sinkwpg * (b + a * preG) + a * iKwdivk2_coskwpg);

                sinkw[i] += -_1divkw_coskwgf * (b + a * gf) + a * iKwdivk2_sinkwgf 
                          - (-_1divkw_coskwpg * (b + a * preG) + a * iKwdivk2_sinkwpg);                              
            }

            preVec = fVec;
        }

        for(int i = 0; i < valueNum; i++)
        {
            coskw[i] *= twoDivPeriod;
            sinkw[i] *= twoDivPeriod;
        }

        return Enumerable.Range(0, valueNum).Select(i => new vec2d_t(coskw[i], sinkw[i])).ToArray();
    }

    /// <summary>
    /// Computes coefficient pairs for harmonics 0 to fitValueCount - 1 of basePeriod, where
    /// harmonic n uses kw = n*2π divided by the base period in seconds. fitValueCount is the floor
    /// of basePeriod/resolutionPeriod: a 1 s base and a 0.1 s resolution give 10 harmonics, with kw
    /// running from 0 to 18π. The data must span at least one base period, otherwise the trimmed
    /// period is zero.
    /// </summary>
    public static List<vec2d_t> FourierTransformSeries(
                                           this List<TimeValue> fittedTimeValueList,
                                           TimeSpan basePeriod,
                                           TimeSpan resolutionPeriod,
                                           int threadNum = 1)
    {
        int fitValueCount = (int)Math.Floor((basePeriod/resolutionPeriod));

        var startTimecode = fittedTimeValueList.First().Timecode;
        var fullPeriod = fittedTimeValueList.Last().Timecode - fittedTimeValueList.First().Timecode;

        var unitK = 2*Math.PI/basePeriod.TotalSeconds;

        // The period is cut down to a whole number of base periods, so each kw = n*2pi/base
        // completes whole cycles; the integrals run over the samples up to that end only, so with
        // a 2.5s span and a 1s base, T is 2s and the samples after 2s are left out.
        var fullPeriodInBase = Math.Floor(fullPeriod / basePeriod) * basePeriod;
        var approxEndTimecode = startTimecode.Add(fullPeriodInBase);
        // TakeWhile stops at the first item past the end, so the list must be ordered by Timecode.
        fittedTimeValueList = fittedTimeValueList.TakeWhile(e => e.Timecode <= approxEndTimecode).ToList();

        // The list is filled to its full length first, so the workers assign by index and never
        // resize it.
        var fittedCoefficients = Enumerable.Range(0, fitValueCount).Select(_ => vec2d_t.Zero).ToList();

        // A threadNum of zero or less means one worker per processor.
        if(threadNum <= 0)
            threadNum = Environment.ProcessorCount;

        if (threadNum > 1) {

            // Worker threadId handles harmonics threadId, threadId + threadNum, and so on; with 3
            // workers, worker 1 takes 1, 4 and 7. Each index belongs to exactly one worker, so no
            // two writes touch the same slot.
            void FitHarmonics(int threadId)
            {
                var fitIndex = threadId;
                while(fitIndex < fitValueCount)
                {
                    var k = fitIndex * unitK;

                    fittedCoefficients[fitIndex] = FourierTransformSingleton(fittedTimeValueList, k, fullPeriodInBase);

                    fitIndex += threadNum;
                }
            }

            // Parallel.For returns only after every worker has finished, so the list is complete
            // when it is returned.
            Parallel.For(0, threadNum, FitHarmonics);
        }
        else {

            // The single-thread path computes the same harmonics in index order.
            var count = 0;
            while(count < fitValueCount)
            {
                var k = count * unitK;

                fittedCoefficients[count] = FourierTransformSingleton(fittedTimeValueList, k, fullPeriodInBase);

                count++;
            }
        }

        return fittedCoefficients;
    }

    /// <summary>
    /// Works like the series above, with the same harmonics, trimming and threading, but each slot
    /// holds one coefficient pair per extractor.
    /// </summary>
    public static List<vec2d_t[]> FourierTransformSeries<TimeItem>(
                                           this List<TimeItem> fittedTimeValueList,
                                           TimeSpan basePeriod,
                                           TimeSpan resolutionPeriod,
                                           Func<TimeItem,double>[] getValueFuncs,
                                           int threadNum = 1) 
        where TimeItem:ITimecoded
    {
        int fitValueCount = (int)Math.Floor((basePeriod/resolutionPeriod));
        int valueCount = getValueFuncs.Count();

        var startTimecode = fittedTimeValueList.First().Timecode;
        var fullPeriod = fittedTimeValueList.Last().Timecode - fittedTimeValueList.First().Timecode;

        var unitK = 2*Math.PI/basePeriod.TotalSeconds;

        var fullPeriodInBase = Math.Floor(fullPeriod / basePeriod) * basePeriod;
        var approxEndTimecode = startTimecode.Add(fullPeriodInBase);
        fittedTimeValueList = fittedTimeValueList.TakeWhile(e => e.Timecode <= approxEndTimecode).ToList();

        var fittedCoefficients = Enumerable.Range(0, fitValueCount).Select(_ => Enumerable.Range(0, valueCount).Select(_ => vec2d_t.Zero).ToArray()).ToList();

        if(threadNum <= 0)
            threadNum = Environment.ProcessorCount;

        if (threadNum > 1) {

            void FitHarmonics(int threadId)
            {
                var fitIndex = threadId;
                while(fitIndex < fitValueCount)
                {
                    var k = fitIndex * unitK;

                    fittedCoefficients[fitIndex] = FourierTransformSingleton(fittedTimeValueList, k, fullPeriodInBase, getValueFuncs);

                    fitIndex += threadNum;
                }
            }

            Parallel.For(0, threadNum, FitHarmonics);
        }
        else {

            var count = 0;
            while(count < fitValueCount)
            {
                var k = count * unitK;

                fittedCoefficients[count] = FourierTransformSingleton(fittedTimeValueList, k, fullPeriodInBase, getValueFuncs);

                count++;
            }
        }

        return fittedCoefficients;
    }

    /// <summary>
    /// Runs the series transform and converts each coefficient pair through its AmpPhase property,
    /// keeping the harmonic order.
    /// </summary>
    public static List<AmpPhase> FourierTransformApSeries(
                                           this List<TimeValue> timeValueList,
                                           TimeSpan basePeriod,
                                           TimeSpan resolutionPeriod,
                                           int threadNum = 1)
    {
        return FourierTransformSeries(timeValueList, basePeriod, resolutionPeriod, threadNum).Select(e => e.AmpPhase).ToList();
    }

    /// <summary>
    /// The multi-value form works the same way, and each harmonic keeps the order of its
    /// extractors.
    /// </summary>
    public static List<AmpPhase[]> FourierTransformApSeries<TimeItem>(
                                           this List<TimeItem> timeValueList,
                                           TimeSpan basePeriod,
                                           TimeSpan resolutionPeriod,
                                           Func<TimeItem,double>[] getValueFuncs,
                                           int threadNum = 1) 
        where TimeItem:ITimecoded
    {
        return FourierTransformSeries<TimeItem>(timeValueList, basePeriod, resolutionPeriod, getValueFuncs,threadNum).Select(e => e.Select(ee => ee.AmpPhase).ToArray()).ToList();
    }
}
