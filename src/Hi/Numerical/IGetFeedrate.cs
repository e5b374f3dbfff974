namespace Hi.Numerical
{
    /// <summary>
    /// 进给速度
    /// </summary>
    public interface IGetFeedrate
    {
        /// <summary>
        /// 获取进给速度，单位 {mm, inch}/s
        /// </summary>
        double GetFeedrate_mmds();
    }
}
