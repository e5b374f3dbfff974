/*
 * Tells whether a path is meant for reading or for writing.
 */
namespace MinoVel.PathUtils
{
    public enum PathAccess
    {
        Read,
        Write,
    }
}
