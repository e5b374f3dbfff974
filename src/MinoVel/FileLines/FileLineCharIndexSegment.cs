/*
 * Holds a span between two optional positions and answers whether it covers any text and whether
 * it crosses a line or file boundary. Equality compares both ends by value.
 */
using System;

namespace MinoVel.FileLines
{
    public class FileLineCharIndexSegment : IEquatable<FileLineCharIndexSegment>
    {
        private FileLineCharIndex? _Begin;
        public FileLineCharIndex? Begin { get => _Begin; set => _Begin = value; }

        private FileLineCharIndex? _End;
        public FileLineCharIndex? End { get => _End; set => _End = value; }

        public FileLineCharIndexSegment() { }

        public FileLineCharIndexSegment(FileLineCharIndex? begin, FileLineCharIndex? end)
        {
            this.Begin = begin;
            this.End = end;
        }

        /// <summary>
        /// Spans a whole line from character 0 to its length. A null line gives an empty span at
        /// the line start.
        /// </summary>
        public FileLineCharIndexSegment(IIndexedFileLine indexedFileLine)
            : this(
                FileLineCharIndex.AtLineBegin(indexedFileLine.FileIndex, indexedFileLine.LineIndex),
                new FileLineCharIndex(indexedFileLine.FileIndex, indexedFileLine.LineIndex, indexedFileLine.Line?.Length ?? 0))
        { }

        /// <summary>
        /// Copies each non-null end into a new position, so later edits to this segment's ends
        /// leave the source untouched.
        /// </summary>
        public FileLineCharIndexSegment(FileLineCharIndexSegment src)
        {
            this.Begin = src.Begin != null ? new FileLineCharIndex(src.Begin) : null;
            this.End = src.End != null ? new FileLineCharIndex(src.End) : null;
        }

        /// <summary>
        /// False when either end is missing or End is not strictly after Begin, so a zero-width
        /// span such as [0, 2, 5] - [0, 2, 5] has none.
        /// </summary>
        public bool Any() => this.Begin != null && this.End != null && this.End > this.Begin;

        /// <summary>
        /// Compares only file and line, not their order, so a reversed span over two lines still
        /// counts.
        /// </summary>
        public bool IsMultiLine => this.Begin != null && this.End != null && (this.Begin.FileIndex != this.End.FileIndex || this.Begin.LineIndex != this.End.LineIndex);

        public bool Equals(FileLineCharIndexSegment? other)
        {
            if (other == null) return false;

            return object.Equals(this.Begin, other.Begin)
                && object.Equals(this.End, other.End);
        }

        public override bool Equals(object? obj) => this.Equals(obj as FileLineCharIndexSegment);

        public override int GetHashCode() => HashCode.Combine(this.Begin, this.End);

        public override string ToString() => $"[{this.Begin} - {this.End}]";
    }
}
