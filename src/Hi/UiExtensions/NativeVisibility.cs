namespace Hi.UiExtensions
{
    /// <summary>
    /// Stored in a byte; Visible is 0, so it is the default.
    /// </summary>
    public enum NativeVisibility : byte
    {
        /// <summary>
        /// <see langword="Visible"/> is <c>VISIBLE</c>
        /// </summary>
        Visible,

        /// <summary>
        /// <see langword="Hidden"/>, but it still occupies space for layouts
        /// </summary>
        Hidden,

        /// <summary>
        /// <see langword="Collapsed"/> and it does not occupy any spaces for layouts
        /// </summary>
        Collapsed,
    }
}
