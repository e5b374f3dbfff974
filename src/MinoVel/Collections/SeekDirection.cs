namespace MinoVel.Collections
{
    /// <summary>
    /// Forward stand for input s is floor ceil.
    /// Backward stand for input s is ceil floor.
    /// Free stand for no specific requirement for floor and ceil.
    /// </summary>
    public enum SeekDirection
    {
        /// <summary>
        /// Free is 0, so it is the default with no floor or ceiling order.
        /// </summary>
        Free,
        Forward,
        Backward,
    }
}
