/*
 * Parses an ini-form license file into case-insensitive sections of key/value pairs and grades the
 * result once, in the constructor, as Status. Read returns Missing, Malformed or NotVerified but
 * never Valid, so IsHealthy is false for every instance built here. GetValue still answers from
 * whatever was parsed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnenix.CLM;
using Valnenix.Diagnostics;
using Valnenix.IO;

namespace Valnenix.OEM.CLM.Core
{
    /// <summary>
    /// A license file in ini form: [Section] lines and key=value lines. A well-formed file has a
    /// [License] section with an Id and a Signature. The signature can only be checked with the
    /// maker's licensing key, which this code does not hold, so a well-formed file is NotVerified
    /// and never valid here.
    /// </summary>
    internal class IniFileLicenseDataProvider : ILicenseDataProvider
    {
        /// <summary>
        /// Section names and the keys inside each section match without regard to case. A later
        /// header with the same name replaces the earlier section rather than merging with it.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        internal IniFileLicenseDataProvider(string filePath, EncryptionDictionary encryptionMap)
        {
            Logger.MethodStart("IniFileLicenseDataProvider::IniFileLicenseDataProvider", filePath);
            EncryptionMap = encryptionMap;
            Status = Read(filePath);
            Logger.MethodEnd("IniFileLicenseDataProvider::IniFileLicenseDataProvider", Status);
        }

        public LicenseDataProviderState Status { get; private set; }

        public bool IsHealthy
        {
            get { return Status == LicenseDataProviderState.Valid; }
        }

        public EncryptionDictionary EncryptionMap { get; private set; }

        public string GetValue(string section, string key)
        {
            Dictionary<string, string> values;
            string value;
            return _sections.TryGetValue(section, out values) && values.TryGetValue(key, out value) ? value : null;
        }

        private LicenseDataProviderState Read(string filePath)
        {
            // A null, empty or nonexistent path yields Missing before any read is tried.
            if (string.IsNullOrEmpty(filePath) || !FileUtilities.FileExists(filePath))
            {
                return LicenseDataProviderState.Missing;
            }

            try
            {
                Dictionary<string, string> current = null;
                foreach (string rawLine in File.ReadAllLines(filePath))
                {
                    string line = rawLine.Trim();
                    // Blank lines and lines starting with a semicolon are skipped, so comments
                    // never make a file Malformed.
                    if (line.Length == 0 || line.StartsWith(";", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                    {
                        current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        // The brackets are stripped and the name trimmed, so "[ License ]" becomes
                        // section "License", and the key lines that follow go into it.
                        _sections[line.Substring(1, line.Length - 2).Trim()] = current;
                        continue;
                    }

                    int equals = line.IndexOf('=');
                    // A key line before any header, a line without '=', or a line starting with
                    // '=' makes the whole file Malformed. Sections parsed so far stay in
                    // _sections.
                    if (current == null || equals <= 0)
                    {
                        Logger.Write("License file line is not ini: " + line);
                        return LicenseDataProviderState.Malformed;
                    }

                    // The split is at the first '=', so "Id = A=B" stores key "Id" with value
                    // "A=B". A repeated key keeps its last value.
                    current[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            catch (IOException x)
            {
                // Only I/O and access failures become Malformed; any other exception leaves the
                // constructor.
                Logger.Write("License file unreadable: " + x.Message);
                return LicenseDataProviderState.Malformed;
            }
            catch (UnauthorizedAccessException x)
            {
                Logger.Write("License file unreadable: " + x.Message);
                return LicenseDataProviderState.Malformed;
            }

            // A file that parses but lacks a non-empty Id or Signature in [License] is Malformed.
            if (string.IsNullOrEmpty(GetValue("License", "Id")) || string.IsNullOrEmpty(GetValue("License", "Signature")))
            {
                return LicenseDataProviderState.Malformed;
            }

            return LicenseDataProviderState.NotVerified;
        }
    }
}
