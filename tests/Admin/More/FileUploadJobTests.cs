/*
 * Runs the image upload handler, the thumbnail handler and the watermark upload handler against a
 * fresh configuration database whose upload storage root points at a folder unique to this test
 * instance. Most tests build a HandlerRequest and pass it to Send, then read the JSON, image bytes
 * or status it carries back. The chunked-upload test uses ChunkRequest, which runs the handler
 * itself. The constructor writes the storage root and refreshes settings before any handler runs.
 * Dispose deletes the folder and the database, then refreshes settings again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin.Dialogs;
using Talbenor.Web.UI.Controls.Admin.FileUpload;
using Talbenor.Web.UI.Controls.Admin.Watermarks;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;
using ChunkRequest = Talbenor.Web.UI.Tests.Admin.Layers.HandlerRequest;

namespace Talbenor.Web.UI.Tests.Admin.More
{
    /// <summary>
    /// Uploaded images and icons: the upload dialog's form, then imageuploadhandler.axd
    /// (upload, list, rename, download, delete) and thumbnailhandler.axd, with the storage root of
    /// the configuration database's UploadHandler.StorageRoot under the application folder.
    /// </summary>
    [Collection("Configuration database")]
    public class FileUploadJobTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own database.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so the folder name needs no escaping
        /// in URLs or paths.
        /// </summary>
        private readonly string m_folder = "Uploads-" + Guid.NewGuid().ToString("N");

        public FileUploadJobTests()
        {
            m_db.AddMap("uploads", true);
            // The root is stored as an app-relative path, for example "~/Uploads-abc/". The
            // assertions look for files under BaseDirectory plus the same folder name, so they
            // expect "~" to resolve to the application base.
            m_db.Insert("UPDATE AppSettings SET Value = @p0 WHERE Key = 'UploadHandler.StorageRoot'", "~/" + m_folder + "/");
            // Without a refresh, ConfigurationManager could still hold the storage root it read
            // before the UPDATE.
            ConfigurationManager.RefreshAppSettings();
            AdminHost.NewRequest();
        }

        public void Dispose()
        {
            // Exists is checked first because a test whose uploads are all refused may never
            // create the folder.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_folder);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            m_db.Dispose();
            // Refreshing once the database is gone keeps the next test in the collection from
            // reading this test's storage root from the cache.
            ConfigurationManager.RefreshAppSettings();
        }

        private static byte[] Png(int width, int height)
        {
            using (var image = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Status and content type are copied onto the request object, so each caller reads one
        /// object for status, type and body.
        /// </summary>
        private static HandlerRequest Send(IHttpHandler handler, HandlerRequest request)
        {
            var context = new HttpContext(request);
            // Setting Current lets code that reads HttpContext.Current during ProcessRequest see
            // this request rather than an earlier one.
            HttpContext.Current = context;
            handler.ProcessRequest(context);
            context.Response.Flush();
            request.Status = context.Response.StatusCode;
            request.ContentType = context.Response.ContentType;
            return request;
        }

        [Fact]
        public void UploadedIconIsListedRenamedShownDownloadedAndDeleted()
        {
            FileUploadDialog dialog = AdminHost.Load(new FileUploadDialog());
            Assert.Contains("id=\"template-upload\"", AdminHost.RenderChildren(AdminHost.Child<FileUploadControl>(dialog)));

            // iconIsIcon=true asks for an icon row; the offset fields become the icon's offsets.
            var upload = Send(new FileUploadHandler(), new HandlerRequest("POST", "/imageuploadhandler.axd", "")
                .Field("iconName", "Pin").Field("iconIsIcon", "true").Field("iconoffsetx", "-8").Field("iconoffsety", "-16").File("pin.png", Png(16, 24)));
            var status = (Dictionary<string, object>)upload.Json<ArrayList>()[0];
            // Width and height come from the image, 16x24. The offsets -8 and -16 come from the
            // form. JavaScriptSerializer turns these JSON numbers into int, so they compare equal
            // to int literals.
            Assert.Equal(new object[] { "Pin", 16, 24, -8, -16 }, new[] { status["name"], status["width"], status["height"], status["offsetx"], status["offsety"] });
            Assert.EndsWith(m_folder + "/pin.png", (string)status["url"]);
            // This row id is what the later PUT and DELETE requests name.
            int id = (int)status["id"];
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_folder, "pin.png")));

            // PUT takes the id, the new name and the offsets from the query string; the stored
            // file keeps its name.
            var renamed = Send(new FileUploadHandler(), new HandlerRequest("PUT", "/imageuploadhandler.axd", "iconId=" + id + "&iconName=Marker&offsetX=-4&offsetY=-12"));
            Assert.True((bool)renamed.Json<Dictionary<string, object>>()["succeeded"]);
            // Single fails if the listing holds anything other than the one icon.
            var listed = (Dictionary<string, object>)((ArrayList)Send(new FileUploadHandler(), new HandlerRequest("GET", "/imageuploadhandler.axd", "")).Json<Dictionary<string, object>>()["files"]).Cast<object>().Single();
            Assert.Equal(new object[] { id, "Marker", -4, -12 }, new[] { listed["id"], listed["name"], listed["offsetx"], listed["offsety"] });

            var thumbnail = Send(new FileUploadThumbnailHandler(), new HandlerRequest("GET", "/thumbnailhandler.axd", "f=" + status["url"]));
            using (var image = Image.FromStream(new MemoryStream(thumbnail.Body)))
            {
                Assert.Equal("image/png|16x24", thumbnail.ContentType + "|" + image.Width + "x" + image.Height);
            }
            // A file that does not exist still answers an image, 32 pixels wide, rather than an
            // error status.
            var missing = Send(new FileUploadThumbnailHandler(), new HandlerRequest("GET", "/thumbnailhandler.axd", "f=" + m_folder + "/gone.png"));
            using (var image = Image.FromStream(new MemoryStream(missing.Body)))
            {
                Assert.Equal(32, image.Width);
            }

            // A download names the file relative to the storage root: "pin.png", not its full URL.
            var download = Send(new FileUploadHandler(), new HandlerRequest("GET", "/imageuploadhandler.axd", "f=pin.png"));
            Assert.Equal(200, download.Status);
            Assert.Equal(Png(16, 24), download.Body);
            // A name that climbs out of the storage root is answered 404.
            Assert.Equal(404, Send(new FileUploadHandler(), new HandlerRequest("GET", "/imageuploadhandler.axd", "f=../web.config")).Status);

            // DELETE needs both the file's URL and the icon id, and it removes the row and the
            // file.
            var deleted = Send(new FileUploadHandler(), new HandlerRequest("DELETE", "/imageuploadhandler.axd", "f=" + status["url"] + "&iconId=" + id));
            Assert.True((bool)deleted.Json<Dictionary<string, object>>()["succeeded"]);
            Assert.Empty(ConfigurationManager.GetIcons());
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_folder, "pin.png")));
        }

        [Fact]
        public void AnIconWhoseFileNameHoldsAnAmpersandIsShownAndDeletedThroughItsOwnLinks()
        {
            // The space and the ampersand in the name test that the handler's own links escape it.
            var upload = Send(new FileUploadHandler(), new HandlerRequest("POST", "/imageuploadhandler.axd", "")
                .Field("iconName", "Chips").Field("iconIsIcon", "true").File("fish & chips.png", Png(16, 24)));
            var status = (Dictionary<string, object>)upload.Json<ArrayList>()[0];

            // Only the query part of the returned link is sent, as is. An unescaped "&" would cut
            // the f value at "fish ", and the 16-pixel width would not match.
            var thumbnail = Send(new FileUploadThumbnailHandler(), new HandlerRequest("GET", "/thumbnailhandler.axd", ((string)status["thumbnailUrl"]).Split('?')[1]));
            using (var image = Image.FromStream(new MemoryStream(thumbnail.Body)))
            {
                Assert.Equal(16, image.Width);
            }
            Send(new FileUploadHandler(), new HandlerRequest("DELETE", "/imageuploadhandler.axd", ((string)status["deleteUrl"]).Split('?')[1]));
            Assert.Empty(ConfigurationManager.GetIcons());
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_folder, "fish & chips.png")));
        }

        [Fact]
        public void UploadDialogsKeepTheirFormsImageFilter()
        {
            FileUploadControl form = AdminHost.Child<FileUploadControl>(AdminHost.Load(new FileUploadDialog()));
            WatermarkUploadControl watermarks = AdminHost.Child<WatermarkUploadControl>(AdminHost.Load(new WatermarkUploadDialog()));
            foreach (string config in new[] { form.GetConfig(), watermarks.GetConfig() })
            {
                // The filter must match ".PNG" in any letter case and refuse ".txt", in both the
                // icon dialog and the watermark dialog.
                Assert.Equal("true|false", AdminHost.Config(config, "cfg.acceptFileTypes.test('pin.PNG') + '|' + cfg.acceptFileTypes.test('notes.txt')"));
            }
        }

        [Fact]
        public void ImageThatIsNotAnIconAddsNoRowAndASecondUploadKeepsTheFirst()
        {
            // Neither request sends iconIsIcon, so both answer id -1 and no icon row is written.
            var first = Send(new FileUploadHandler(), new HandlerRequest("POST", "/imageuploadhandler.axd", "").File("logo.png", Png(40, 20)));
            var second = Send(new FileUploadHandler(), new HandlerRequest("POST", "/imageuploadhandler.axd", "").File("logo.png", Png(20, 40)));
            var a = (Dictionary<string, object>)first.Json<ArrayList>()[0];
            var b = (Dictionary<string, object>)second.Json<ArrayList>()[0];
            Assert.Equal(new object[] { -1, -1 }, new[] { a["id"], b["id"] });
            // The same name uploaded twice gets a different URL, so the second file does not
            // overwrite the first.
            Assert.NotEqual(a["url"], b["url"]);
            Assert.Empty(ConfigurationManager.GetIcons());
        }

        /// <summary>
        /// The cases are a PUT with no iconId, a PUT with a non-numeric iconId, and a DELETE with a
        /// non-numeric iconId; each answers 500.
        /// </summary>
        [Theory]
        [InlineData("PUT", "iconName=x")]
        [InlineData("PUT", "iconId=x")]
        [InlineData("DELETE", "f=a.png&iconId=x")]
        public void RequestWithoutAnIconIdFails(string verb, string query)
        {
            var answer = Send(new FileUploadHandler(), new HandlerRequest(verb, "/imageuploadhandler.axd", query));
            Assert.Equal(500, answer.Status);
        }

        [Fact]
        public void FileThatIsNotAnImageIsRefused()
        {
            // Text under a .png name, and a real PNG under an .aspx name, both throw out of Send.
            Assert.ThrowsAny<Exception>(() => Send(new FileUploadHandler(), new HandlerRequest("POST", "/imageuploadhandler.axd", "").Field("iconIsIcon", "true").File("notes.png", Encoding.UTF8.GetBytes("not an image"))));
            Assert.ThrowsAny<Exception>(() => Send(new FileUploadHandler(), new HandlerRequest("POST", "/imageuploadhandler.axd", "").Field("iconIsIcon", "true").File("page.aspx", Png(4, 4))));
            Assert.Empty(ConfigurationManager.GetIcons());
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_folder, "page.aspx")));
        }

        [Theory]
        [InlineData("imageuploadhandler.axd")]
        [InlineData("watermarkuploadhandler.axd")]
        public void AnImageSentInTwoChunksIsStoredWholeWithOneRecord(string path)
        {
            byte[] png = Png(40, 20);
            // For a 100-byte PNG, half is 50: the first chunk sends range "bytes 0-49/100" and the
            // last sends "bytes 50-99/100".
            int half = png.Length / 2;
            IHttpHandler handler = path == "imageuploadhandler.axd" ? (IHttpHandler)new FileUploadHandler() : new WatermarkUploadHandler();
            var first = new ChunkRequest("POST", path, "iconIsIcon=true", new KeyValuePair<string, byte[]>("logo.png", png.Take(half).ToArray()))
                .With("X-File-Name", "logo.png").With("Content-Range", "bytes 0-" + (half - 1) + "/" + png.Length);
            first.Run(handler);
            // A chunk that does not finish the file answers an empty JSON array, with no file
            // status yet.
            Assert.Equal("[]", first.ResponseText);

            var last = new ChunkRequest("POST", path, "iconIsIcon=true", new KeyValuePair<string, byte[]>("logo.png", png.Skip(half).ToArray()))
                .With("X-File-Name", "logo.png").With("Content-Range", "bytes " + half + "-" + (png.Length - 1) + "/" + png.Length);
            last.Run(handler);
            var status = (Dictionary<string, object>)new JavaScriptSerializer().Deserialize<ArrayList>(last.ResponseText).Cast<object>().Single();
            Assert.Equal(new object[] { 40, 20 }, new[] { status["width"], status["height"] });
            // The bytes on disk must equal the whole PNG, so the two halves are joined in order.
            Assert.Equal(png, File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_folder, "logo.png")));
            // Two chunks give one record: an icon row or a watermark row, depending on the
            // handler.
            Assert.Single(path == "imageuploadhandler.axd" ? ConfigurationManager.GetIcons() : ConfigurationManager.GetWatermarks());
        }
    }
}
