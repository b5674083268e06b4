/*
 * Tests UserFeedbackUrlGenerator.GenerateUrl by running each call in a throwaway AppDomain. The
 * arguments go in and the URL comes out through domain data, and the domain is unloaded after the
 * call. One test checks how the root's query merges with the generated values; the other checks
 * that the default operation throws.
 */
using System;
using System.Linq;

using Valnenix.Controls;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class UserFeedbackUrlGeneratorTests
    {
        /// <summary>
        /// Under Mono, System.Web's HttpUtility switches its app domain to the web configuration,
        /// after which appSettings read empty for the tests that follow; so the generator runs in a
        /// domain of its own.
        /// </summary>
        static Uri Generate(string root, string application, string version, UserFeedbackUrlGenerator.OperationId operation)
        {
            // The new domain copies the current domain's setup, so it loads the same assemblies
            // and configuration.
            AppDomain domain = AppDomain.CreateDomain("feedback", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("arguments", new object[] { root, application, version, operation });
                // DoCallBack runs the static method inside the new domain. An exception thrown
                // there reaches this caller, which the rejection test relies on.
                domain.DoCallBack(GenerateInThisDomain);
                return (Uri)domain.GetData("url");
            }
            finally
            {
                // Unloading sits in finally, so the domain is removed even when the generator
                // throws.
                AppDomain.Unload(domain);
            }
        }

        static void GenerateInThisDomain()
        {
            object[] arguments = (object[])AppDomain.CurrentDomain.GetData("arguments");
            AppDomain.CurrentDomain.SetData("url", UserFeedbackUrlGenerator.GenerateUrl((string)arguments[0], (string)arguments[1], (string)arguments[2], (UserFeedbackUrlGenerator.OperationId)arguments[3]));
        }

        [Fact]
        public void TheRootsQueryIsKeptOverwrittenAndNonAsciiIsStripped()
        {
            Uri url = Generate("http://localhost/feedback?lang=en&version=0", "Wörd Tool", "2.1β", UserFeedbackUrlGenerator.OperationId.PCSQLErrorPlayingLogs);

            // Splits the query into name/value pairs, unescapes each value and turns + back into
            // spaces, so the values compare as plain text.
            var query = url.Query.TrimStart('?').Split('&').ToDictionary(p => p.Split('=')[0], p => Uri.UnescapeDataString(p.Split('=')[1]).Replace('+', ' '));
            Assert.Equal("/feedback", url.AbsolutePath);
            Assert.Equal("en", query["lang"]);
            // The root's version of 0 is replaced by the given version, with the non-ASCII β
            // dropped; lang from the root stays.
            Assert.Equal("2.1", query["version"]);
            Assert.Equal("Wrd Tool", query["application"]);
            Assert.Equal("201", query["operationId"]);
            // Four pairs means lang from the root plus version, application and operationId, and
            // nothing else added.
            Assert.Equal(4, query.Count);
        }

        [Fact]
        public void TheDefaultOperationIsRejected()
        {
            Assert.Throws<InvalidOperationException>(() => Generate("http://localhost/", "App", "1", UserFeedbackUrlGenerator.OperationId.Default));
        }
    }
}
