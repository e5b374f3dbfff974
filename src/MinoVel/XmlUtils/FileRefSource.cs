/*
 * Pairs a source file path with optional data and turns the pair into an XML element. When data
 * exists, the data builds the element from the base directory and the path, with a false flag.
 * Without data, only the path is written.
 */
using System.Xml.Linq;

namespace MinoVel.XmlUtils;

public class FileRefSource<T> : ISourceFile
    where T : class, IMakeXmlSource
{
    private string _sourceFile;
    private T _data;


    public string SourceFile
    {
        get => _sourceFile;
        set => _sourceFile = value;
    }

    public T Data
    {
        get => _data;
        set => _data = value;
    }


    public FileRefSource()
    {
    }

    public FileRefSource(string file, T data)
    {
        SourceFile = file;
        Data = data;
    }

    public void Set(FileRefSource<T> src)
    {
        // T is a class, so this instance and src now share the same Data object.
        SourceFile = src.SourceFile;
        Data = src.Data;
    }

    public XElement MakeXmlSourceToFileRef(string baseDirectory)
    {
        // Returns null when there is no data and the path is blank, so callers must check for
        // null.
        if (Data == null)
        {
            if (!string.IsNullOrWhiteSpace(SourceFile))
            {
                return new XElement(ml.pu.bl(), SourceFile);
            }

            return null;
        }

        return Data.MakeXmlSource(baseDirectory, SourceFile, false);
    }
}
