namespace Hi.Numerical
{
    /// <summary>
    /// 主轴旋转方向
    /// </summary>
    public enum SpindleDirection
    {
        /// <summary>
        /// STOP is 0, so the default direction is stopped.
        /// </summary>
        STOP,
        /// <summary>
        /// 顺时针旋转
        /// </summary>
        CW,
        /// <summary>
        /// 逆时针旋转
        /// </summary>
        CCW,
        /// <summary>
        /// UnDefined is last (3), unlike in CoolantMode where it is 0.
        /// </summary>
        UnDefined
    }
}
