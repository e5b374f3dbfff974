using System.Text;

namespace MinoVel
{
    public static class NameUtil
    {
        /// <summary>
        /// Puts a space before each capital that follows a lower-case letter or a digit, so
        /// "SpacePascalWords" becomes "Space Pascal Words".
        /// </summary>
        public static string SpacePascalWords(string name)
        {
            var b = new StringBuilder(name.Length + 8);
            for (var i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLetterOrDigit(name[i - 1]) && !char.IsUpper(name[i - 1]))
                {
                    b.Append(' ');
                }
                b.Append(name[i]);
            }
            return b.ToString();
        }
    }
}
