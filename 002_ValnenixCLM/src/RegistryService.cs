using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Valnenix.CLM.Interfaces;
using Valnenix.Diagnostics;

namespace Valnenix.CLM
{
    /// <summary>
    /// Reads and writes the values of one registry key.
    /// </summary>
    internal class RegistryService : IRegistryService
    {
        private readonly string _keyPath;
        private readonly RegistryKey _hive;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="keyPath">Path of the key below the hive</param>
        /// <param name="hive">The registry hive</param>
        internal RegistryService(string keyPath, RegistryKey hive)
        {
            _keyPath = keyPath;
            _hive = hive;
        }

        public T ReadData<T>(string valueName)
        {
            Logger.MethodStart("RegistryService::ReadData", _keyPath, valueName);
            using (RegistryKey key = _hive.OpenSubKey(_keyPath))
            {
                if (key == null)
                {
                    throw new InvalidOperationException("Registry key not found: " + _keyPath);
                }

                object value = key.GetValue(valueName);
                if (value == null)
                {
                    throw new InvalidOperationException("Registry value not found: " + _keyPath + "\\" + valueName);
                }

                if (!(value is T))
                {
                    throw new InvalidCastException("Registry value " + _keyPath + "\\" + valueName + " is not of type " + typeof(T).Name);
                }

                Logger.MethodEnd("RegistryService::ReadData", value);
                return (T)value;
            }
        }

        public void SaveData(string valueName, object value)
        {
            Logger.MethodStart("RegistryService::SaveData", _keyPath, valueName, value);
            using (RegistryKey key = _hive.CreateSubKey(_keyPath))
            {
                key.SetValue(valueName, value);
            }

            Logger.MethodEnd("RegistryService::SaveData");
        }

        public IList<string> GetValueNames()
        {
            using (RegistryKey key = _hive.OpenSubKey(_keyPath))
            {
                return key == null ? new List<string>() : new List<string>(key.GetValueNames());
            }
        }

        public void DeleteData(string valueName)
        {
            Logger.MethodStart("RegistryService::DeleteData", _keyPath, valueName);
            using (RegistryKey key = _hive.OpenSubKey(_keyPath, true))
            {
                if (key != null)
                {
                    key.DeleteValue(valueName, false);
                }
            }

            Logger.MethodEnd("RegistryService::DeleteData");
        }
    }
}
