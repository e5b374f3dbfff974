using System;

namespace MinoVel
{
    /// <summary>
    /// Defines the shared convention used to mark shipped built-in file and folder resources that
    /// should be refreshed from shipped defaults when newer than the local copy. Readers may strip
    /// the marker before reading from disk so callers keep using the original file or folder name.
    /// </summary>
    public static class ResourceDefaultMarker
    {
        /// <summary>
        /// The marker token shared by built-in file and folder resources.
        /// </summary>
        public const string Token = ".default";

        /// <summary>
        /// Returns <see langword="true"/> when the file name carries the shipped-default marker.
        /// </summary>
        public static bool IsMarkedFileName(string fileName)
        {
            // File names may carry the marker anywhere, for example "part.default.json", so this
            // tests containment rather than a suffix; a null name yields false.
            return fileName?.Contains(Token, StringComparison.Ordinal) == true;
        }

        /// <summary>
        /// Returns <see langword="true"/> when the folder name carries the shipped-default marker.
        /// </summary>
        public static bool IsMarkedFolderName(string folderName)
        {
            // Folders are marked only by a trailing token, so "tools.default" matches but
            // "tools.default.bak" does not.
            return folderName?.EndsWith(Token, StringComparison.Ordinal) == true;
        }

        /// <summary>
        /// Removes the marker from the file name so file APIs point at the target file.
        /// </summary>
        public static string StripFileName(string fileName)
        {
            if (fileName == null)
            {
                return null;
            }

            // Only the last occurrence is removed: "a.default.default.txt" becomes
            // "a.default.txt".
            int index = fileName.LastIndexOf(Token, StringComparison.Ordinal);
            return index < 0 ? fileName : fileName.Remove(index, Token.Length);
        }

        /// <summary>
        /// Removes the marker from the folder name so directory APIs point at the target folder.
        /// </summary>
        public static string StripFolderName(string folderName)
        {
            // Unmarked and null names pass through unchanged, so callers can strip
            // unconditionally.
            if (folderName == null || !folderName.EndsWith(Token, StringComparison.Ordinal))
            {
                return folderName;
            }

            return folderName.Substring(0, folderName.Length - Token.Length);
        }
    }
}
