using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dorbevo
{
    /// <summary>
    /// The list of folder conversions: source, target, date and message count of each, kept in
    /// history.txt in the application-data folder, one tab-separated entry a line. A new conversion
    /// of the same source replaces its older entry.
    /// </summary>
    internal static class ConversionHistory
    {
        private static string HistoryFile => Path.Combine(AppCore.AppDataFolder, "history.txt");

        public static IEnumerable<string[]> Entries
        {
            get
            {
                if (!File.Exists(HistoryFile))
                    return new List<string[]>();
                return File.ReadAllLines(HistoryFile).Select(line => line.Split('\t')).Where(fields => fields.Length >= 4).ToList();
            }
        }

        public static void Add(string source, string target, DateTime date, int messages)
        {
            List<string[]> entries = Entries.Where(e => !string.Equals(e[0], source, StringComparison.OrdinalIgnoreCase)).ToList();
            entries.Add(new[] { source, target, date.ToString("yyyy-MM-dd HH:mm"), messages.ToString() });
            Write(entries);
        }

        public static void DeleteFromList(string source)
        {
            Write(Entries.Where(e => !string.Equals(e[0], source, StringComparison.OrdinalIgnoreCase)).ToList());
        }

        public static void ClearList()
        {
            Write(new List<string[]>());
        }

        private static void Write(List<string[]> entries)
        {
            File.WriteAllLines(HistoryFile, entries.Select(e => string.Join("\t", e)));
        }
    }
}
