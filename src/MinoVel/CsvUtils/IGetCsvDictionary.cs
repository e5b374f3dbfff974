/*
 * Returns CSV content as a dictionary from string keys to string values.
 */
using System.Collections.Generic;

namespace MinoVel.CsvUtils
{
    public interface IGetCsvDictionary
    {
        Dictionary<string, string> GetCsvDictionary();
    }
}
