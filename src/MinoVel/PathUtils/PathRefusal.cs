/*
 * Lists why a path was refused; None, the zero default, means permitted.
 */
namespace MinoVel.PathUtils
{
    public enum PathRefusal
    {
        None,
        NoBaseDirectory,
        NotAPath,
        OutsideRoots,
        LinkLeavesRoots,
        HardLinkOutsideRoots,
        Unresolvable,
        ReadOnlyRoot,
    }
}
