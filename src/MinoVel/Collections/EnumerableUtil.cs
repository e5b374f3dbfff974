/*
 * Densifies a sequence by inserting evenly spaced interpolated items between consecutive items
 * that lie far apart, where distance is keyFunc applied to their difference. The public method
 * checks resolution and hands off to a lazy iterator, so a bad resolution throws at the call
 * instead of at first enumeration. Each gap is measured from the previous source item, not from
 * points inserted before it.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace MinoVel.Collections;

public static class EnumerableUtil
{
    public static IEnumerable<TItem> GetIntensiveItems<TItem>(
        this IEnumerable<TItem> src,
        double resolution,
        Func<TItem, double> keyFunc
    ) where TItem :
        IAdditionOperators<TItem, TItem, TItem>,
        ISubtractionOperators<TItem, TItem, TItem>,
        IMultiplyOperators<TItem, double, TItem>,
        IDivisionOperators<TItem, double, TItem>
    {
        // The negated test also rejects NaN, which fails every comparison, alongside zero and
        // negative values.
        if (!(resolution > 0))
        {
            throw new ArgumentOutOfRangeException(
                nameof(resolution),
                resolution,
                "resolution ӦΪ double.nan");
        }
        return _GetIntensiveItems(src, resolution, keyFunc);
    }

    private static IEnumerable<TItem> _GetIntensiveItems<TItem>(
        IEnumerable<TItem> src,
        double resolution,
        Func<TItem, double> keyFunc
    ) where TItem :
        IAdditionOperators<TItem, TItem, TItem>,
        ISubtractionOperators<TItem, TItem, TItem>,
        IMultiplyOperators<TItem, double, TItem>,
        IDivisionOperators<TItem, double, TItem>
    {
        TItem lastItem = default;
        bool hasLast = false;
        foreach (var item in src)
        {
            if (hasLast)
            {
                var delta = item - lastItem;
                var dis = keyFunc(delta);
                // A NaN distance cannot be stepped through, so the item is passed on with no
                // points inserted before it.
                if (double.IsNaN(dis))
                {
                    yield return item;
                }
                else if (dis >= resolution)
                {
                    // Example: distance 5 with resolution 2 emits the points at distances 2 and 4
                    // before the item; only points short of the item are emitted, so it comes once.
                    // Division by dis yields a direction of length one under keyFunc.
                    var unitDelta = delta / dis;
                    // The strict less-than keeps the item itself out of the loop: with distance
                    // exactly 2 and resolution 2 no point is inserted and only the item follows.
                    for (double d_t = 1.0; d_t * resolution < dis; d_t += 1.0)
                    {
                        yield return unitDelta * (d_t * resolution) + lastItem;
                    }
                    yield return item;
                }
                else
                {
                    yield return item;
                }
            }
            else
            {
                yield return item;
            }
            lastItem = item;
            hasLast = true;
        }
    }
}
