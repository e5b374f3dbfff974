/*
 * Adds content-driven updating to cache clearing, so implementers must provide both.
 */
namespace MinoVel
{
    public interface IUpdateByContent : IClearCache
    {
        void UpdateByContent();
    }
}
