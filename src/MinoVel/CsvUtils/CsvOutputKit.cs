/*
 * Builds CSV text from dictionary rows keyed by column name, growing one shared column layout as
 * rows reveal new names. The title list, title set and name-to-index map stay in step, and a name
 * gets the next index when first seen. BuildCsvTitleByCsvRow must see a row before GetCsvRowText
 * formats it, since a key missing from the map throws from the index lookup.
 */
using System.Collections.Generic;
using System.Linq;

namespace MinoVel.CsvUtils;

public class CsvOutputKit
{
    public CsvOutputKit(List<string> prefixTitleList = null)
    {
        if (prefixTitleList != null)
        {
            CsvTitleList = new List<string>(prefixTitleList);
            CsvTitleSet = new HashSet<string>(prefixTitleList);
            for (var i = 0; i < CsvTitleList!.Count; i++)
            {
                // With duplicate prefix titles the list keeps each copy while the map points at
                // the last position of that name.
                _CsvColNameToIndex[CsvTitleList[i]] = i;
            }
        }
        else
        {
            CsvTitleList = [];
            CsvTitleSet = [];
        }
    }

    private HashSet<string>? CsvTitleSet;
    private List<string>? CsvTitleList;
    private Dictionary<string, int> _CsvColNameToIndex = [];

    public void BuildCsvTitleByCsvRow(
        Dictionary<string, string> row
    )
    {
        if (row == null) { return; }
        foreach (var kv in row)
        {
            if (CsvTitleSet!.Add(kv.Key))
            {
                CsvTitleList!.Add(kv.Key);
                _CsvColNameToIndex.Add(kv.Key, CsvTitleList.Count - 1);
            }
        }
    }

    public void BuildCsvTitleByCsvRow(
        IGetCsvDictionary row
    )
    {
        BuildCsvTitleByCsvRow(row?.GetCsvDictionary());
    }

    public string GetCsvRowText(
        Dictionary<string, string> row
    )
    {
        if (row == null) { return null; }
        // Columns the row lacks stay empty: under titles A,B a row holding only B=x gives ",x".
        var cols = new string[CsvTitleList!.Count];
        for (var i = 0; i < CsvTitleList!.Count; ++i)
        {
            cols[i] = "";
        }
        foreach (var (k, v) in row)
        {
            var index = _CsvColNameToIndex[k];
            cols![index] = v;
        }
        return string.Join(",", cols);
    }

    public string GetCsvRowText(
        Dictionary<string, object> row
    )
    {
        if (row == null) { return null; }
        var cols = new object[CsvTitleList!.Count];
        for (var i = 0; i < CsvTitleList!.Count; ++i)
        {
            cols[i] = "";
        }
        foreach (var (k, v) in row)
        {
            var index = _CsvColNameToIndex[k];
            cols![index] = v;
        }
        // Unlike the string overload, values go through CsvUtil, which writes each one as a JSON
        // literal.
        return CsvUtil.GetCsvRowText(cols);
    }

    public string GetCsvRowText(
        IGetCsvDictionary row
    )
    {
        return GetCsvRowText(row?.GetCsvDictionary());
    }

    public string GetCsvTitle()
    {
        return string.Join(",", CsvTitleList!);
    }
}
