/*
 * Pairs a timecode with a double value; ToString prints them as a vector of total seconds and
 * value. The operators act on both parts at once: (1 s, 2) + (0.5 s, 1) gives (1.5 s, 3), and (1
 * s, 2) * 3 gives (3 s, 6).
 */
namespace Hi.Physics
{
    public class TimeValue : ITimecoded
    {
        public TimeValue(TimeSpan time_s, double value)
        {
            Timecode = time_s;
            this.value = value;
        }

        public double value;
        TimeSpan timecode;
        public TimeSpan Timecode { get => timecode; set => timecode = value; }

        public override string ToString()
        {
            return new SyraVo.vec2d_t(Timecode.TotalSeconds, value).ToString();
        }

        public string ToString(string format)
        {
            return new SyraVo.vec2d_t(Timecode.TotalSeconds, value).ToString(format);
        }

        public static TimeValue operator +(TimeValue a, TimeValue b) => new (a.Timecode + b.Timecode, a.value + b.value);

        public static TimeValue operator *(TimeValue a, double scale) => new(a.Timecode * scale, a.value * scale);
    }
}
