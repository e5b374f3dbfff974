using MinoVel;

namespace SyraVo.Solvers;

public static class BinarySolverUtil
{
    /// <summary>
    /// SlopeSolve
    /// </summary>
    /// <returns></returns>
    public static IEnumerable<BinarySolvingEntry> SlopeSolve(Func<double, double> func, double x0, double y0, double x1, double yTarget, double convergenceLimit, int maxIteration = 12)
    {
        // This is an iterator, so func(x1) runs only when enumeration starts, not at the call.
        foreach (var entry in SlopeSolveWithY1(func, x0, y0, x1, func(x1), yTarget, convergenceLimit, maxIteration)) yield return entry;
    }


    /// <summary>
    /// SlopeSolveWithY1
    /// </summary>
    /// <returns></returns>
    public static IEnumerable<BinarySolvingEntry> SlopeSolveWithY1(Func<double, double> func, double x0, double y0, double x1, double y1, double yTarget, double convergenceLimit, int maxIteration = 12)
    {
        // Step 1
        double deltaY0 = Math.Abs(y0 - yTarget), deltaY1 = Math.Abs(y1 - yTarget);
        double resultY, resultX, resultDelta;
        // On a tie, x0 stays the best point. The swap always leaves the best-so-far point in x1
        // before iterating.
        if (deltaY0 > deltaY1)
        {
            (resultX, resultY, resultDelta) = (x1, y1, deltaY1);
        }
        else
        {
            (resultX, resultY, resultDelta) = (x0, y0, deltaY0);
            (x0, x1) = (x1, x0);
            (y0, y1) = (y1, y0);
        }
        // Step 2
        double x, y, deltaY;
        // Each step drops the older point, so the secant uses the two latest points rather than a
        // bracket. Nothing keeps x within any bound.
        for (int i = 0; i < maxIteration; i++)
        {
            // Eq (2c)
            x = MathUtil.Interpolate(x0, x1, MathUtil.GetInterpolationRatio(y0, y1, yTarget));
            // Eq (3c)
            y = func(x); deltaY = y - yTarget;
            // Set (2c) and Eq(3c) -> Eq(3d)
            if (resultDelta > Math.Abs(deltaY))
                (resultDelta, resultX, resultY) = (Math.Abs(deltaY), x, y);

            // Eq (3e)
            if (resultDelta <= convergenceLimit)
            {
                // The entry carries the best result so far together with this step's x, y and
                // signed deltaY.
                yield return new BinarySolvingEntry(SolvingStatus.Solved, i, resultX, resultY, resultDelta, x, y, deltaY);
                // Stops enumeration so func is not evaluated again after convergence.
                yield break;
            }

            // Eq (3f)
            yield return new BinarySolvingEntry(i != maxIteration - 1 ? SolvingStatus.OutOfIteration : SolvingStatus.OutOfRange, i, resultX, resultY, resultDelta, x, y, deltaY);

            // Eq (3b)
            (x0, y0, x1, y1) = (x1, y1, x, y);
        }
    }


    /// <summary>
    /// CenterSplitionSolve
    /// </summary>
    /// <param name="func">func</param>
    /// <param name="x0">x0</param>
    /// <param name="y0">y0</param>
    /// <param name="xBoundary">xBoundary</param>
    /// <param name="yTarget">yTarget</param>
    /// <param name="convergenceLimit">convergenceLimit</param>
    /// <param name="isYAcceptableFunc">isYAcceptableFunc</param>
    /// <param name="maxIteration">maxIteration</param>
    /// <returns></returns>
    public static IEnumerable<BinarySolvingEntry> CenterSplitionSolve(Func<double, double> func, double x0, double y0, double xBoundary, double yTarget, double convergenceLimit, Func<double, bool> isYAcceptableFunc, int maxIteration = 12)
    {
        foreach (var entry in CenterSplitionSolveWithY1(func, x0, y0, xBoundary, func(xBoundary), yTarget, convergenceLimit, isYAcceptableFunc, maxIteration))
            yield return entry;
    }


