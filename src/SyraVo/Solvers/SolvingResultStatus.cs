namespace SyraVo.Solvers;

/// <summary>
/// Result of nonlinear algebra solving.
/// </summary>
public enum SolvingResultStatus
{
    /// <summary>
    /// Undefined value, means the problem is not solved.
    /// </summary>
    NotCal,

    /// <summary>
    /// The problem has been solved and a result is available.
    /// </summary>
    Solved,

    /// <summary>
    /// The problem has no a unique solution. 
    /// This normally means that the problem was underdetermined.
    /// </summary>
    Singular,

    /// <summary>
    /// The maximal number of iterations was reached without convergence, solving was aborted.
    /// </summary>
    OverIteration,

    /// <summary>
    /// Set while the solver is still working, so no final result is available yet.
    /// </summary>
    Iterating
}
