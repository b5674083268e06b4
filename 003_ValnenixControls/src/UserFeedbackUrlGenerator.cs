using System;
using System.Text;
using System.Web;

namespace Valnenix.Controls
{
    /// <summary>
    /// Helper class for generating the URL that displays when a user clicks to provide feedback
    /// about an unexpected error.  URL can track application, version, and the operation that failed.
    /// Operations IDs are grouped according to application:
    ///    PCSP - cross and side-by-side (100-199)
    ///    PCSQL - log playback (200-299)
    ///    PCEX - internal copier (300-399)
    ///    PCEW - external Expert Web (400-499)
    /// 
    /// </summary>
    public class UserFeedbackUrlGenerator
    {
        public static Uri GenerateUrl(string urlRoot, string applicationName, string applicationVersion, OperationId operationId)
        {
            // Default (0) marks an operation id that was never set and is always rejected.
            if (operationId == OperationId.Default)
            {
                throw new InvalidOperationException("OperationId must be initialized!");
            }

            UriBuilder uriBuilder = new UriBuilder(urlRoot);
            // Query parameters already in urlRoot are kept. The three set below overwrite any
            // existing keys with the same names.
            var existingParameters = HttpUtility.ParseQueryString(uriBuilder.Query);

            applicationName = StripNonAsciiCharacters(applicationName);
            applicationVersion = StripNonAsciiCharacters(applicationVersion);

            existingParameters["application"] = applicationName;
            existingParameters["version"] = applicationVersion;
            // The numeric value is sent, so enum values must not be renumbered. For example,
            // PCSQLErrorPlayingLogs is sent as operationId=201.
            existingParameters["operationId"] = ((int)operationId).ToString();

            // ToString URL-encodes the collection, so for example "?x=1" becomes
            // "x=1&application=App&version=1.0&operationId=100".
            uriBuilder.Query = existingParameters.ToString();

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Certain third-party libraries (including Excel and older Word interop) return non-ascii
        /// characters as part of their error strings. These characters are disallowed by UriBuilder,
        /// therefore they are stripped as part of the application version and application name.
        /// </summary>
        /// <param name="input">input string to be modified</param>
        /// <returns>string without non-Ascii characters; original string if passed in null</returns>
        private static string StripNonAsciiCharacters(string input)
        {
            if (input == null)
            {
                return input;
            }

            // The ASCII encoder uses an empty replacement string, so any non-ASCII character is
            // dropped rather than substituted. For example, "Wörd" becomes "Wrd".
            return Encoding.ASCII.GetString(
                Encoding.Convert(
                    Encoding.UTF8,
                    Encoding.GetEncoding(
                        Encoding.ASCII.EncodingName,
                        new EncoderReplacementFallback(string.Empty),
                        new DecoderExceptionFallback()
                        ),
                    Encoding.UTF8.GetBytes(input)));
        }

        public enum OperationId
        {
            Default = 0,
            PCSPAboutBox = 100,
            PCSPCannotCopyOldTo2016 = 101,
            PCSPCannotCopySiteToSiteCollection = 102,
            PCSPCannotCopyNonSiteCollectionToRoot = 103,
            PCSPCannotCopyOldTo2019 = 104,
            PCSPCannotCopyOldToSubscription = 105,
            PCSQLAboutBox = 200,
            PCSQLErrorPlayingLogs = 201,
            PCSQLUnplayWarning = 202,
            PCEXAboutBox = 300,
            PCEWAboutBox = 400,
        }
    }
}
