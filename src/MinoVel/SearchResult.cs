/*
 * Search outcomes given distinct bit values 1, 2, 4 and 8, with no Flags attribute.
 */
namespace MinoVel
{
    public enum SearchResult
    {
        NotExisted = 1,
        CriticalFound = 2,
        FoundFloor = 4,
        FoundCeil = 8,
    }
}
