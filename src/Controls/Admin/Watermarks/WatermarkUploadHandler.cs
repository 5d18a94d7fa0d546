/*
 * Serves a watermark image store over HTTP, choosing the action by request method: GET and HEAD
 * either download one stored file or list all watermarks, POST uploads images, PUT renames a
 * watermark, DELETE removes one, and OPTIONS reports the allowed methods. Uploads are written
 * under the folder named by the StorageRoot app setting, either whole or as chunks gathered in a
 * .part file. Each finished image has its size read and is registered through
 * ConfigurationManager.AddWatermark. The id returned there is what PUT and DELETE later take as
 * watermarkId. Results go back to the client as JSON built by one shared serializer.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using System.IO;
using System.Text.RegularExpressions;
using Talbenor.Configuration;
using System.Collections.Specialized;
using System.Drawing;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Util;
using System.Dynamic;

namespace Talbenor.Web.UI.Controls.Admin.Watermarks
{
    /// <summary>
    /// Every method depends on the HttpContext it is given, and the only field is the serializer,
    /// so one instance can serve many requests.
    /// </summary>
    public class WatermarkUploadHandler : IHttpHandler
    {
        /// <summary>
        /// Shared by every request this reusable instance serves, and used for all JSON output.
        /// </summary>
        readonly JavaScriptSerializer js = new JavaScriptSerializer();

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The no-cache headers are added before dispatch, so every successful response carries
        /// them.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            context.Response.AddHeader("Pragma", "no-cache");
            context.Response.AddHeader("Cache-Control", "private, no-cache");

            HandleMethod(context);
        }

        /// <summary>
        /// Read from configuration on each access; callers pass it to MapPath, so it is expected to
        /// be a virtual path.
        /// </summary>
        public string StorageRoot
        {
            get { return ConfigurationManager.GetAppSetting("UploadHandler.StorageRoot"); }
        }

        /// <summary>
        /// HEAD follows the GET path, and a non-empty "f" parameter decides between downloading one
        /// file and listing all of them. Any other method gets 405, and ClearHeaders also drops the
        /// no-cache headers set earlier.
        /// </summary>
        private void HandleMethod(HttpContext context)
        {
            switch (context.Request.HttpMethod.ToUpper())
            {
                case "HEAD":
                case "GET":
                    if (GivenFilename(context))
                    {
                        DeliverFile(context);
                    }
                    else
                    {
                        ListCurrentFiles(context);
                    }
                    break;

                case "POST":
                    UploadFile(context);
                    break;

                case "PUT":
                    UpdateFileInfo(context);
                    break;

                case "DELETE":
                    DeleteFile(context);
                    break;

                case "OPTIONS":
                    ReturnOptions(context);
                    break;
                default:
                    context.Response.ClearHeaders();
                    context.Response.StatusCode = 405;
                    break;
            }
        }

        /// <summary>
        /// Renames the watermark given by watermarkId, and an absent watermarkName becomes an empty
        /// string. Failures set status 500, write a plain message and log it, and the serialized
        /// WatermarkResult is then appended on every path, so a failed body holds the message
        /// followed by JSON with succeeded false.
        /// </summary>
        private void UpdateFileInfo(HttpContext context)
        {

            int watermarkId = -1;
            WatermarkResult response = new WatermarkResult();
            response.succeeded = false;
            if (context.Request["watermarkId"] != null)
            {
                if (!Int32.TryParse(context.Request["watermarkId"], out watermarkId))
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write("parameter watermarkId is missing");
                    ErrorReporter.WriteError("UpdateFileInfo", "id parameter is missing", Utilities.GetErrorLogFolder());
                }
                else
                {
                    string watermarkName = "";
                    response.watermarkId = watermarkId;
                    if (context.Request["watermarkName"] != null)
                    {
                        watermarkName = context.Request["watermarkName"];

                    }
                    try
                    {
                        bool success = ConfigurationManager.UpdateWatermark(watermarkId, watermarkName);
                        if (success)
                        {
                            context.Response.StatusCode = 200;
                            response.succeeded = true;
                            response.watermarkId = watermarkId;
                        }
                        else
                        {
                            context.Response.StatusCode = 500;
                            context.Response.Write("error updating database");
                            ErrorReporter.WriteError("UpdateFileInfo", String.Format("Configuration.ConfigurationManager.UpdateWatermark returnd false for watermarkID {0}", watermarkId), 
                                Utilities.GetErrorLogFolder());
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Write("error updating database");
                        ErrorReporter.WriteError("UpdateFileInfo", ex, Utilities.GetErrorLogFolder());

                    }
                }

            }
            else
            {
                context.Response.StatusCode = 500;
                context.Response.Write("parameter watermarkId is missing");
                ErrorReporter.WriteError("UpdateFileInfo", "id parameter is missing", Utilities.GetErrorLogFolder());
            }
            string result = js.Serialize(response);
            context.Response.Write(result);

        }

        /// <summary>
        /// Lists the same methods HandleMethod dispatches, with no body.
        /// </summary>
        private static void ReturnOptions(HttpContext context)
        {
            context.Response.AddHeader("Allow", "DELETE,GET,HEAD,POST,PUT,OPTIONS");
            context.Response.StatusCode = 200;
        }

        /// <summary>
        /// The record is deleted first, and the file only once that succeeds. A failure while
        /// deleting the file is logged but still reported as success. When watermarkId is absent,
        /// nothing is logged and no status is set, and only the default result is serialized.
        /// </summary>
        private void DeleteFile(HttpContext context)
        {
            // Path.Combine with a single element returns the mapped path of "f" as it is. The
            // IsInFolder check below limits the delete to files under the storage root.
            string filePath = Path.Combine(new string[] {context.Server.MapPath(context.Request["f"])});

            WatermarkResult response = new WatermarkResult();
            if (context.Request["watermarkId"] != null)
            {
                int watermarkId = -1;
                if (Int32.TryParse(context.Request["watermarkId"], out watermarkId))
                {
                    try
                    {
                        bool success = ConfigurationManager.DeleteWatermark(watermarkId);
                        response.watermarkId = watermarkId;

                        if (success)
                        {
                            //the file should be deleted if the watermark was successfully deleted from the DB
                            if (File.Exists(filePath))
                            {
                                try
                                {
                                    if (IsInFolder(context.Server.MapPath(StorageRoot), filePath))
                                    {
                                        File.Delete(filePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ErrorReporter.WriteError("DeleteFile", ex, Utilities.GetErrorLogFolder());
                                }

                            }

                            context.Response.StatusCode = 200;
                            response.succeeded = true;

                        }
                        else
                        {
                            context.Response.StatusCode = 500;
                            response.succeeded = false;
                            ErrorReporter.WriteError("DeleteFile", string.Format("Failed to delete watermark with id = {0}", watermarkId), Utilities.GetErrorLogFolder());
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Response.StatusCode = 500;
                        response.succeeded = false;
                        ErrorReporter.WriteError("DeleteFile", ex, Utilities.GetErrorLogFolder());
                    }

                }
                else
                {
                    response.succeeded = false;
                    context.Response.StatusCode = 500;
                    ErrorReporter.WriteError("DeleteFile", "missing parameter id", Utilities.GetErrorLogFolder());
                }
            }
            string result = js.Serialize(response);
            context.Response.Write(result);

        }

        /// <summary>
        /// The root is normalized to end in exactly one separator, so a sibling folder sharing a
        /// prefix does not match. For example, "C:\site\wm\" becomes "C:\site\wm\", which
        /// "C:\site\wm2\a.png" fails but "C:\site\wm\a.png" passes. GetFullPath also resolves ".."
        /// before the comparison.
        /// </summary>
        private static bool IsInFolder(string folderPath, string filePath)
        {
            string root = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        // Upload whole or partial files
        private void UploadFile(HttpContext context)
        {
            // Read in any parameters passed to this handler
            List<WatermarkStatus> ids = new List<WatermarkStatus>();

            // X-File-Name marks a chunked upload, and its value only selects that path, because
            // the stored name comes from the posted file.
            NameValueCollection headers = context.Request.Headers;

            // Create storage folder if not yet created
            CreateFolder(context.Server.MapPath(StorageRoot));

            // Only the image types of the upload form's acceptFileTypes are stored in the web-served folder.
            for (int i = 0; i < context.Request.Files.Count; i++)
            {
                // Every posted name is checked before any file is written, so one bad name rejects
                // the whole request.
                if (!FileUpload.FileUploadHandler.ImageFileName.IsMatch(context.Request.Files[i].FileName)) throw new HttpRequestValidationException("Attempt to upload a file that is not a gif, jpeg or png image");
            }

            if (string.IsNullOrEmpty(headers["X-File-Name"]))
            {
                UploadWholeFile(context, ids);
            }
            else
            {
                UploadPartialFile(headers["X-File-Name"], context, ids);
            }

            WriteJsonIframeSafe(context, ids);

        }

        /// <summary>
        /// Strips the application's physical path and turns backslashes into slashes. For example,
        /// "C:\site\wm\a.png" with root "C:\site\" gives "wm/a.png".
        /// </summary>
        private string GetRelativeUrl(HttpContext context, string fullPath)
        {
            return fullPath.Replace(context.Request.ServerVariables["APPL_PHYSICAL_PATH"], "").Replace(@"\", "/");
        }

        private void UploadPartialFile(string fileName, HttpContext context, List<WatermarkStatus> ids)
        {
            // Each chunk request must carry exactly one file.
            if (context.Request.Files.Count != 1) throw new HttpRequestValidationException("Attempt to upload chunked file containing more than one fragment per request");
            Stream fileStream = context.Request.Files[0].InputStream;

            string origFilename = Path.GetFileName(context.Request.Files[0].FileName);
            // Path.GetFileName drops any directory part the client sent, so the file always lands
            // directly in the storage root.
            string filePath = Path.Combine(context.Server.MapPath(StorageRoot), Path.GetFileName(origFilename));
            // The chunks of one file (Content-Range: bytes <first>-<last>/<size>) gather in <name>.part; the last
            // chunk makes it the file, under its own name or a random one where that is taken.
            Match range = FileUpload.FileUploadHandler.ContentRange.Match(context.Request.Headers["Content-Range"] ?? "");
            // Taken before any renaming, so the part file keeps the client's name even when the
            // final file gets a random one.
            string partFilePath = filePath + ".part";
            // On a clash the final name becomes a random 8.3-style name plus the original
            // extension. That random name also becomes the default display name below.
            if (File.Exists(filePath))
            {
                string fileExtension = Path.GetExtension(origFilename);
                string randomFileName = Path.GetRandomFileName();
                origFilename = string.Format("{0}{1}", randomFileName, fileExtension);
                filePath = Path.Combine(context.Server.MapPath(StorageRoot), Path.GetFileName(origFilename));
            }


            // A chunk starting at byte 0, or a request with no parsable Content-Range, starts a
            // new part file, and later chunks append to it. For example, "bytes 0-1023/3000"
            // creates it and "bytes 1024-2047/3000" appends.
            using (var stream = new FileStream(partFilePath, range.Success && range.Groups[1].Value != "0" ? FileMode.Append : FileMode.Create, FileAccess.Write))
            {
                var buffer = new Byte[1024];

                var l = fileStream.Read(buffer, 0, 1024);
                while (l > 0)
                {
                    stream.Write(buffer, 0, l);
                    l = fileStream.Read(buffer, 0, 1024);
                }

                stream.Flush();
                stream.Close();
            }
            // Stops until the last chunk arrives. With "bytes 1024-2047/3000", 2048 < 3000 returns
            // early, while "bytes 2048-2999/3000" gives 3000 < 3000, which is false, so the file
            // is finished. Without a Content-Range the single request is final at once.
            if (range.Success && long.Parse(range.Groups[2].Value) + 1 < long.Parse(range.Groups[3].Value)) return;
            File.Move(partFilePath, filePath);

            // Only a finished file is measured and registered, and the id from AddWatermark is
            // stored back on the info before it is reported.
            ImageInfo imageInfo = GetimageInfo(filePath, origFilename, context);
            string imageName = context.Request["watermarkName"];
            if (String.IsNullOrEmpty(imageName))
            {
                imageName = origFilename;
            }
            imageInfo.ImageName = imageName;
            imageInfo.id = ConfigurationManager.AddWatermark(imageInfo);
            ids.Add(new WatermarkStatus(imageInfo));

        }

        //Create Folder
        private void CreateFolder(string folderPath)
        {
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
        }

        //Read the image size and build its image info
        private ImageInfo GetimageInfo(string fullPath, string fullName, HttpContext context)
        {
            // FromFile keeps the file open until Dispose, so the image is disposed once its size
            // is read.
            Image image = System.Drawing.Image.FromFile(fullPath);

            int imageWidth = image.Width;
            int imageHeight = image.Height;

            // The stored URL is relative to the application root, built by GetRelativeUrl.
            ImageInfo imageInfo = new ImageInfo(GetRelativeUrl(context, fullPath), imageWidth, imageHeight, 0, 0, -1);

            image.Dispose();

            return imageInfo;
        }

        //Upload File
        private void UploadWholeFile(HttpContext context, List<WatermarkStatus> ids)
        {

            // Each posted file is saved and registered on its own, so a request with several files
            // adds several watermarks under the same watermarkName.
            for (int i = 0; i < context.Request.Files.Count; i++)
            {
                HttpPostedFile file = context.Request.Files[i];

                string origFilename = Path.GetFileName(file.FileName);
                string filePath = Path.Combine(context.Server.MapPath(StorageRoot), Path.GetFileName(origFilename));
                // A clash gets a random name with the original extension, but origFilename stays
                // unchanged, so the default display name is still the client's name.
                if (File.Exists(filePath))
                {
                    string fileExtension = Path.GetExtension(origFilename);
                    string randomFileName = Path.GetRandomFileName();
                    string newFilename = string.Format("{0}{1}", randomFileName, fileExtension);
                    filePath = Path.Combine(context.Server.MapPath(StorageRoot), Path.GetFileName(newFilename));
                }

                file.SaveAs(filePath);

                ImageInfo imageInfo = GetimageInfo(filePath, origFilename, context);
                string imageName = context.Request["watermarkName"];
                if (String.IsNullOrEmpty(imageName))
                {
                    imageName = origFilename;

                }
                imageInfo.ImageName = imageName;
                imageInfo.id = ConfigurationManager.AddWatermark(imageInfo);
                ids.Add(new WatermarkStatus(imageInfo));


            }
        }


        // Use the json content type only when the client accepts it
        private void WriteJsonIframeSafe(HttpContext context, List<WatermarkStatus> status)
        {
            // Vary: Accept is sent because the content type depends on that header.
            context.Response.AddHeader("Vary", "Accept");
            try
            {
                // The combined request collection resolves HTTP_ACCEPT as a server variable. When
                // it is absent, Contains is called on null and the catch falls back to text/plain.
                if (context.Request["HTTP_ACCEPT"].Contains("application/json")) context.Response.ContentType = "application/json"; else context.Response.ContentType = "text/plain";

            }
            catch
            {
                context.Response.ContentType = "text/plain";
            }


            // Written as a bare array with one status per stored upload, empty when the request
            // had no files.
            var jsonObj = js.Serialize(status.ToArray());
            context.Response.Write(jsonObj);
        }

        // Check if a certain file is requested
        private static bool GivenFilename(HttpContext context)
        {
            return !string.IsNullOrEmpty(context.Request["f"]);
        }

        // Send file to client
        private void DeliverFile(HttpContext context)
        {
            var filename = context.Request["f"];
            // GetFileName keeps only the last segment of "f", so downloads are limited to files
            // directly in the storage root. A missing file gives 404 with no body.
            var filePath = System.IO.Path.Combine(context.Server.MapPath(StorageRoot), System.IO.Path.GetFileName(filename));

            if (File.Exists(filePath))
            {
                context.Response.AddHeader("Content-Disposition",
                                              "attachment; filename=\"" + filename + "\"");
                context.Response.ContentType = "application/octet-stream";
                // Clears anything already buffered so that only the file bytes are sent.
                context.Response.ClearContent();
                context.Response.WriteFile(filePath);
            }
            else context.Response.StatusCode = 404;
        }

        // List all files as JSON
        private void ListCurrentFiles(HttpContext context)
        {

            // The list comes from the registered watermarks, not from the folder contents, so
            // files on disk that were never registered are not listed.
            ImageInfo[] images = ConfigurationManager.GetWatermarks();
            List<WatermarkStatus> allFiles = new List<WatermarkStatus>();
            for (int i = 0; i < images.Length; i++)
            {
                allFiles.Add(new WatermarkStatus(images[i]));
            }
            WatermarkStatusResult result = new WatermarkStatusResult();
            // Wrapped in an object with a files array, unlike the bare array returned after
            // uploads.
            result.files = allFiles.ToArray();

            string jsonObj = js.Serialize(result);
            context.Response.AddHeader("Content-Disposition",
                                             "inline; filename=\"files.json\"");
            context.Response.Write(jsonObj);
            context.Response.ContentType = "application/json";
        }
    }
}
