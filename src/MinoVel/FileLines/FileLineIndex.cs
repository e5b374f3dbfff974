namespace MinoVel.FileLines
{
    /// <summary>
    /// A zero-based position of a line, given by file and line index.
    /// </summary>
    public class FileLineIndex : IFileLineIndex
    {
        public FileLineIndex(int fileIndex, int lineIndex)
        {
            FileIndex = fileIndex;
            LineIndex = lineIndex;
        }

        public int FileIndex { get; }
        public int LineIndex { get; }

        public FileLineIndex GetFileLineIndex() => this;
    }
}
