/*
 * Builds CSV text from plain dictionaries or from objects that expose one, with data rows first
 * and the title line last. Columns follow first-seen key order unless a title prefix is given, and
 * object values are JSON-encoded in title order. The private Row adapts a dictionary, or null, to
 * IGetCsvDictionary.
 */
using MinoVel.CsvUtils;

namespace Tests;

public class CsvTests
{
    private sealed class Row(Dictionary<string, string> values) : IGetCsvDictionary
    {
        public Dictionary<string, string> GetCsvDictionary() => values;
    }

    [Fact]
    public void GetCsvLines_RowsOfDifferentKeys_GiveAlignedRowsThenTheTitle()
    {
        var rows = new[]
        {
            new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" },
            new Dictionary<string, string> { ["c"] = "4", ["b"] = "3" },
        };
        // Keys a and b come from the first row; c is new in the second, so it is appended as a
        // third column, and the second row leaves column a empty, giving ",3,4".
        Assert.Equal(["1,2", ",3,4", "a,b,c"], CsvUtil.GetCsvLines(rows));
    }

    [Fact]
    public void GetCsvLines_PrefixTitlesAndNullRows_KeepPrefixOrderAndDropNulls()
    {
        var rows = new IGetCsvDictionary[] { new Row(new() { ["a"] = "1", ["z"] = "9" }), null, new Row(null) };
        // The given z,a order beats insertion order, and neither the null row nor the row holding
        // a null dictionary adds a line.
        Assert.Equal(["9,1", "z,a"], rows.GetCsvLines(["z", "a"]));
    }

    [Fact]
    public void GetCsvRowText_ObjectValues_AreJsonEncodedInTitleOrder()
    {
        var kit = new CsvOutputKit(["n", "s", "x"]);
        // Strings are quoted and numbers are not, and the absent "x" column is written as an empty
        // quoted string.
        Assert.Equal("2.5,\"q\",\"\"", kit.GetCsvRowText(new Dictionary<string, object> { ["s"] = "q", ["n"] = 2.5 }));
        // NaN is written as a quoted string and null as the bare word null.
        Assert.Equal("1,\"NaN\",null", CsvUtil.GetCsvRowText([1, double.NaN, null]));
        Assert.Null(kit.GetCsvRowText((Dictionary<string, string>)null));
    }

    [Fact]
    public void GetCsvRowText_KeyNotInTheTitle_Throws()
    {
        var kit = new CsvOutputKit();
        // Building the title from a row fixes the columns, so a later key outside it throws and
        // the title stays "a".
        kit.BuildCsvTitleByCsvRow(new Row(new() { ["a"] = "1" }));
        Assert.Throws<KeyNotFoundException>(() => kit.GetCsvRowText(new Dictionary<string, string> { ["b"] = "2" }));
        Assert.Equal("a", kit.GetCsvTitle());
    }
}
