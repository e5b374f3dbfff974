/*
 * Checks the extensions that convert feedrate and spindle speed between per-minute units and the
 * per-second values a machine stores. It also checks the spindle cycle period and which
 * SpindleDirection values count as rotating.
 */
using Hi.Numerical;

namespace Tests;

public class NumericUtilTests
{
    /// <summary>
    /// Minimal machine that only stores the two per-second values; its direction is fixed at CW, so
    /// only the stored speed decides the cycle period.
    /// </summary>
    private sealed class Machine : IGetFeedrate, ISetFeedrate, IGetSpindleSpeed, ISetSpindleSpeed
    {
        public double Feedrate_mmds;
        public double Speed_radds;
        public double GetFeedrate_mmds() => Feedrate_mmds;
        public void SetFeedrate_mmds(double feedrate_mmds) => Feedrate_mmds = feedrate_mmds;
        public double GetSpindleSpeed_radds() => Speed_radds;
        public SpindleDirection GetSpindleDirection() => SpindleDirection.CW;
        public void SetSpindleSpeed_radds(double spindleSpeed_radds) => Speed_radds = spindleSpeed_radds;
    }

    [Fact]
    public void FeedAndSpindle_PerMinuteUnits_AreStoredPerSecond()
    {
        var machine = new Machine();
        machine.SetFeedrate_mmdmin(600);
        // 600 mm/min divided by 60 gives the stored 10 mm/s.
        Assert.Equal(10, machine.Feedrate_mmds, 12);
        Assert.Equal(600, machine.GetFeedrate_mmdmin(), 12);

        machine.SetSpindleSpeed_rpm(1000);
        // 1000 rpm × 2π / 60 ≈ 104.72 rad/s; reading back in rpm goes through π twice, so it is
        // compared to 9 digits only.
        Assert.Equal(1000 * 2 * Math.PI / 60, machine.Speed_radds, 12);
        Assert.Equal(1000, machine.GetSpindleSpeed_rpm(), 9);
        // One revolution at 1000 rpm takes 60 / 1000 = 0.06 s.
        Assert.Equal(0.06, machine.GetSpindleCyclePeriod_s(), 12);
        Assert.Equal(TimeSpan.FromMilliseconds(60), machine.GetSpindleCyclePeriod());
    }

    [Fact]
    public void StoppedSpindle_HasNoCyclePeriod()
    {
        var machine = new Machine();
        // With speed 0 the period in seconds is infinite, and the TimeSpan overload throws
        // OverflowException instead of returning a span.
        Assert.Equal(double.PositiveInfinity, machine.GetSpindleCyclePeriod_s());
        Assert.Throws<OverflowException>(() => machine.GetSpindleCyclePeriod());
    }

    [Fact]
    public void IsRotating_OnlyForClockwiseAndCounterClockwise()
    {
        Assert.True(SpindleDirection.CW.IsRotating());
        Assert.True(SpindleDirection.CCW.IsRotating());
        Assert.False(SpindleDirection.STOP.IsRotating());
        Assert.False(SpindleDirection.UnDefined.IsRotating());
    }
}
