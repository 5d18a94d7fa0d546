/*
 * Checks that a stylesheet served by TextFileHandler has its #BASEURL# token replaced with the
 * base URL of the current request. A private subclass lets the test call ProcessRequest with a
 * folder and file of its choosing. The CSS lives in a throwaway folder, and the response is
 * written into a StringWriter for comparison.
 */
using System;
using System.IO;
using System.Web;
using Xunit;

namespace Talbenor.Web.UI.Tests.Common
{
    /// <summary>
    /// Stylesheets served through TextFileHandler get "#BASEURL#" replaced by the application's base URL.
    /// </summary>
    public class BaseUrlTests
    {
        private class FileHandler : TextFileHandler
        {
            public void Serve(HttpContext context, string folder, string fileName)
            {
                ProcessRequest(context, folder, fileName, "text/css");
            }
        }

        [Fact]
        public void BaseUrlTokenBecomesTheRequestsBaseUrl()
        {
            // A unique folder name, so runs never share the file.
            string folder = Path.Combine(Path.GetTempPath(), "talbenor-common-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.css"), ".x { background: url(#BASEURL#img/x.png); }");
                StringWriter output = new StringWriter();
                HttpContext context = new HttpContext(new HttpRequest("GetStyles.axd", "http://127.0.0.1:8080/GetStyles.axd", ""), new HttpResponse(output));

                new FileHandler().Serve(context, folder, "a.css");
                // Flush moves buffered response output into the writer before it is read.
                context.Response.Flush();

                // For a request at the application root, the base URL ends in a slash, so
                // '#BASEURL#img/x.png' becomes the host followed by '/img/x.png'.
                Assert.Equal(".x { background: url(http://127.0.0.1:8080/img/x.png); }", output.ToString());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
