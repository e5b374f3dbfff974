/*
 * Picks whether a search targets the floor or the ceiling value.
 */
namespace MinoVel.Collections
{
    public enum SearchTargetMode
    {
        Floor, Ceil
    }
}
