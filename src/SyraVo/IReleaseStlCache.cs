/*
 * Releases a cached Stl and reports the outcome as a bool.
 */
namespace SyraVo
{
    public interface IReleaseStlCache
    {
        bool ReleaseStlCache();
    }
}