    /// <summary>
    /// CenterSplitionSolve
    /// </summary>
    /// <param name="func">func</param>
    /// <param name="xBoundary">xBoundary</param>
    /// <param name="yTarget">yTarget</param>
    /// <param name="convergenceLimit">convergenceLimit</param>
    /// <param name="isYAcceptableFunc">isYAcceptableFunc</param>
    /// <param name="maxIteration">maxIteration</param>
    /// <returns></returns>
    public static IEnumerable<BinarySolvingEntry> CenterSplitionSolve(Func<double, double> func, Range<double> xBoundary, double yTarget, double convergenceLimit, Func<double, bool> isYAcceptableFunc, int maxIteration = 12)
    {
        foreach (var entry in CenterSplitionSolveWithY1(func, xBoundary.Min, func(xBoundary.Min), xBoundary.Max, func(xBoundary.Max), yTarget, convergenceLimit, isYAcceptableFunc, maxIteration))
            yield return entry;
    }


    /// <summary>
    /// CenterSplitionSolve
    /// </summary>
    /// <param name="func">func</param>
    /// <param name="xBoundary">xBoundary</param>
    /// <param name="x0">x0</param>
    /// <param name="yTarget">yTarget</param>
    /// <param name="convergenceLimit">convergenceLimit</param>
    /// <param name="isYAcceptableFunc">isYAcceptableFunc</param>
    /// <param name="maxIteration">maxIteration</param>
    /// <returns></returns>
    public static IEnumerable<BinarySolvingEntry> CenterSplitionSolve(Func<double, double> func, Range<double> xBoundary, double x0, double yTarget, double convergenceLimit, Func<double, bool> isYAcceptableFunc, int maxIteration = 12)
    {
        // This method is not an iterator, so func(x0) runs at the call. The range check in the
        // callee is deferred until the first MoveNext.
        return CenterSplitionSolve(func, xBoundary, new vec2d_t(x0, func(x0)), yTarget, convergenceLimit, isYAcceptableFunc, maxIteration);
    }

    /// <summary>
    /// CenterSplitionSolve
    /// </summary>
    /// <param name="func">func</param>
    /// <param name="xBoundary">xBoundary</param>
    /// <param name="yTarget">yTarget</param>
    /// <param name="convergenceLimit">convergenceLimit</param>
    /// <param name="isYAcceptableFunc">isYAcceptableFunc</param>
    /// <param name="maxIteration">maxIteration</param>
    /// <returns></returns>
    public static IEnumerable<BinarySolvingEntry> CenterSplitionSolve(Func<double, double> func, Range<double> xBoundary, vec2d_t x0y0, double yTarget, double convergenceLimit, Func<double, bool> isYAcceptableFunc, int maxIteration = 12)
    {
        // x0 must lie in the closed boundary. Being inside an iterator, the throw surfaces on
        // first enumeration.
        if (x0y0.x < xBoundary.Min || x0y0.x > xBoundary.Max)
            throw new ArgumentException($"{x0y0.x} is not one of [{xBoundary.Min}, {xBoundary.Max}]");
        // Both ends are evaluated here even if the caller already knows their values.
        double yMin = func(xBoundary.Min), yMax = func(xBoundary.Max);
        double xLeft, xRight, yLeft, yRight;
        // The sign of (x0 - Min)(yMax - yMin)(yTarget - y0) picks the half that should hold the
        // target if func is monotone, rising or falling. Example: Min=0, x0=1, yMin=0, yMax=10,
        // y0=4, yTarget=7 gives 1*10*3 > 0, so the search runs on [x0, Max].
        switch (Math.Sign((x0y0.x - xBoundary.Min) * (yMax - yMin) * (yTarget - x0y0.y)))
        {
            case -1:
                (xLeft, yLeft) = (xBoundary.Min, yMin);
                (xRight, yRight) = (x0y0.x, x0y0.y);
                break;
            // A zero product means x0 is at Min, the ends are equal, or y0 already equals the
            // target. In that case the search falls back to the whole boundary.
            case 0: default:
                (xLeft, yLeft) = (xBoundary.Min, yMin);
                (xRight, yRight) = (xBoundary.Max, yMax);
                break;
            case 1:
                (xLeft, yLeft) = (x0y0.x, x0y0.y);
                (xRight, yRight) = (xBoundary.Max, yMax);
                break;
        }
        foreach (var entry in CenterSplitionSolveWithY1(func, xLeft, yLeft, xRight, yRight, yTarget, convergenceLimit, isYAcceptableFunc, maxIteration))
            yield return entry;
    }

