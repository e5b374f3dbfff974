/*
 * Holds integer file and line indices and can also return them as a FileLineIndex.
 */
namespace MinoVel.FileLines
{
    public interface IFileLineIndex : IGetFileLineIndex
    {
        int FileIndex { get; }
        int LineIndex { get; }
    }
}
