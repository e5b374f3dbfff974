namespace Hi.Numerical
{
    /// <summary>
    /// 冷却模式 (Coolant Mode)
    /// </summary>
    public enum CoolantMode
    {
        /// <summary>
        /// UnDefined is 0, so an unset value reads as undefined, not Off.
        /// </summary>
        UnDefined,
        /// <summary>
        /// 关 (Off)
        /// </summary>
        Off,
        /// <summary>
        /// 雾 (Mist)
        /// </summary>
        Mist,
        /// <summary>
        /// 流 (Flood)
        /// </summary>
        Flood
    }
}