    /// <summary>
    /// CenterSplitionSolveWithY1
    /// </summary>
    /// <param name="func">func</param>
    /// <param name="x0">x0</param>
    /// <param name="y0">y0</param>
    /// <param name="x1">x1</param>
    /// <param name="y1">y1</param>
    /// <param name="yTarget">yTarget</param>
    /// <param name="convergenceLimit">convergenceLimit</param>
    /// <param name="isYAcceptableFunc">isYAcceptableFunc</param>
    /// <param name="maxIteration">maxIteration</param>
    /// <returns></returns>
    public static IEnumerable<BinarySolvingEntry> CenterSplitionSolveWithY1(Func<double, double> func, double x0, double y0, double x1, double y1, double yTarget, double convergenceLimit, Func<double, bool> isYAcceptableFunc, int maxIteration = 12)
    {
        // Step 1
        double deltaY0 = Math.Abs(y0 - yTarget), deltaY1 = Math.Abs(y1 - yTarget);
        bool isAcceptableX0 = isYAcceptableFunc(y0), isAcceptableX1 = isYAcceptableFunc(y1);
        // When both ends agree on acceptability, the end closer to the target wins, and a tie goes
        // to x1. Otherwise the acceptable end wins.
        bool isX0Better = isAcceptableX0 == isAcceptableX1 ? deltaY0 < deltaY1 : isAcceptableX0;
        double resultDelta, resultX, resultY;
        if (isX0Better)
            (resultDelta, resultX, resultY) = (deltaY0, x0, y0);
        else
            (resultDelta, resultX, resultY) = (deltaY1, x1, y1);
        // Acceptability of the chosen start decides which replacement rule applies on the first
        // step.
        bool isAcceptableResult = isYAcceptableFunc(resultY);

        // Step 2
        for (int times = 0; times < maxIteration; times++)
        {
            // Eq (2b)
            double x5 = (x0 + x1) / 2;
            // Eq (3c)
            double y5 = func(x5);
            // The signed delta is kept for the entry, while comparisons use its absolute value.
            double delta = y5 - yTarget;

            // Eq (2e) & (2f)
            bool isAcceptableX5 = isYAcceptableFunc(y5);
            bool isCloserThanResult = resultDelta > Math.Abs(delta);
            // While the best result is acceptable, a new point must be both acceptable and closer
            // to replace it. While it is not, either condition is enough, so an acceptable point
            // can displace a closer unacceptable one.
            if (isAcceptableResult ? isAcceptableX5 & isCloserThanResult : isAcceptableX5 | isCloserThanResult)
                (resultDelta, resultX, resultY, isAcceptableResult) = (Math.Abs(delta), x5, y5, isAcceptableX5);

            // Eq (2e)
            if (resultDelta <= convergenceLimit & isAcceptableX5)
            {
                // Solved needs the current midpoint to be acceptable, not only the best result.
                // The result fields may come from an earlier step than x5.
                yield return new BinarySolvingEntry(SolvingStatus.Solved, times, resultX, resultY, resultDelta, x5, y5, delta);
                yield break;
            }

            // Eq (2f)
            yield return new BinarySolvingEntry(times != maxIteration - 1 ? SolvingStatus.OutOfIteration : SolvingStatus.OutOfRange, times, resultX, resultY, resultDelta, x5, y5, delta);

            // Eq (2c): the midpoint replaces the end whose y lies on its side of the target,
            // whether func rises or falls.
            if ((y5 < yTarget) == (y0 <= y1))
                x0 = x5;
            else
                x1 = x5;
        }
    }
}
