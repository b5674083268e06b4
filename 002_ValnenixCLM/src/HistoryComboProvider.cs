using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using Valnenix.CLM.Interfaces;
using Valnenix.Controls;
using Valnenix.Diagnostics;

namespace Valnenix.CLM
{
    /// <summary>
    /// Keeps the history of license strings in the registry, one value a string named by its
    /// position ("0" is the most recent), for the license dialog's history combo box.
    /// </summary>
    internal class HistoryComboProvider : IHistoryComboBoxManager, IHistoryComboBoxProvider
    {
        private readonly IRegistryService _registryService;
        private readonly StringCollection _strings = new StringCollection();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="registryService">The registry key that holds the history</param>
        internal HistoryComboProvider(IRegistryService registryService)
        {
            _registryService = registryService;
        }

        /// <summary>
        /// Whether a history entry is the path of a license file
        /// </summary>
        /// <param name="value">The history entry</param>
        internal static bool IsIniFilter(string value)
        {
            return value != null && string.Equals(Path.GetExtension(value.Trim()), ".ini", StringComparison.OrdinalIgnoreCase);
        }

        public StringCollection Strings
        {
            get { return _strings; }
        }

        public void Load()
        {
            Logger.MethodStart("HistoryComboProvider::Load");
            _strings.Clear();
            foreach (string value in ReadStoredValues())
            {
                _strings.Add(value);
            }

            Logger.MethodEnd("HistoryComboProvider::Load", _strings.Count);
        }

        public void Save()
        {
            Logger.MethodStart("HistoryComboProvider::Save", _strings.Count);
            foreach (string name in _registryService.GetValueNames())
            {
                _registryService.DeleteData(name);
            }

            for (int i = 0; i < _strings.Count; i++)
            {
                _registryService.SaveData(i.ToString(CultureInfo.InvariantCulture), _strings[i]);
            }

            Logger.MethodEnd("HistoryComboProvider::Save");
        }

        public void DeleteValues(Predicate<string> filter)
        {
            Logger.MethodStart("HistoryComboProvider::DeleteValues");
            Load();
            List<string> kept = _strings.Cast<string>().Where(value => !filter(value)).ToList();
            if (kept.Count != _strings.Count)
            {
                _strings.Clear();
                _strings.AddRange(kept.ToArray());
                Save();
            }

            Logger.MethodEnd("HistoryComboProvider::DeleteValues", kept.Count);
        }

        private IEnumerable<string> ReadStoredValues()
        {
            List<KeyValuePair<int, string>> values = new List<KeyValuePair<int, string>>();
            foreach (string name in _registryService.GetValueNames())
            {
                int position;
                if (int.TryParse(name, NumberStyles.None, CultureInfo.InvariantCulture, out position))
                {
                    values.Add(new KeyValuePair<int, string>(position, _registryService.ReadData<string>(name)));
                }
            }

            return values.OrderBy(pair => pair.Key).Select(pair => pair.Value);
        }
    }
}
