using System.Collections.Generic;
using System.Xml.Linq;
using MinoVel.Messages;

namespace MinoVel.XmlUtils
{
    /// <summary>
    /// Rebuilds an object from its XML element: the element's name picks the generator.
    /// </summary>
    public class XFactory
    {
        /// <summary>
        /// Rebuilds an object from <paramref name="source"/>; files it names are relative to
        /// <paramref name="baseDirectory"/> and <paramref name="relFile"/>, messages go to
        /// <paramref name="messageKit"/>, and nested elements are rebuilt through
        /// <paramref name="factory"/>.
        /// </summary>
        public delegate object GenerateDelegate(XElement source, string baseDirectory, string relFile, IMessageKit messageKit, XFactory factory);

        public static XFactory Default { get; } = new();

        /// <summary>
        /// Element name to the generator that rebuilds the object from that element.
        /// </summary>
        public Dictionary<string, GenerateDelegate> Generators { get; } = [];
    }
}
