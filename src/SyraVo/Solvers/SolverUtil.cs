using MathNet.Numerics.LinearAlgebra;

namespace SyraVo.Solvers;

public static class SolverUtil
{
    /// <summary>
    /// The targetNum × x.Length matrix of partial derivatives of <paramref name="f"/> at
    /// <paramref name="x"/> by forward differences, parameter j moved by steps[j]. f is called at x
    /// last, so a model that f writes the parameters into is left at x.
    /// </summary>
    public static double[,] GetJacobMat(Func<double[], double[]> f, double[] x, double[] steps, int targetNum)
    {
        var jacob = new double[targetNum, x.Length];
        for (var j = 0; j < x.Length; j++)
        {
            var moved = (double[])x.Clone();
            moved[j] += steps[j];
            var y = f(moved);
            for (var i = 0; i < targetNum; i++)
            {
                jacob[i, j] = y[i];
            }
        }
        var y0 = f(x);
        for (var j = 0; j < x.Length; j++)
        {
            for (var i = 0; i < targetNum; i++)
            {
                jacob[i, j] = (jacob[i, j] - y0[i]) / steps[j];
            }
        }
        return jacob;
    }

    /// <summary>
    /// The pseudo-inverse of <paramref name="jacobian"/> by its singular values: the largest
    /// singular values that together hold <paramref name="ratio"/> of their sum are inverted and
    /// the rest, the near-singular directions, are dropped. A jacobian with no weight at all gives
    /// NaN.
    /// </summary>
    public static double[,] GetApproxInv(double[,] jacobian, double ratio)
    {
        var svd = Matrix<double>.Build.DenseOfArray(jacobian).Svd(true);
        var s = svd.S;
        var total = s.Sum();
        var w = Matrix<double>.Build.Dense(jacobian.GetLength(1), jacobian.GetLength(0));
        var kept = 0.0;
        for (var i = 0; i < s.Count; i++)
        {
            w[i, i] = 1 / s[i];
            kept += s[i];
            if (!(kept < total * ratio)) break;
        }
        return (svd.VT.Transpose() * w * svd.U.Transpose()).ToArray();
    }
}
