/*
 * Supplies CSV title text and CSV row text as two read-only strings.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace MinoVel.CsvUtils
{
    public interface ICsvRowIo
    {
        string CsvTitleText { get; }
        string CsvText { get; }
    }
}
