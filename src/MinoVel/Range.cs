namespace MinoVel
{
    /// <summary>
    /// Closed range from min to max; searches that find nothing return null instead of a range.
    /// </summary>
    public class Range<T>
    {
        public T min;
        public T max;

        public Range(T min, T max)
        {
            this.min = min;
            this.max = max;
        }

        public T Min { get => min; set => min = value; }
        public T Max { get => max; set => max = value; }
    }
}
