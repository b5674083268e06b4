using System.Collections.Generic;
using Valnenix.BrandConfig.BrandResourceWrapper;

namespace Valnenix.CLM.Tokeniser
{
    /// <summary>
    /// Expands the tokens of the tokenised strings into the brand's names.
    /// </summary>
    internal static class Expander
    {
        /// <summary>
        /// Replaces every token, such as %COMPANY%, with its brand value
        /// </summary>
        /// <param name="tokenisedString">A string that may hold tokens</param>
        /// <returns>The string with all known tokens replaced</returns>
        internal static string ExpandTokenisedString(string tokenisedString)
        {
            if (string.IsNullOrEmpty(tokenisedString))
            {
                return tokenisedString;
            }

            Dictionary<string, string> tokens = new Dictionary<string, string>
            {
                { "%COMPANY%", BrandResourceWrapper.BrandSpecific.Texts.IDS_BRAND_COMPANY_NAME },
                { "%PRODUCT%", BrandResourceWrapper.BrandSpecific.Texts.IDS_BRAND_PRODUCT_NAME },
                { "%LICENSE_SERVICE%", BrandResourceWrapper.BrandSpecific.Texts.IDS_BRAND_LICENSE_SERVICE_NAME },
            };

            string result = tokenisedString;
            foreach (KeyValuePair<string, string> token in tokens)
            {
                result = result.Replace(token.Key, token.Value);
            }

            return result;
        }

        /// <summary>
        /// Turns the line breaks written as \n in a string into line feeds
        /// </summary>
        /// <param name="text">The text</param>
        /// <returns>The text with real line feeds</returns>
        internal static string ConvertToLf(string text)
        {
            return text == null ? null : text.Replace("\\n", "\n");
        }
    }
}
