// Stand-in for the maker's localization service: string tables read from CSV files next to the binaries.
using System;
using System.Collections.Generic;
using System.IO;

namespace ElleLia.Core.Architecture.Data
{
    /// <summary>
    /// Reads a table from Localization/TABLE.csv (lines "key,text", '#' starts a comment) once and
    /// answers texts by key.
    /// </summary>
    public static class LocalizationManager
    {
        private static readonly Dictionary<string, Dictionary<string, string>> _tables = new();

        private static string _tablesFolder = Path.Combine(AppContext.BaseDirectory, "Localization");

        /// <summary>
        /// Folder of the table files; setting it forgets the tables already read.
        /// </summary>
        public static string TablesFolder
        {
            get => _tablesFolder;
            set
            {
                _tablesFolder = value;
                _tables.Clear();
            }
        }

        /// <summary>
        /// The text of the key, or the key itself when the table lacks it.
        /// </summary>
        public static string GetLocalizedText(string p_table, string p_key)
        {
            return TryGetLocalizedText(p_table, p_key, out string text) ? text : p_key;
        }

        public static bool TryGetLocalizedText(string p_table, string p_key, out string p_text)
        {
            p_text = null;
            return p_table != null && p_key != null && GetTable(p_table).TryGetValue(p_key, out p_text);
        }

        private static Dictionary<string, string> GetTable(string p_table)
        {
            if (_tables.TryGetValue(p_table, out Dictionary<string, string> table))
            {
                return table;
            }

            table = new Dictionary<string, string>();
            string path = Path.Combine(TablesFolder, p_table + ".csv");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int comma = line.IndexOf(',');
                    if (comma <= 0 || line.StartsWith('#'))
                    {
                        continue;
                    }

                    table[line.Substring(0, comma).Trim()] = line.Substring(comma + 1).Trim().Replace("\\n", "\n");
                }
            }

            _tables[p_table] = table;
            return table;
        }
    }
}
