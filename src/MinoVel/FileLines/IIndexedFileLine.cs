namespace MinoVel.FileLines
{
    /// <summary>
    /// A line of text with the indices of its file and of the line.
    /// </summary>
    public interface IIndexedFileLine
    {
        int FileIndex { get; }
        int LineIndex { get; }
        string Line { get; }
    }
}
