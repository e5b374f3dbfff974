/*
 * Drives an external model toward target outputs by Newton-style iteration. Parameters go in
 * through one delegate and responses come back through another, so every evaluation changes the
 * model's state. ErrorFunc turns a parameter set into response-minus-target errors, and Solve
 * scores those errors by their summed absolute value. Evaluate supplies the model outputs for the
 * finite-difference Jacobian. Each step subtracts an approximate inverse Jacobian times the errors
 * from the parameters in place, and Solve always returns with the model set to whatever the
 * caller's array then holds.
 */
using System;

namespace SyraVo.Solvers;

public class NumericalSolver
{
    private int paraNum;

    private int targetNum;

    private double partialInterval;

    /// <summary>
    /// Computed once in the constructor, so it stays at half the original step even if
    /// PartialInterval is changed later.
    /// </summary>
    private readonly double halfPartialInterval;

    private double tolerance;

    private int iterationLimit;

    private readonly SetParasDelegate setParasFunc;

    private readonly GetRepondsDelegate getResponsesFunc;

    public double[] Paras
    {
        set => SetParasFunc(value);
    }

    public double[] Responses => GetResponsesFunc();

    public int ParaNum { get => paraNum; set => paraNum = value; }

    public int TargetNum { get => targetNum; set => targetNum = value; }

    /// <summary>
    /// 迭代偏导数步长
    /// </summary>
    public double PartialInterval { get => partialInterval; set => partialInterval = value; }

    public double HalfPartialInterval => halfPartialInterval;

    /// <summary>
    /// 迭代容差
    /// </summary>
    public double Tolerance { get => tolerance; set => tolerance = value; }

    /// <summary>
    /// 迭代次数上限
    /// </summary>
    public int IterationLimit { get => iterationLimit; set => iterationLimit = value; }

    public SetParasDelegate SetParasFunc => setParasFunc;

    public GetRepondsDelegate GetResponsesFunc => getResponsesFunc;

    public delegate double[] GetRepondsDelegate();

    public delegate void SetParasDelegate(double[] paras);

    public NumericalSolver(SetParasDelegate setParasFunc, int paraNum, GetRepondsDelegate getResponsesFunc, int targetNum, double partialInterval, double tolerance, int iterationLimit = 12)
    {
        this.setParasFunc = setParasFunc;
        ParaNum = paraNum;
        this.getResponsesFunc = getResponsesFunc;
        TargetNum = targetNum;
        PartialInterval = partialInterval;
        halfPartialInterval = partialInterval / 2D;
        Tolerance = tolerance;
        IterationLimit = iterationLimit;
    }

    /// <summary>
    /// Both responses and targets must hold at least TargetNum entries. A positive error means the
    /// response is above its target.
    /// </summary>
    public double[] ErrorFunc(double[] paras, double[] targets)
    {
        double[] errors = new double[TargetNum];
        Paras = paras;
        double[] responses = Responses;
        for (int i = 0; i < TargetNum; i++)
        {
            errors[i] = responses[i] - targets[i];
        }
        return errors;
    }

    private double[,] GetJacobian(double[] paras)
    {
        double[] steps = new double[paras.Length];
        Array.Fill(steps, PartialInterval);
        return SolverUtil.GetJacobMat(Evaluate, paras, steps, TargetNum);
    }

    /// <summary>
    /// paras is updated in place and holds the result on return. minBias is the final bias when
    /// Solved and otherwise the lowest bias seen. jacob is the last Jacobian computed, or null if
    /// the first check already met Tolerance or IterationLimit is zero.
    /// </summary>
    public SolvingStatus Solve(double[] paras, double[] targets, out double minBias, out double[,] jacob)
    {
        minBias = double.PositiveInfinity;
        jacob = null;
        double[] bestParas = new double[ParaNum];
        Array.Copy(paras, bestParas, ParaNum);
        for (int i = 0; i < IterationLimit; i++)
        {
            double[] errors = ErrorFunc(paras, targets);
            // This is an L1 measure: errors of 0.3 and -0.2 give a bias of 0.5, which is compared
            // against Tolerance.
            double bias = 0.0;
            for (int j = 0; j < TargetNum; j++)
            {
                bias += Math.Abs(errors[j]);
            }
            if (bias < Tolerance)
            {
                minBias = bias;
                return SolvingStatus.Solved;
            }
            // A Newton step can land further from the targets, so the lowest-bias parameters are
            // kept to fall back on.
            if (minBias > bias)
            {
                minBias = bias;
                Array.Copy(paras, bestParas, ParaNum);
            }
            jacob = GetJacobian(paras);
            try
            {
                double[,] approxInv = SolverUtil.GetApproxInv(jacob, 0.99999999);
                // A NaN or infinite leading entry is treated like a failed inversion, so both
                // cases end as Singular.
                if (double.IsNaN(approxInv[0, 0]) || double.IsInfinity(approxInv[0, 0])) throw new Exception();
                for (int k = 0; k < ParaNum; k++)
                {
                    for (int l = 0; l < TargetNum; l++)
                    {
                        // approxInv is ParaNum by TargetNum, and each parameter moves by its row
                        // dotted with the error vector.
                        paras[k] -= approxInv[k, l] * errors[l];
                    }
                }
            }
            catch (Exception)
            {
                // Returns the latest stepped parameters rather than the best ones. It also resyncs
                // the model, which the Jacobian evaluations last set.
                Paras = paras;
                return SolvingStatus.Singular;
            }
        }
        // If IterationLimit is zero the loop is skipped, so paras stays unchanged and minBias
        // stays at positive infinity.
        Array.Copy(bestParas, paras, ParaNum);
        Paras = paras;
        return SolvingStatus.OverIteration;
    }

    /// <summary>
    /// Evaluating has a side effect: it leaves the model set to the parameters it was given.
    /// </summary>
    private double[] Evaluate(double[] paras)
    {
        Paras = paras;
        return Responses;
    }
}
