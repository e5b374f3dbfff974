/*
 * Checks the binary solvers in BinarySolverUtil and NumericalSolver on functions whose roots are
 * known. The binary solvers return lazy sequences with one BinarySolvingEntry per iteration, and
 * most cases solve x³ = 3 on [0, 2]. NumericalSolver is driven through Model, which stores the
 * parameters the solver writes and returns the response to them. This lets the tests check both
 * the solved parameters and what the model last received.
 */
using MinoVel;
using SyraVo;
using SyraVo.Solvers;

namespace Tests;

public class SolverTests
{
    private static double Cube(double x) => x * x * x;

    private static readonly double CubeRootOf3 = Math.Cbrt(3);

    /// <summary>
    /// precision is a digit count for Assert.Equal. Every entry before the last must be
    /// OutOfIteration, iterations must count up from 0, and the final BestY must lie within its
    /// MinBias of 3.
    /// </summary>
    private static void AssertSolvedLast(List<BinarySolvingEntry> entries, double precision)
    {
        Assert.Equal(SolvingStatus.Solved, entries[^1].SolvingStatus);
        Assert.All(entries[..^1], e => Assert.Equal(SolvingStatus.OutOfIteration, e.SolvingStatus));
        Assert.Equal(Enumerable.Range(0, entries.Count), entries.Select(e => e.Iteration));
        Assert.Equal(CubeRootOf3, entries[^1].BestX, precision);
        Assert.True(Math.Abs(entries[^1].BestY - 3) <= entries[^1].MinBias);
    }

    [Fact]
    public void SlopeSolve_MonotoneFunction_FindsTheXOfTheTargetY()
    {
        AssertSolvedLast(BinarySolverUtil.SlopeSolve(Cube, 0, 0, 2, 3, 1e-9, 30).ToList(), 9);
        // This overload is handed the value at 2 (8 = 2³) instead of evaluating the function
        // there.
        AssertSolvedLast(BinarySolverUtil.SlopeSolveWithY1(Cube, 2, 8, 0, 0, 3, 1e-9, 30).ToList(), 9);
    }

    [Fact]
    public void CenterSplitionSolve_EveryOverload_FindsTheXOfTheTargetY()
    {
        var range = new Range<double>(0, 2);
        Func<double, bool> any = _ => true;
        var runs = new[]
        {
            BinarySolverUtil.CenterSplitionSolve(Cube, 0, 0, 2, 3, 1e-3, any, 30),
            BinarySolverUtil.CenterSplitionSolve(Cube, range, 3, 1e-3, any, 30),
            BinarySolverUtil.CenterSplitionSolve(Cube, range, 1.5, 3, 1e-3, any, 30),
            BinarySolverUtil.CenterSplitionSolve(Cube, range, new vec2d_t(0.5, Cube(0.5)), 3, 1e-3, any, 30),
            BinarySolverUtil.CenterSplitionSolveWithY1(Cube, 0, 0, 2, 8, 3, 1e-3, any, 30),
            // A falling function: 6 - x^3 is 3 at the same x.
            BinarySolverUtil.CenterSplitionSolve(x => 6 - Cube(x), range, 3, 1e-3, any, 30),
            BinarySolverUtil.CenterSplitionSolve(x => 6 - Cube(x), range, 1.0, 3, 1e-3, any, 30),
        };
        foreach (var run in runs)
            AssertSolvedLast(run.ToList(), 3);
    }

    [Fact]
    public void CenterSplitionSolve_StartingPoint_PicksTheHalfThatHoldsTheTarget()
    {
        // y0 above the target: the search runs on [Min, x0], so the first midpoint is x0 / 2.
        var below = BinarySolverUtil.CenterSplitionSolve(Cube, new Range<double>(0, 2), 1.5, 3, 1e-3, _ => true).First();
        Assert.Equal(0.75, below.WorkingX);
        // y0 below the target: the search runs on [x0, Max].
        var above = BinarySolverUtil.CenterSplitionSolve(Cube, new Range<double>(0, 2), 1, 3, 1e-3, _ => true).First();
        Assert.Equal(1.5, above.WorkingX);
        // x0 outside the boundary throws once the entries are read.
        var outside = BinarySolverUtil.CenterSplitionSolve(Cube, new Range<double>(0, 2), 3, 3, 1e-3, _ => true);
        // 3 lies outside [0, 2]; the check runs only when the sequence is enumerated.
        Assert.Throws<ArgumentException>(() => outside.ToList());
    }

