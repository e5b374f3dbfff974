/*
 * Tests the XML helpers: how FileRefSource writes either its data's own element or just its
 * relative file path, when ProjectApiVersion counts as older, and what XmlUtil.TryToDouble
 * accepts.
 */
using System.Xml.Linq;
using MinoVel.XmlUtils;

namespace Tests;

public class XmlTests
{
    private sealed class Doc : IMakeXmlSource
    {
        /// <summary>
        /// Echoes every argument as an attribute, so the tests can see what FileRefSource passes
        /// in.
        /// </summary>
        public XElement MakeXmlSource(string baseDirectory, string relFile, bool exhibitionOnly)
            => new("Doc", new XAttribute("dir", baseDirectory), new XAttribute("file", relFile), new XAttribute("ex", exhibitionOnly));
    }

    [Fact]
    public void FileRefSource_WritesItsDataOrElseItsFileReference()
    {
        var withData = new FileRefSource<Doc>("parts/a.xml", new Doc());
        // With data present, the data's element is written, getting the base directory, the
        // relative file and exhibitionOnly false.
        Assert.Equal("<Doc dir=\"/base\" file=\"parts/a.xml\" ex=\"false\" />", withData.MakeXmlSourceToFileRef("/base").ToString());

        var fileOnly = new FileRefSource<Doc>();
        fileOnly.Set(new FileRefSource<Doc>("parts/b.xml", null));
        // Without data, the element carries only the file path copied over by Set, and a blank
        // path yields null.
        Assert.Equal("parts/b.xml", fileOnly.MakeXmlSourceToFileRef("/base").Value);
        Assert.Null(new FileRefSource<Doc>(" ", null).MakeXmlSourceToFileRef("/base"));
    }

    [Fact]
    public void ProjectApiVersion_IsOlderOnlyThanALaterVersion()
    {
        var v = new ProjectApiVersion(new Version(1, 2));
        Assert.True(v.IsOlderThan(new Version(1, 3)));
        Assert.False(v.IsOlderThan(new Version(1, 2)));
        // A null version on either side never counts as older.
        Assert.False(v.IsOlderThan(null));
        Assert.False(new ProjectApiVersion(null).IsOlderThan(new Version(1, 0)));
    }

    [Fact]
    public void TryToDouble_ReadsXmlNumbersAndRefusesOthers()
    {
        // Surrounding spaces, exponents and -INF are accepted. A comma decimal is refused, leaving
        // NaN, and null is refused too.
        Assert.True(XmlUtil.TryToDouble(" -1.5E2 ", out var v));
        Assert.Equal(-150, v);
        Assert.True(XmlUtil.TryToDouble("-INF", out v));
        Assert.Equal(double.NegativeInfinity, v);
        Assert.False(XmlUtil.TryToDouble("1,5", out v));
        Assert.True(double.IsNaN(v));
        Assert.False(XmlUtil.TryToDouble(null, out _));
    }
}
