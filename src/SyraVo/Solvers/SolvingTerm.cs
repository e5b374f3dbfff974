namespace SyraVo.Solvers
{
    /// <summary>
    /// 求解方法
    /// </summary>
    public enum SolvingTerm
    {
        /// <summary>
        /// 慢速求解
        /// </summary>
        Slow,
        /// <summary>
        /// 直接求解特殊解
        /// </summary>
        Direct,
        /// <summary>
        /// 侧向求解
        /// </summary>
        Side,
    }
}
