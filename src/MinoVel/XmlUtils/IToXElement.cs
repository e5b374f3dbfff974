/*
 * Converts the implementing object into a single XElement.
 */
using System.Xml.Linq;

namespace MinoVel.XmlUtils
{
    public interface IToXElement
    {
        XElement ToXElement();
    }
}
