using System;

namespace MinoVel
{
    /// <summary>
    /// UI text of a type or member for one culture; a member may carry one per culture. Key, when
    /// set, names the text instead of the member's display key.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class CultureTextAttribute : Attribute
    {
        public CultureTextAttribute(string cultureName, string text)
        {
            CultureName = cultureName;
            Text = text;
        }

        public string CultureName { get; }
        public string Text { get; }
        public string Key { get; set; }
    }
}
