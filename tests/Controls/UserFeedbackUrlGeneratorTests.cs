using System;
using System.Linq;

using Valnenix.Controls;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class UserFeedbackUrlGeneratorTests
    {
        [Fact]
        public void TheRootsQueryIsKeptOverwrittenAndNonAsciiIsStripped()
        {
            Uri url = UserFeedbackUrlGenerator.GenerateUrl("http://localhost/feedback?lang=en&version=0", "Wörd Tool", "2.1β", UserFeedbackUrlGenerator.OperationId.PCSQLErrorPlayingLogs);

            var query = url.Query.TrimStart('?').Split('&').ToDictionary(p => p.Split('=')[0], p => Uri.UnescapeDataString(p.Split('=')[1]).Replace('+', ' '));
            Assert.Equal("/feedback", url.AbsolutePath);
            Assert.Equal("en", query["lang"]);
            Assert.Equal("2.1", query["version"]);
            Assert.Equal("Wrd Tool", query["application"]);
            Assert.Equal("201", query["operationId"]);
            Assert.Equal(4, query.Count);
        }

        [Fact]
        public void TheDefaultOperationIsRejected()
        {
            Assert.Throws<InvalidOperationException>(() => UserFeedbackUrlGenerator.GenerateUrl("http://localhost/", "App", "1", UserFeedbackUrlGenerator.OperationId.Default));
        }
    }
}
