namespace SyraVo.Solvers
{
    /// <summary>
    /// 求解状态
    /// </summary>
    public enum SolvingStatus
    {
        /// <summary>
        /// 还未解算
        /// </summary>
        NotCal,
        /// <summary>
        /// 解算成功
        /// </summary>
        Solved,
        /// <summary>
        /// 奇异解
        /// </summary>
        Singular,
        /// <summary>
        /// 迭代超限
        /// </summary>
        OverIteration,
        /// <summary>
        /// 迭代中
        /// </summary>
        Iterating,
        /// <summary>
        /// A step that did not converge, with more steps to come.
        /// </summary>
        OutOfIteration,
        /// <summary>
        /// The last allowed step did not converge.
        /// </summary>
        OutOfRange,
    }
}