    [Fact]
    public void CenterSplitionSolve_AcceptableYOnly_SolvesOnlyOnAnAcceptablePoint()
    {
        // Only y >= 0.3 is acceptable: 0.296875 comes closer but may not replace 0.3125.
        var entries = BinarySolverUtil.CenterSplitionSolve(x => x, new Range<double>(0, 1), 0.3, 0.01, y => y >= 0.3).ToList();
        // Midpoints of [0,1] run 0.5, 0.25, 0.375, 0.3125, 0.28125, 0.296875, 0.3046875. The last
        // is acceptable and within 0.01 of 0.3, so it ends the search as Solved.
        Assert.Equal(0.3125, entries[5].BestX);
        Assert.Equal(0.296875, entries[5].WorkingX);
        Assert.Equal(SolvingStatus.Solved, entries[^1].SolvingStatus);
        Assert.Equal(0.3046875, entries[^1].BestX);
    }

    [Fact]
    public void BinarySolvers_TooFewIterations_EndOutOfRange()
    {
        var runs = new[]
        {
            BinarySolverUtil.SlopeSolve(Cube, 0, 0, 2, 3, 1e-12, 3),
            BinarySolverUtil.CenterSplitionSolve(Cube, new Range<double>(0, 2), 3, 1e-12, _ => true, 3),
        };
        foreach (var run in runs)
        {
            // A tolerance of 1e-12 is not reached in 3 iterations, so the third and last entry
            // reports OutOfRange instead of Solved.
            Assert.Equal(
                [SolvingStatus.OutOfIteration, SolvingStatus.OutOfIteration, SolvingStatus.OutOfRange],
                run.Select(e => e.SolvingStatus));
        }
    }

    private sealed class Model(Func<double[], double[]> response)
    {
        public double[] Paras = [];
        public double[] Read() => response(Paras);
    }

    private static NumericalSolver Solver(Model model, int paraNum, int targetNum, int iterationLimit = 20)
        => new(p => model.Paras = (double[])p.Clone(), paraNum, model.Read, targetNum, 1e-7, 1e-9, iterationLimit);

    [Fact]
    public void NumericalSolver_NonlinearSystem_Solves()
    {
        var model = new Model(p => [p[0] * p[0] + p[1], p[0] - p[1]]);
        double[] paras = [1, 1];
        var status = Solver(model, 2, 2).Solve(paras, [3, 0], out var minBias, out _);
        Assert.Equal(SolvingStatus.Solved, status);
        // x² + y = 3 and x − y = 0 give x² + x − 3 = 0, whose positive root is (√13 − 1) / 2 ≈
        // 1.3028.
        var root = (Math.Sqrt(13) - 1) / 2;
        Assert.Equal(root, paras[0], 8);
        Assert.Equal(root, paras[1], 8);
        Assert.True(minBias < 1e-9);
        // After solving, the model was last given the solved parameters.
        Assert.Equal(paras, model.Paras);
    }

    [Fact]
    public void NumericalSolver_ParameterWithoutEffect_IsLeftAlone()
    {
        // One response, two parameters: the pseudo-inverse moves only the parameter that matters.
        var model = new Model(p => [Cube(p[0])]);
        double[] paras = [1, 5];
        Assert.Equal(SolvingStatus.Solved, Solver(model, 2, 1).Solve(paras, [8], out _, out _));
        Assert.Equal(2, paras[0], 8);
        Assert.Equal(5, paras[1]);
    }

    [Fact]
    public void NumericalSolver_FlatResponse_IsSingular()
    {
        var model = new Model(p => [1.0]);
        // A constant response has zero slope, so no step can be computed.
        Assert.Equal(SolvingStatus.Singular, Solver(model, 1, 1).Solve([0.0], [2], out _, out _));
    }

    [Fact]
    public void NumericalSolver_TooFewIterations_RestoresTheBestParameters()
    {
        // The Newton step from 1 overshoots (x³ = 8 is missed by 29 instead of 7), so 1 stays best.
        var model = new Model(p => [Cube(p[0])]);
        double[] paras = [1];
        // From 1 the slope is 3, so the step of 7/3 lands near 3.33, whose cube of about 37 misses
        // by 29. When the limit of 2 is hit, both paras and the model are reset to 1, and minBias
        // is its miss of 7.
        var status = Solver(model, 1, 1, iterationLimit: 2).Solve(paras, [8], out var minBias, out _);
        Assert.Equal(SolvingStatus.OverIteration, status);
        Assert.Equal([1.0], paras);
        Assert.Equal([1.0], model.Paras);
        Assert.Equal(7, minBias);
    }
}
