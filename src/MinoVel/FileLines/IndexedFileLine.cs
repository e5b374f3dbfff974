namespace MinoVel.FileLines
{
    /// <summary>
    /// A line of text with its file's index and path and its zero-based line index.
    /// </summary>
    public class IndexedFileLine : IIndexedFileLine, IFileLine
    {
        public IndexedFileLine(int fileIndex, string filePath, int lineIndex, string line)
        {
            FileIndex = fileIndex;
            FilePath = filePath;
            LineIndex = lineIndex;
            Line = line;
        }

        public int FileIndex { get; }
        public string FilePath { get; }
        public int LineIndex { get; }
        public string Line { get; }
    }
}
