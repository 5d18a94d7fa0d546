/*
 * Checks that label text is turned into the body of a JavaScript string literal, and that resource
 * lookups fall back to a given default. A LabelBase subclass asks for a key that has no resource,
 * so GetText returns the default, escaped.
 */
using System.IO;
using System.Web;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.Controls;
using Xunit;

namespace Talbenor.Web.UI.Tests.Common
{
    /// <summary>
    /// Label texts go into script blocks as JavaScript string literals: they must be escaped, and a
    /// missing resource must give the default text.
    /// </summary>
    public class JavascriptTextTests
    {
        private class TestLabels : LabelBase
        {
            /// <summary>
            /// Only the prefix is overridden; the lookup and escaping come from LabelBase.
            /// </summary>
            public override string ResourcePrefix { get { return "Test_"; } }
        }

        /// <summary>
        /// Single and double quotes and backslashes each gain a backslash, and CR/LF become \r\n.
        /// '&lt;/' becomes '&lt;\/' so the text cannot close the surrounding script block.
        /// </summary>
        [Theory]
        [InlineData("It's", "It\\'s")]
        [InlineData("say \"hi\"", "say \\\"hi\\\"")]
        [InlineData("a\\b", "a\\\\b")]
        [InlineData("line1\r\nline2", "line1\\r\\nline2")]
        [InlineData("x</script><script>alert(1)</script>", "x<\\/script><script>alert(1)<\\/script>")]
        public void LabelTextIsEscapedForAScriptLiteral(string text, string expected)
        {
            Assert.Equal(expected, new TestLabels().GetText("Missing", text));
        }

        [Fact]
        public void MissingResourceGivesTheDefaultInARequest()
        {
            // The lookup runs with a live HttpContext, which is cleared afterwards so it does not
            // reach other tests.
            HttpContext.Current = new HttpContext(new HttpRequest("a.aspx", "http://127.0.0.1/a.aspx", ""), new HttpResponse(new StringWriter()));
            try
            {
                Assert.Equal("Remove", Utilities.GetResourceString("Talbenor.Web.Resources", "No_Such_Key", "Remove"));
                // With no default given, a missing key gives null.
                Assert.Null(Utilities.GetResourceString("Talbenor.Web.Resources", "No_Such_Key"));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
