/*
 * Represents a zero-based position as file, line and character indices, with a total order and
 * value equality over all three. CompareTo ranks by file, then line, then character, and the
 * relational operators build on it so that null sorts before every non-null position. Equals,
 * GetHashCode and == agree on the same three fields.
 */
using System;

namespace MinoVel.FileLines
{
    public class FileLineCharIndex : IFileLineCharIndex, IComparable<FileLineCharIndex>, IEquatable<FileLineCharIndex>
    {
        private int _FileIndex;
        public int FileIndex { get => _FileIndex; set => _FileIndex = value; }

        private int _LineIndex;
        public int LineIndex { get => _LineIndex; set => _LineIndex = value; }

        private int _CharIndex;
        public int CharIndex { get => _CharIndex; set => _CharIndex = value; }

        public FileLineCharIndex() { }

        public FileLineCharIndex(int fileIndex, int lineIndex, int charIndex)
        {
            this.FileIndex = fileIndex;
            this.LineIndex = lineIndex;
            this.CharIndex = charIndex;
        }

        public FileLineCharIndex(IFileLineCharIndex src)
        {
            this.FileIndex = src.FileIndex;
            this.LineIndex = src.LineIndex;
            this.CharIndex = src.CharIndex;
        }

        /// <summary>
        /// Character index 0 is the first character, so this is the position just before the line's
        /// text.
        /// </summary>
        public static FileLineCharIndex AtLineBegin(int fileIndex, int lineIndex) => new FileLineCharIndex(fileIndex, lineIndex, 0);

        public FileLineIndex GetFileLineIndex() => new FileLineIndex(this.FileIndex, this.LineIndex);

        /// <summary>
        /// The order is lexicographic, so a later file wins whatever the line, e.g. [1, 0, 0] is
        /// greater than [0, 99, 99]. A null other counts as smaller.
        /// </summary>
        public int CompareTo(FileLineCharIndex? other)
        {
            if (other is null) return 1;

            int sub = this.FileIndex.CompareTo(other.FileIndex);
            if (sub != 0) return sub;

            sub = this.LineIndex.CompareTo(other.LineIndex);
            if (sub != 0) return sub;

            return this.CharIndex.CompareTo(other.CharIndex);
        }

        public bool Equals(FileLineCharIndex? other)
        {
            if (other is null) return false;

            return this.FileIndex == other.FileIndex
                && this.LineIndex == other.LineIndex
                && this.CharIndex == other.CharIndex;
        }

        /// <summary>
        /// An object of any other type, or null, casts to null here and so compares unequal.
        /// </summary>
        public override bool Equals(object? obj) => this.Equals(obj as FileLineCharIndex);

        /// <summary>
        /// The hash depends on all three settable fields, so an instance must not be changed while
        /// it is a key in a dictionary or set.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(this.FileIndex, this.LineIndex, this.CharIndex);

        public override string ToString() => $"[{this.FileIndex}, {this.LineIndex}, {this.CharIndex}]";

        /// <summary>
        /// Adds one to each index for display, e.g. [0, 4, 2] becomes [File:1, Line:5, Char:3].
        /// </summary>
        public string ToUserString() => $"[File:{this.FileIndex + 1}, Line:{this.LineIndex + 1}, Char:{this.CharIndex + 1}]";

        public static bool operator ==(FileLineCharIndex? left, FileLineCharIndex? right)
        {
            if (left is null) return right is null;
            return left.Equals(right);
        }

        public static bool operator !=(FileLineCharIndex? left, FileLineCharIndex? right) => !(left == right);

        /// <summary>
        /// A null left is less than any non-null right and not less than null. With a non-null
        /// left, CompareTo treats a null right as smaller.
        /// </summary>
        public static bool operator <(FileLineCharIndex? left, FileLineCharIndex? right)
        {
            if (left is not null) return left.CompareTo(right) < 0;
            return right is not null;
        }

        /// <summary>
        /// A null left is less than or equal to everything, null included.
        /// </summary>
        public static bool operator <=(FileLineCharIndex? left, FileLineCharIndex? right)
        {
            if (left is null) return true;
            return left.CompareTo(right) <= 0;
        }

        public static bool operator >(FileLineCharIndex? left, FileLineCharIndex? right)
        {
            if (left is null) return false;
            return left.CompareTo(right) > 0;
        }

        /// <summary>
        /// Mirrors &lt;, so null is greater than or equal only to null.
        /// </summary>
        public static bool operator >=(FileLineCharIndex? left, FileLineCharIndex? right)
        {
            if (left is not null) return left.CompareTo(right) >= 0;
            return right is null;
        }
    }
}
