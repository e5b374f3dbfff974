/*
 * Turns rows into CSV lines, either from object arrays or from dictionaries passed through
 * CsvOutputKit. GetCsvLines returns one line per row as it goes and the title line last, because
 * the column set is complete only after every row has been seen; earlier rows can therefore have
 * fewer fields than later ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System;
using System.IO;
using System.Threading.Tasks;

namespace MinoVel.CsvUtils;

public static class CsvUtil
{
    public static string GetCsvRowText(
        object[] objs
    )
    {
        var array = new JsonArray();
        foreach (var o in objs)
        {
            array.Add(o);
        }
        var s = array.ToJsonString(
            new JsonSerializerOptions() {
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                TypeInfoResolver = JsonSerializerOptions.Default.TypeInfoResolver,
            }
        );
        // Strips the array brackets, so objects "a", 1 and null become "a",1,null; strings keep
        // JSON quoting and escapes, and an empty array gives an empty string.
        return s[1..^1];
    }

    private static async Task Save<TCsvRowIo>(
        this IEnumerable<TCsvRowIo> rows,
        string path
    )
        where TCsvRowIo : ICsvRowIo
    {
        using var f = File.Create(path);
        using var w = new StreamWriter(f);
        var enumerator = rows.GetEnumerator();
        // The title is taken from the first row alone; with no rows the file is created but left
        // empty.
        if (enumerator.MoveNext())
        {
            await w.WriteLineAsync(enumerator.Current.CsvTitleText);
            await w.WriteLineAsync(enumerator.Current.CsvText);
        }
        while (enumerator.MoveNext())
        {
            await w.WriteLineAsync(enumerator.Current.CsvText);
        }
    }

    public static IEnumerable<string> GetCsvLines(
        IEnumerable<Dictionary<string, string>> rows,
        List<string> prefixTitleList = null
    )
    {
        var csvKit = new CsvOutputKit(prefixTitleList);
        foreach (var r in rows)
        {
            csvKit.BuildCsvTitleByCsvRow(r);
            yield return csvKit.GetCsvRowText(r);
        }
        yield return csvKit.GetCsvTitle();
    }

    public static IEnumerable<string> GetCsvLines(
        this IEnumerable<IGetCsvDictionary> rows,
        List<string> prefixTitleList = null
    )
    {
        return GetCsvLines(
            rows.Select(
                x =>
                {
                    if (x == null) { return null; }
                    else { return x.GetCsvDictionary(); }
                }
            )
            .Where(x => x != null),
            prefixTitleList);
    }
}
