// Stand-in for Unity Localization: a string looked up by table and entry.
using System;
using ElleLia.Core.Architecture.Data;

namespace UnityEngine.Localization
{
    /// <summary>
    /// A table and entry; reads the text from the string tables, or gives the entry itself when no
    /// table has it.
    /// </summary>
    [Serializable]
    public class LocalizedString
    {
        [SerializeField] private string _table;
        [SerializeField] private string _entry;

        public LocalizedString()
        {
        }

        public LocalizedString(string p_table, string p_entry)
        {
            _table = p_table;
            _entry = p_entry;
        }

        public string TableReference => _table;
        public string TableEntryReference => _entry;

        public string GetLocalizedString()
        {
            return LocalizationManager.TryGetLocalizedText(_table, _entry, out string text) ? text : _entry;
        }

        public override string ToString() => GetLocalizedString();
    }
}
