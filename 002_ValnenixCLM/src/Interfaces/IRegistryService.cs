using System;
using System.Collections.Generic;

namespace Valnenix.CLM.Interfaces
{
    /// <summary>
    /// Reads and writes the values of one registry key.
    /// </summary>
    internal interface IRegistryService
    {
        /// <summary>
        /// Reads a value; throws when it is missing or of another type
        /// </summary>
        T ReadData<T>(string valueName);

        /// <summary>
        /// Writes a value, creating the key when needed
        /// </summary>
        void SaveData(string valueName, object value);

        /// <summary>
        /// The names of the values of the key; empty when the key does not exist
        /// </summary>
        IList<string> GetValueNames();

        /// <summary>
        /// Deletes a value if it exists
        /// </summary>
        void DeleteData(string valueName);
    }
}
