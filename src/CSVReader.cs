/*
 * Parses CSV text into one dictionary per data row, keyed by the names in the first line; quoted
 * fields may hold commas and doubled quotes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class CSVReader
{
    private const string LINE_SPLIT_RE_STR = @"\r\n|\n\r|\n|\r";
    /// <summary>
    /// A field is either a quoted run whose inner quotes are doubled or any run of non-commas, and
    /// the lookbehind ties each field to line start or a comma.
    /// </summary>
    private const string MATCH_RE_STR = @"(?<=^|,)(""(?:[^""]|"""")*""|[^,]*)";
    private const string TRIM_AT_MOST_ONE_QOUTE_RE_STR = @"^""|""$";

    public static List<Dictionary<string, string>> Read(string data)
    {
        List<Dictionary<string, string>> res = new List<Dictionary<string, string>>();

        // parse lines
        string[] lines = Regex.Split(data, LINE_SPLIT_RE_STR);

        // no data
        if (lines.Length <= 1) return res;

        Regex r = new Regex(MATCH_RE_STR);
        // The header is split on every comma with no quote handling, and a repeated name keeps the
        // last column's value.
        string[] headers = Regex.Split(lines[0], ","); // parse header
        for (int i = 1; i < lines.Length; i++)
        {
            MatchCollection mc = r.Matches(lines[i]);
            // Blank lines, including one left by a trailing newline, and lines starting with a
            // comma are skipped.
            if (mc.Count == 0 || mc[0].Value == string.Empty) continue;

            // Iterate over lines dictionary of key/value pair 
            Dictionary<string, string> entry = new Dictionary<string, string>();

            for (int j = 0; j < headers.Length && j < mc.Count; j++)
            {
                string capture = mc[j].Value;
                // One outer quote is stripped at each end, so "b,c" becomes b,c, but inner doubled
                // quotes stay doubled; fields past the header count are dropped.
                entry[headers[j]] = Regex.Replace(capture, TRIM_AT_MOST_ONE_QOUTE_RE_STR, string.Empty);
            }

            res.Add(entry);
        }

        return res;
    }
}
