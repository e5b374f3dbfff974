namespace MinoVel.ParallelBulkUtils
{
    /// <summary>
    /// Texts of the exceptions SegmentedReadUtil throws.
    /// </summary>
    internal static class ExceptionMessages
    {
        public const string SegmentSizeMustBePositive = "Segment size must be positive.";
        public const string IndexCannotBeNegative = "Index cannot be negative.";
    }
}
