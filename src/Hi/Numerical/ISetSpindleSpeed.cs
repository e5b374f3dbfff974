namespace Hi.Numerical
{
    /// <summary>
    /// 主轴转速
    /// </summary>
    public interface ISetSpindleSpeed
    {
        /// <summary>
        /// 设置主轴转速，单位 rad/s
        /// </summary>
        void SetSpindleSpeed_radds(double spindleSpeed_radds);
    }
}
