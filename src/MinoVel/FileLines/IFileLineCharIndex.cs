/*
 * Extends the file and line index pair with an integer character index.
 */
namespace MinoVel.FileLines
{
    public interface IFileLineCharIndex : IFileLineIndex
    {
        int CharIndex { get; }
    }
}
