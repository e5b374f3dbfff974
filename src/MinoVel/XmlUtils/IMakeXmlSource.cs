/*
 * Builds an XElement from a base directory and relative file, optionally exhibition only.
 */
using System.Xml.Linq;

namespace MinoVel.XmlUtils
{
    public interface IMakeXmlSource
    {
        XElement MakeXmlSource(string baseDirectory, string relFile, bool exhibitionOnly);
    }
}
