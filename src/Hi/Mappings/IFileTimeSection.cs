/*
 * An XML source maker that also carries a settable File string.
 */
using MinoVel.XmlUtils;

namespace Hi.Mappings
{
    public interface IFileTimeSection : IMakeXmlSource
    {
        string File { get; set; }
    }
}
