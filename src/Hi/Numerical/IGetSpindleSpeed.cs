namespace Hi.Numerical
{
    /// <summary>
    /// 主轴转速
    /// </summary>
    public interface IGetSpindleSpeed
    {
        /// <summary>
        /// 获取主轴转速，单位 rad/s
        /// </summary>
        double GetSpindleSpeed_radds();

        /// <summary>
        /// Direction is given separately; the speed itself carries no sign.
        /// </summary>
        SpindleDirection GetSpindleDirection();
    }
}
