/*
 * Sends an in-memory PUT request to the icon and watermark upload handlers, then checks the
 * renamed and re-offset records through ConfigurationManager. Put builds the request and context,
 * sets the verb to PUT, runs ProcessRequest and returns the response status code. Each test has
 * its own ConfigDatabase, in the shared collection used by the other store tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Reflection;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin.FileUpload;
using Talbenor.Web.UI.Controls.Admin.Watermarks;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration.Write
{
    /// <summary>
    /// The icon and watermark upload handlers' PUT (rename / re-offset), through ProcessRequest.
    /// </summary>
    [Collection("Configuration database")]
    public class UploadHandlerWriteTests : IDisposable
    {
        /// <summary>
        /// A fresh store for each test instance, released in Dispose.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        private static int Put(IHttpHandler handler, string page, string query)
        {
            // The page name serves as both the request path and the URL path; the query string
            // carries the id and the new values.
            var request = new HttpRequest(page, "http://127.0.0.1/" + page, query);
            // A request made outside a hosted application is a GET; Mono keeps the verb in this field.
            typeof(HttpRequest).GetField("http_method", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(request, "PUT");
            var context = new HttpContext(request, new HttpResponse(new StringWriter()));
            handler.ProcessRequest(context);
            // The status code is the only result the caller sees; the tests expect 200 before
            // checking the store.
            return context.Response.StatusCode;
        }

        [Fact]
        public void PutRenamesAnIconOrAWatermark()
        {
            int icon = ConfigurationManager.AddIcon(new ImageInfo("upload/pin.png", 16, 24, 0, 0, -1) { ImageName = "Pin" });
            int watermark = ConfigurationManager.AddWatermark(new ImageInfo("upload/logo.png", 100, 50, 0, 0, -1) { ImageName = "Logo" });

            // "Red%20pin" decodes to "Red pin". The offsetY of 24 is read back below as OffsetY.
            Assert.Equal(200, Put(new FileUploadHandler(), "imageuploadhandler.axd", $"iconId={icon}&iconName=Red%20pin&offsetX=8&offsetY=24"));
            Assert.Equal(200, Put(new WatermarkUploadHandler(), "watermarkuploadhandler.axd", $"watermarkId={watermark}&watermarkName=Council"));

            ImageInfo stored = ConfigurationManager.GetIcons().Single();
            Assert.Equal("Red pin", stored.ImageName);
            Assert.Equal(24, stored.OffsetY);
            Assert.Equal("Council", ConfigurationManager.GetWatermarks().Single().ImageName);
        }
    }
}
