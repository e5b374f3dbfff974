/*
 * Holds a file name with a begin and end date-time and moves it to and from XML. The XElement
 * constructor reads three child elements and MakeXmlSource writes the same three, both through
 * XmlConvert in Unspecified mode, so reading and writing use one mode. Reg puts a generator under
 * XName into a factory, or into XFactory.Default when none is given, and that generator builds
 * instances through the XElement constructor.
 */
using MinoVel.XmlUtils;
using System.Xml;
using System.Xml.Linq;

namespace Hi.Mappings;

public sealed class FileDateTimeSection : IFileTimeSection, IMakeXmlSource
{
    private string _File;
    public string File
    {
        get => _File;
        set => _File = value;
    }

    private DateTime _BeginDateTime;
    public DateTime BeginDateTime
    {
        get => _BeginDateTime;
        set => _BeginDateTime = value;
    }

    private DateTime _EndDateTime;
    public DateTime EndDateTime
    {
        get => _EndDateTime;
        set => _EndDateTime = value;
    }

    public FileDateTimeSection()
    {
    }

    public FileDateTimeSection(string file, DateTime beginDateTime, DateTime endDateTime)
        : this()
    {
        File = file;
        BeginDateTime = beginDateTime;
        EndDateTime = endDateTime;
    }

    public FileDateTimeSection(FileTimecodeDateTimeSection src)
        : this(src.File, src.BeginDateTime, src.EndDateTime)
    {
    }

    public static string XName => Default.FileDateTimeSection;

    public static void Reg(XFactory? factory = default)
    {
        factory ??= XFactory.Default;
        // TryAdd keeps any generator already stored under XName, so a later Reg call does not
        // replace the first one.
        factory.Generators.TryAdd(XName, (source, baseDirectory, relFile, m, g) => new FileDateTimeSection(source));
    }
    public FileDateTimeSection(XElement src)
        : this()
    {
        // If a child element is missing, Element returns null and reading its Value throws.
        File = src.Element(Default.FileName).Value;
        BeginDateTime = XmlConvert.ToDateTime(src.Element(Default.BeginDateTime).Value, XmlDateTimeSerializationMode.Unspecified);
        EndDateTime = XmlConvert.ToDateTime(src.Element(Default.EndDateTime).Value, XmlDateTimeSerializationMode.Unspecified);
    }

    public XElement MakeXmlSource(string baseDirectory, string relFile, bool exhibitionOnly)
    {
        return new XElement(XName,
            new XElement(Default.FileName, File),
            new XElement(Default.BeginDateTime, XmlConvert.ToString(BeginDateTime, XmlDateTimeSerializationMode.Unspecified)),
            new XElement(Default.EndDateTime, XmlConvert.ToString(EndDateTime, XmlDateTimeSerializationMode.Unspecified)));
    }

    public override string ToString()
    {
        // The format has whole seconds only, so fractional seconds never appear in this text.
        return $"{File}{Default.AtMark}{BeginDateTime:yyyy-MM-dd HH:mm:ss}{Default.RangeDash}{EndDateTime:yyyy-MM-dd HH:mm:ss}{Default.CloseParenthesis}";
    }
}
