/*
 * Exercises WatermarkUploadHandler through HandlerRequest, which builds a request with a method,
 * query, form fields and files, runs the handler, and exposes the response text and bytes. Covered
 * are upload, list, download and delete, plus requests that must leave both the store and the
 * folder unchanged. Each test names its files with a random prefix, so Dispose deletes only its
 * own files from the Uploads folder under the base directory before releasing the per-test
 * database. A last test renders the manage control and checks its table and script.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin.Watermarks;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Layers
{
    /// <summary>
    /// Watermark images uploaded, listed, downloaded and deleted through watermarkuploadhandler.axd, with
    /// the files kept under the configured UploadHandler.StorageRoot (~/Uploads/ in the shipped schema).
    /// </summary>
    [Collection("Configuration database")]
    public class WatermarkJobTests : IDisposable
    {
        /// <summary>
        /// All requests name this path. The handler itself is passed to Run.
        /// </summary>
        private const string Page = "watermarkuploadhandler.axd";
        private readonly ConfigDatabase m_db = new ConfigDatabase();
        /// <summary>
        /// Eight hex characters of a new Guid make every file name unique to this test instance.
        /// </summary>
        private readonly string m_name = "wm-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string m_folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Uploads");

        public void Dispose()
        {
            // The folder may not exist if nothing was uploaded, and the empty array avoids
            // GetFiles throwing then. The prefix pattern also catches the "-small" file.
            foreach (string file in Directory.Exists(m_folder) ? Directory.GetFiles(m_folder, m_name + "*") : new string[0])
            {
                // Written in full because this class declares its own File method.
                System.IO.File.Delete(file);
            }
            m_db.Dispose();
        }

        /// <summary>
        /// Returns a blank PNG of the given size, so the sizes the handler reports can be checked
        /// against known numbers.
        /// </summary>
        private static byte[] Png(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Pairs a file name with its bytes, in the form HandlerRequest takes files.
        /// </summary>
        private static KeyValuePair<string, byte[]> File(string name, byte[] content)
        {
            return new KeyValuePair<string, byte[]>(name, content);
        }

        [Fact]
        public void AnUploadedWatermarkIsListedDownloadedAndDeleted()
        {
            byte[] png = Png(40, 20);
            // Two files go in one POST with a URL-encoded watermarkName field. The Accept header
            // is set to JSON, and the next line checks that the response content type is JSON.
            var post = new HandlerRequest("POST", Page, "watermarkName=Council%20logo", File(m_name + ".png", png), File(m_name + "-small.png", Png(8, 8))).With("Accept", "application/json");
            HttpContext posted = post.Run(new WatermarkUploadHandler());

            Assert.Equal("application/json", posted.Response.ContentType);
            var added = new JavaScriptSerializer().Deserialize<WatermarkStatus[]>(post.ResponseText);
            Assert.Equal(2, added.Length);
            Assert.EndsWith("Uploads/" + m_name + ".png", added[0].url);
            // The reported sizes follow the upload order: 40×20 for the first file, then 8×8 for
            // the small one.
            Assert.Equal(new[] { 40, 20, 8, 8 }, new[] { added[0].width, added[0].height, added[1].width, added[1].height });
            Assert.True(System.IO.File.Exists(Path.Combine(m_folder, m_name + ".png")));

            var list = new HandlerRequest("GET", Page, "");
            list.Run(new WatermarkUploadHandler());
            // The list can hold other entries, so the new watermark is found by the id the upload
            // returned.
            WatermarkStatus listed = new JavaScriptSerializer().Deserialize<WatermarkStatusResult>(list.ResponseText).files.Single(f => f.id == added[0].id);
            Assert.Equal("Council logo", listed.name);
            // The thumbnail link carries the watermark URL escaped as a query value.
            Assert.Equal("thumbnailhandler.axd?f=" + Uri.EscapeDataString(added[0].url), listed.thumbnailUrl);

            var download = new HandlerRequest("GET", Page, "f=" + m_name + ".png");
            Assert.Equal("application/octet-stream", download.Run(new WatermarkUploadHandler()).Response.ContentType);
            Assert.Equal(png, download.ResponseBytes);

            // The DELETE reuses the query part of the listed deleteUrl, just as a client would.
            var delete = new HandlerRequest("DELETE", Page, listed.deleteUrl.Split('?')[1]);
            Assert.Equal(200, delete.Run(new WatermarkUploadHandler()).Response.StatusCode);
            Assert.Contains("\"succeeded\":true", delete.ResponseText);
            Assert.False(System.IO.File.Exists(Path.Combine(m_folder, m_name + ".png")));
            Assert.DoesNotContain(ConfigurationManager.GetWatermarks(), w => w.id == added[0].id);
        }

        [Fact]
        public void BadRequestsLeaveTheStoreAndTheFilesAlone()
        {
            string outside = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_name + ".png");
            System.IO.File.WriteAllBytes(outside, Png(4, 4));
            // Stores a watermark row whose file name matches a file outside Uploads. The later
            // delete must remove the row without touching that file.
            int stored = ConfigurationManager.AddWatermark(new ImageInfo(m_name + ".png", 4, 4, 0, 0, -1) { ImageName = "outside" });
            try
            {
                // Bytes that are not an image must make the upload throw.
                Assert.ThrowsAny<Exception>(() => new HandlerRequest("POST", Page, "", File(m_name + ".png", new byte[] { 1, 2, 3 })).Run(new WatermarkUploadHandler()));
                // A PNG body under an .aspx name must also be refused, and no such file may be
                // written.
                Assert.ThrowsAny<Exception>(() => new HandlerRequest("POST", Page, "", File(m_name + ".aspx", Png(4, 4))).Run(new WatermarkUploadHandler()));
                Assert.False(System.IO.File.Exists(Path.Combine(m_folder, m_name + ".aspx")));
                // Only the pre-stored row remains after both refused uploads.
                Assert.Single(ConfigurationManager.GetWatermarks());

                Assert.Equal(404, new HandlerRequest("GET", Page, "f=" + m_name + "-missing.png").Run(new WatermarkUploadHandler()).Response.StatusCode);
                // A PUT is answered with status 500.
                Assert.Equal(500, new HandlerRequest("PUT", Page, "watermarkName=x").Run(new WatermarkUploadHandler()).Response.StatusCode);
                // A watermarkId that is not a number gives 500 instead of deleting anything.
                Assert.Equal(500, new HandlerRequest("DELETE", Page, "f=x&watermarkId=abc").Run(new WatermarkUploadHandler()).Response.StatusCode);

                Assert.Equal(200, new HandlerRequest("DELETE", Page, $"f={m_name}.png&watermarkId={stored}").Run(new WatermarkUploadHandler()).Response.StatusCode);
                Assert.Empty(ConfigurationManager.GetWatermarks());
                // The delete took the row but left the file outside Uploads in place.
                Assert.True(System.IO.File.Exists(outside));
            }
            finally
            {
                // Dispose only cleans Uploads, so this file is removed here.
                System.IO.File.Delete(outside);
            }
        }

        [Fact]
        public void TheManagePanelHoldsTheWatermarkTable()
        {
            var control = new ManageWatermarksControl { ID = "watermarks" };
            // Renders through LayerEditorTests' helper for the licensed branch of the control.
            string html = LayerEditorTests.RenderLicensedBranch(control);

            Assert.Contains("id=\"watermarks_watermarksTable\"", html);
            Assert.Contains("new Talbenor.UI.Admin.ManageWatermarksControl(", control.GetJSObject());
        }
    }
}
