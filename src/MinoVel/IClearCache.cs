/*
 * Lets an object discard its cached data on demand.
 */
namespace MinoVel
{
    public interface IClearCache
    {
        void ClearCache();
    }
}
