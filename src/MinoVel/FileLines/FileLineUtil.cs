/*
 * Extension helpers that turn zero-based file and line indices into one-based numbers and order
 * positions by file, then line.
 */
using System;

namespace MinoVel.FileLines
{
    public static class FileLineUtil
    {
        public static int GetFileNo(this IFileLineIndex src)
        {
            return src.FileIndex + 1;
        }

        public static int GetLineNo(this IFileLineIndex src)
        {
            return src.LineIndex + 1;
        }

        /// <summary>
        /// Looks at no character index, so two positions on one line compare as 0.
        /// </summary>
        public static int CompareFileLine(this IFileLineIndex a, IFileLineIndex b)
        {
            int sub = a.FileIndex.CompareTo(b.FileIndex);

            if (sub == 0)
                return a.LineIndex.CompareTo(b.LineIndex);

            return sub;
        }
    }
}
