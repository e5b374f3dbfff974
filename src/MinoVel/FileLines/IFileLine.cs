/*
 * Pairs a file path with one line of text, both exposed read-only.
 */
namespace MinoVel.FileLines
{
    public interface IFileLine
    {
        string FilePath { get; }
        string Line { get; }
    }
}
