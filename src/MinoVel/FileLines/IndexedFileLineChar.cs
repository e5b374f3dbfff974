/*
 * Mutable position of a character within a numbered file, carrying the file path alongside
 * zero-based file, line and character indices. It converts its indices to FileLineIndex and
 * FileLineCharIndex and compares by value.
 */
using System;

namespace MinoVel.FileLines;

public class IndexedFileLineChar : IFileLineCharIndex
    , IEquatable<IndexedFileLineChar>
{
    public int FileIndex { get; set; }
    public int LineIndex { get; set; }
    public int CharIndex { get; set; }
    public string FilePath { get; set; }

    public IndexedFileLineChar() { }

    public IndexedFileLineChar(
        int fileIndex,
        string filePath,
        int lineIndex,
        int charIndex
    )
    {
        FileIndex = fileIndex;
        FilePath = filePath;
        LineIndex = lineIndex;
        CharIndex = charIndex;
    }

    public IndexedFileLineChar(
        IndexedFileLineChar src
    )
    {
        FileIndex = src.FileIndex;
        FilePath = src.FilePath;
        LineIndex = src.LineIndex;
        CharIndex = src.CharIndex;
    }

    /// <summary>
    /// Copies file and line from the line object and pairs them with the given character position.
    /// </summary>
    public IndexedFileLineChar(
        IndexedFileLine src,
        int charIndex
    )
    {
        FileIndex = src.FileIndex;
        FilePath = src.FilePath;
        LineIndex = src.LineIndex;
        CharIndex = charIndex;
    }

    public FileLineIndex GetFileLineIndex()
    {
        return new FileLineIndex(FileIndex, LineIndex);
    }

    public FileLineCharIndex ToFileLineCharIndex()
    {
        return new FileLineCharIndex(
            FileIndex,
            LineIndex,
            CharIndex);
    }

    /// <summary>
    /// FilePath takes no part in equality, so two instances with the same indices but different
    /// paths are equal; GetHashCode combines the same three indices to stay consistent with this.
    /// </summary>
    public bool Equals(IndexedFileLineChar? other)
    {
        return other != null
            && FileIndex == other.FileIndex
            && LineIndex == other.LineIndex
            && CharIndex == other.CharIndex;
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as IndexedFileLineChar);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(
            FileIndex,
            LineIndex,
            CharIndex
        );
    }

    public override string ToString()
    {
        return $"({FileIndex},{FilePath},{LineIndex},{CharIndex})";
    }

    public string ToHumanString()
    {
        // Adds one to each index for display: (0,a.txt,4,9) becomes (1,a.txt,5,10).
        return $"({FileIndex + 1},{FilePath},{LineIndex + 1},{CharIndex + 1})";
    }
}
