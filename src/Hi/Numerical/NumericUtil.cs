/*
 * Extension methods that show feedrate in mm/min and spindle speed in rpm over interfaces that
 * store mm/s and rad/s, converting through SyraVo.MathUtil both ways. They also derive the spindle
 * cycle period and test whether a spindle direction means rotation.
 */
namespace Hi.Numerical;

public static class NumericUtil
{
    public static double GetFeedrate_mmdmin(this IGetFeedrate src)
    {
        return SyraVo.MathUtil.Convert_mmds_To_mmdmin(src.GetFeedrate_mmds());
    }

    public static void SetFeedrate_mmdmin(this ISetFeedrate src, double feedrate_mmdmin)
    {
        src.SetFeedrate_mmds(SyraVo.MathUtil.Convert_mmdmin_To_mmds(feedrate_mmdmin));
    }

    public static double GetSpindleSpeed_rpm (this IGetSpindleSpeed src)
    {
        return SyraVo.MathUtil.Convert_radds_To_rpm(src.GetSpindleSpeed_radds());
    }

    public static void SetSpindleSpeed_rpm(this ISetSpindleSpeed src, double spindleSpeed_rpm)
    {
        src.SetSpindleSpeed_radds(SyraVo.MathUtil.Convert_rpm_To_radds(spindleSpeed_rpm));
    }

    public static double /* s */ GetSpindleCyclePeriod_s(this IGetSpindleSpeed src)
    {
        // One turn is 2π rad, so the period is 2π divided by the angular speed, for example 1000
        // rpm ≈ 104.72 rad/s gives about 0.06 s; a zero speed gives positive infinity.
        return 2d * Math.PI / src.GetSpindleSpeed_radds();
    }
    public static TimeSpan GetSpindleCyclePeriod(this IGetSpindleSpeed src)
    {
        // An infinite period from a zero spindle speed makes TimeSpan.FromSeconds throw
        // OverflowException.
        return TimeSpan.FromSeconds(src.GetSpindleCyclePeriod_s());
    }

    /// <summary>
    /// <see cref="SpindleDirection"/> が <see cref="SpindleDirection.CCW"/> と <see cref="SpindleDirection.CW"/>とで
    /// どちらかであれば true を返します
    /// </summary>
    /// <param name="spindleDirection"></param>
    /// <returns></returns>
    public static bool IsRotating(this SpindleDirection spindleDirection) => 
        spindleDirection == SpindleDirection.CCW || spindleDirection == SpindleDirection.CW;
}
