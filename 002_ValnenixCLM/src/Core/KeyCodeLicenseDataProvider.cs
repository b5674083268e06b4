using System.Text.RegularExpressions;
using Valnenix.CLM;

namespace Valnenix.OEM.CLM.Core
{
    /// <summary>
    /// A license key code: five groups of five letters or digits joined by dashes. Like a license
    /// file's signature, a code can only be checked with the maker's licensing key, which this
    /// code does not hold, so a well-formed code is NotVerified and never valid here.
    /// </summary>
    internal class KeyCodeLicenseDataProvider : ILicenseDataProvider
    {
        private static readonly Regex KeyCodeForm = new Regex("^[A-Z0-9]{5}(-[A-Z0-9]{5}){4}$");
        private readonly string _keyCode;

        internal KeyCodeLicenseDataProvider(string keyCode, EncryptionDictionary encryptionMap)
        {
            _keyCode = keyCode == null ? "" : keyCode.Trim().ToUpperInvariant();
            EncryptionMap = encryptionMap;
            if (_keyCode.Length == 0)
            {
                Status = LicenseDataProviderState.Missing;
            }
            else
            {
                Status = KeyCodeForm.IsMatch(_keyCode) ? LicenseDataProviderState.NotVerified : LicenseDataProviderState.Malformed;
            }
        }

        public LicenseDataProviderState Status { get; private set; }

        public bool IsHealthy
        {
            get { return Status == LicenseDataProviderState.Valid; }
        }

        public EncryptionDictionary EncryptionMap { get; private set; }

        public string GetValue(string section, string key)
        {
            // A key code carries only the license id.
            return section == "License" && key == "Id" ? _keyCode : null;
        }
    }
}
