/*
 * Holds the brand's fixed texts as compile-time constants: the company, product and licensing
 * service names, the file name of a connection progress library, and the privacy notice about
 * requesting a license code.
 */
namespace Valnenix.BrandConfig.BrandResourceWrapper
{
    /// <summary>
    /// The brand's names and texts.
    /// </summary>
    internal static class BrandResourceWrapper
    {
        /// <summary>
        /// The texts of this brand
        /// </summary>
        internal static class BrandSpecific
        {
            /// <summary>
            /// Brand names and texts
            /// </summary>
            internal static class Texts
            {
                internal const string IDS_BRAND_COMPANY_NAME = "Valnenix";

                internal const string IDS_BRAND_PRODUCT_NAME = "Valnenix PowerControls";

                internal const string IDS_BRAND_LICENSE_SERVICE_NAME = "Valnenix Licensing Service";

                internal const string IDS_BRAND_OAS_CONNECT_PROGRESS_DLL = "Valnenix.ConnectionProgress.dll";

                /// <summary>
                /// The notice names the details sent and the OK and Cancel choices, and the
                /// \r\n\r\n pair splits it into two paragraphs. As const values, these texts are
                /// copied into each place that uses them when that code is compiled.
                /// </summary>
                internal const string IDS_PRIVACY_POLICY_TEXT =
                    "To request a license code, Valnenix PowerControls sends the name, company, e-mail address and " +
                    "country that you enter on the next page to the Valnenix Licensing Service. Valnenix uses these " +
                    "details only to send you the license code and to contact you about your request.\r\n\r\n" +
                    "Click OK to go on to the request form, or Cancel to leave without sending anything.";
            }
        }
    }
}
