/*
 * Holds one snapshot of a two-variable solve: its status, the iteration count, the best point so
 * far with that point's bias, and the current working point with its own bias. Constructor
 * arguments are copied into private fields, and every value stays writable through its property.
 */
namespace SyraVo.Solvers;

public class BinarySolvingEntry(SolvingStatus solvingResultStatus, int iteration, double bestX, double bestY, double minBias, double workingX, double workingY, double bias)
{
    private SolvingStatus solvingStatus = solvingResultStatus;
    private int iterationCount = iteration;
    private double bestSolutionX = bestX;
    private double bestSolutionY = bestY;
    /// <summary>
    /// bestBias belongs to BestX/BestY and workingBias to WorkingX/WorkingY, so MinBias and Bias
    /// can differ when the working point is not the best one.
    /// </summary>
    private double bestBias = minBias;
    private double workingPointX = workingX;
    private double workingPointY = workingY;
    private double workingBias = bias;
    /// <summary>
    /// 结果状态
    /// </summary>
    public SolvingStatus SolvingStatus { get => solvingStatus; set => solvingStatus = value; }

    /// <summary>
    /// 当前迭代次数。
    /// </summary>
    public int Iteration { get => iterationCount; set => iterationCount = value; }

    /// <summary>
    /// 当前最优解X
    /// </summary>
    public double BestX { get => bestSolutionX; set => bestSolutionX = value; }

    /// <summary>
    /// 当前最优解Y
    /// </summary>
    public double BestY { get => bestSolutionY; set => bestSolutionY = value; }

    /// <summary>
    /// 当前最优解的偏差
    /// </summary>
    public double MinBias { get => bestBias; set => bestBias = value; }

    /// <summary>
    /// 当前的工作点X
    /// </summary>
    public double WorkingX { get => workingPointX; set => workingPointX = value; }

    /// <summary>
    /// 当前的工作点Y
    /// </summary>
    public double WorkingY { get => workingPointY; set => workingPointY = value; }

    /// <summary>
    /// 当前工作点的偏差
    /// </summary>
    public double Bias { get => workingBias; set => workingBias = value; }

    public override string ToString()
    {
        // Values are joined with '┊' in constructor-parameter order, for example
        // Solved┊3┊1.5┊2┊0.001┊1.5┊2┊0.001. The doubles are formatted with the current culture, so
        // the decimal separator can vary by machine.
        return $"{SolvingStatus}┊{Iteration}┊{BestX}┊{BestY}┊{MinBias}┊{WorkingX}┊{WorkingY}┊{Bias}";
    }
}
