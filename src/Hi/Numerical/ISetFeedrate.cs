namespace Hi.Numerical
{
    /// <summary>
    /// 进给速度
    /// </summary>
    public interface ISetFeedrate
    {
        /// <summary>
        /// 设置进给速度，单位 {mm, inch}/s
        /// </summary>
        void SetFeedrate_mmds(double feedrate_mmds);
    }
}
