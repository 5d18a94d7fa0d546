/*
 * Serves an admin image store over HTTP for a jQuery-File-Upload style client, with each HTTP
 * method mapped to one action. GET and HEAD either stream one stored file or list the icons that
 * ConfigurationManager knows, POST saves uploaded gif, jpeg or png files (whole, or in chunks
 * gathered in a .part file) and may register each as an icon, PUT changes an icon's name and
 * offsets, and DELETE removes an icon record and then its file. Files live in the folder that the
 * StorageRoot app setting maps to. IsInsideFolder guards the paths taken from the "f" parameter
 * before a file is read or deleted. Results go back as JSON built by one shared serializer.
 */
namespace Talbenor.Web.UI.Controls.Admin.FileUpload
{
    using Talbenor.Configuration;
    using Talbenor.Util;
    using Talbenor.Web.UI.Common.Util;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Script.Serialization;

    public class FileUploadHandler : IHttpHandler
    {
        /// <summary>
        /// Returns true, so ASP.NET may reuse one instance across requests; the only instance state
        /// is the readonly serializer in js.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            // These no-cache headers go on before dispatch so every branch inherits them, though
            // the 405 branch clears them again.
            context.Response.AddHeader("Pragma", "no-cache");
            context.Response.AddHeader("Cache-Control", "private, no-cache");

            HandleMethod(context);
        }


        /// <summary>
        /// Read from the app settings on each use and handed to MapPath, so it is a virtual path
        /// such as one starting with "~/"; no value is cached.
        /// </summary>
        public string StorageRoot
        {
            get
            {
                return ConfigurationManager.GetAppSetting("UploadHandler.StorageRoot");
            }
        }




        // Handle request based on method
        private void HandleMethod(HttpContext context)
        {
            // ToUpper makes the match case-insensitive. A GET or HEAD with a non-empty "f"
            // parameter downloads that file; without one it lists the icons.
            switch (context.Request.HttpMethod.ToUpper())
            {
                case "HEAD":
                case "GET":
                    if (GivenFilename(context)) DeliverFile(context);
                    else ListCurrentFiles(context);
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
        /// Needs an integer iconId; iconName falls back to "" and each offset to 0 when it is
        /// missing or unparseable, since a failed TryParse leaves its out value at 0. Every branch
        /// ends by writing the serialized result, so a failure sends its plain-text message
        /// followed by JSON with succeeded false.
        /// </summary>
        private void UpdateFileInfo(HttpContext context)
        {
            int iconId = -1;
            RequestResult result = new RequestResult();
            result.succeeded = false;
            string resultJSON;

            if (context.Request["iconId"] != null)
            { 
                if (!int.TryParse(context.Request["iconId"], out iconId))
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write("parameter iconId is missing");
                    ErrorReporter.WriteError("UpdateFileInfo", "id parameter is missing", Utilities.GetErrorLogFolder());
                }
                else
                {
                    string iconName = "";
                    int iconOffsetX = 0;
                    int iconOffsetY = 0;

                    result.iconId = iconId;
                  

                    if (context.Request["iconName"] != null)
                    {
                        iconName = context.Request["iconName"];
                    }
                    if (context.Request["offsetX"] != null)
                    {
                        // A value such as "abc" fails to parse and leaves iconOffsetX at 0, so the
                        // icon gets offset 0 rather than an error.
                        int.TryParse(context.Request["offsetX"], out iconOffsetX);
                    }
                    if (context.Request["offsetY"] != null)
                    {
                        int.TryParse(context.Request["offsetY"], out iconOffsetY);
                    }

                    try
                    {
                        bool success = ConfigurationManager.UpdateIcon(iconId, iconName, iconOffsetX, iconOffsetY);
                        if (success)
                        {
                            context.Response.StatusCode = 200;
                            result.succeeded = true;
                            result.iconId = iconId;
                        }
                        else
                        {
                            context.Response.StatusCode = 500;
                            context.Response.Write("error updating database");
                            ErrorReporter.WriteError("UpdateFileInfo", string.Format("Configuration.ConfigurationManager.UpdateIcon returnd false for iconID {0}", iconId), Utilities.GetErrorLogFolder());
                        }
                    }
                    catch (Exception ex)
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Write("error updating database");
                        ErrorReporter.WriteError("UpdateFileInfo",ex, Utilities.GetErrorLogFolder());
                    }
                }
            }
            else
            {
                context.Response.StatusCode = 500;
                context.Response.Write("parameter iconId is missing");
                ErrorReporter.WriteError("UpdateFileInfo", "id parameter is missing", Utilities.GetErrorLogFolder());

            }


            resultJSON = js.Serialize(result);
            context.Response.Write(resultJSON);
        }


        /// <summary>
        /// Answers OPTIONS with the same methods HandleMethod dispatches on.
        /// </summary>
        private static void ReturnOptions(HttpContext context)
        {
            context.Response.AddHeader("Allow", "DELETE,GET,HEAD,POST,PUT,OPTIONS");
            context.Response.StatusCode = 200;
        }

        /// <summary>
        /// The "f" value is a virtual path resolved by MapPath; the single-argument Path.Combine
        /// returns that path unchanged.
        /// </summary>
        private void DeleteFile(HttpContext context)
        {
            var filePath = Path.Combine(context.Server.MapPath(context.Request["f"]));
            RequestResult result = new RequestResult();
            string resultJSON;

           
            // Without an iconId nothing is deleted, and the default RequestResult is serialized as
            // is.
            if (context.Request["iconId"] != null)
            {
                int iconId = -1;

                if (int.TryParse(context.Request["iconId"], out iconId))
                {
                    try
                    {
                        bool success = ConfigurationManager.DeleteIcon(iconId);

                        result.iconId = iconId;

                        // The icon record goes first; the file is removed only when DeleteIcon
                        // reports success and the path is an existing file under the storage
                        // folder.
                        if (success)
                        {

                            if (IsInsideFolder(filePath, context.Server.MapPath(StorageRoot)) && File.Exists(filePath))
                            {
                                
                                try
                                {
                                    File.Delete(filePath);
                                }
                                catch (Exception ex)
                                {
                                    // A failed file delete is only logged: the record is already
                                    // gone, so the response still reports success.
                                    ErrorReporter.WriteError("DeleteFile", ex, Utilities.GetErrorLogFolder());
                                }
                            }
                            context.Response.StatusCode = 200;
                            result.succeeded = true;
                        }
                        else
                        {
                            context.Response.StatusCode = 500;
                            result.succeeded = false;
                            ErrorReporter.WriteError("DeleteFile", string.Format("Failed to delete icon with id = {0}", iconId), Utilities.GetErrorLogFolder());
                        }


                    }
                    catch (Exception ex)
                    {
                        context.Response.StatusCode = 500;
                        result.succeeded = false;
                        ErrorReporter.WriteError("DeleteFile", ex, Utilities.GetErrorLogFolder());

                    }
                }
                else
                    {
                        result.succeeded = false;
                        context.Response.StatusCode = 500;
                        ErrorReporter.WriteError("DeleteFile", "missing parameter id", Utilities.GetErrorLogFolder());
                }


            }

            resultJSON = js.Serialize(result);
            context.Response.Write(resultJSON);

        }
        /// <summary>
        /// Collects one FileStatus per stored file and writes them all as a JSON array at the end.
        /// An X-File-Name header selects the chunked path, which takes exactly one file per
        /// request.
        /// </summary>
        private void UploadFile(HttpContext context)
        {
            List<FileStatus> ids = new List<FileStatus>();
            NameValueCollection headers = context.Request.Headers;//for partial fils (part of file sliced in chunked requests).

            //https://github.com/blueimp/jQuery-File-Upload/wiki/Setup
            CreateFolder(context.Server.MapPath(StorageRoot));

            // Only the image types of the upload form's acceptFileTypes are stored in the web-served folder.
            for (int i = 0; i < context.Request.Files.Count; i++)
            {
                // Checked for every file before any is saved, so one bad name rejects the whole
                // request with an exception and nothing is written.
                if (!ImageFileName.IsMatch(context.Request.Files[i].FileName)) throw new HttpRequestValidationException(
                    "Attempt to upload a file that is not a gif, jpeg or png image");
            }

            if (string.IsNullOrEmpty(headers["X-File-Name"]))
            {
                UploadWholeFile(context, ids);
            }
            else
            {
                UploadPartialFile(headers["X-File-Name"], context, ids);
            }
        
                WriteJsonIframeSafe(context,ids);
            
          
          
        }

        private string GetRelativeUrl(HttpContext context, string fullPath)
        {
            // PhysicalApplicationPath is APPL_PHYSICAL_PATH; Mono's server variables lose that entry
            // once the request indexer has looked there for a field the form lacks.
            return fullPath.Replace(context.Request.PhysicalApplicationPath, "").Replace(@"\", @"/");
        }


        /// <summary>
        /// Example: "bytes 0-1023/3000" creates the .part file and returns, since 1023+1 &lt; 3000.
        /// "bytes 1024-2047/3000" appends and returns. "bytes 2048-2999/3000" appends, and because
        /// 2999+1 is not less than 3000 the part file is moved into place. With no Content-Range
        /// header the regex fails, so the chunk is written fresh and moved at once as a complete
        /// file.
        /// </summary>
        private void UploadPartialFile(string fileName, HttpContext context, List<FileStatus> ids)
        {
            if (context.Request.Files.Count != 1) throw new HttpRequestValidationException(
                "Attempt to upload chunked file containing more than one fragment per request");
            var inputStream = context.Request.Files[0].InputStream;
            var origfileName = Path.GetFileName(context.Request.Files[0].FileName);
            var saveFileName = Path.Combine(context.Server.MapPath(StorageRoot), Path.GetFileName(origfileName));
            // The chunks of one file (Content-Range: bytes <first>-<last>/<size>) gather in <name>.part; the last
            // chunk makes it the file, under its own name or a random one where that is taken.
            var range = ContentRange.Match(context.Request.Headers["Content-Range"] ?? "");
            // The .part name comes from the client's file name before the clash check below, so
            // every chunk of one upload lands in the same part file even when the final name
            // changes.
            var partFileName = saveFileName + ".part";

            // On a clash the stored name becomes a random name plus the original extension, e.g.
            // logo.png becomes something like abcdefgh.ijk.png.
            if (File.Exists(saveFileName))
            {
                var extension = Path.GetExtension(origfileName);
                var random = Path.GetRandomFileName();
                origfileName = string.Format("{0}{1}", random, extension);
                saveFileName = Path.Combine(context.Server.MapPath(StorageRoot), Path.GetFileName(origfileName));
             

            }


            using (
                var fileStream = new FileStream(partFileName, range.Success && range.Groups[1].Value != "0" ? FileMode.Append : FileMode.Create, FileAccess.Write)
                )
            {
                var buffer = new Byte[1024];

                var l = inputStream.Read(buffer, 0, 1024);
                while (l > 0)
                {
                    fileStream.Write(buffer, 0, l);
                    l = inputStream.Read(buffer, 0, 1024);
                }
                fileStream.Flush();
                fileStream.Close();
            }
            // Returning here leaves ids empty, so an intermediate chunk is answered with an empty
            // JSON array.
            if (range.Success && long.Parse(range.Groups[2].Value) + 1 < long.Parse(range.Groups[3].Value)) return;
            File.Move(partFileName, saveFileName);
            ImageInfo info = GetimageInfo(saveFileName, origfileName, context);
           

            string name = context.Request["iconName"];

            if (string.IsNullOrEmpty(name))
            {
                name = info.FileName;
            }

            // Any non-empty iconIsIcon value registers the image through AddIcon, whose return
            // value becomes the id; otherwise the id stays -1.
            bool icon = !string.IsNullOrEmpty(context.Request["iconIsIcon"]);

            info.ImageName = name;
            info.id = icon ? ConfigurationManager.AddIcon(info) : -1;

            ids.Add(new FileStatus(info));
        }
        private void CreateFolder(string folderPath)
        {
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
        }
        /// <summary>
        /// Opens the saved file with System.Drawing to read its pixel size, so a file that is not a
        /// readable image throws here after it was already written. The offsets come from the
        /// lowercase iconoffsetx and iconoffsety fields and fall back to 0. The id of -1 is
        /// replaced by the caller.
        /// </summary>
        private ImageInfo GetimageInfo(string fullPath, string fullName, HttpContext context)
        {
            var img = System.Drawing.Image.FromFile(fullPath);
            int width = img.Width;
            int height = img.Height;
            int xOffset = 0;
            int yOffset = 0;

            if (context.Request["iconoffsetx"] != null)
            {
                if (!int.TryParse(context.Request["iconoffsetx"], out xOffset)) { xOffset = 0; }
            }

            if (context.Request["iconoffsety"] != null)
            {
                if (!int.TryParse(context.Request["iconoffsety"], out yOffset)) { yOffset = 0; }
            }

            ImageInfo info = new ImageInfo(GetRelativeUrl(context, fullPath), width, height, xOffset, yOffset, -1);
            // Disposing releases the handle that Image.FromFile keeps on the file.
            img.Dispose();

            return info;
        }
        /// <summary>
        /// Each posted file is saved separately. iconName and iconIsIcon are request-wide, so with
        /// several files every one gets the same name and the same icon decision.
        /// </summary>
        private void UploadWholeFile(HttpContext context, List<FileStatus> ids)
        {
            for (int i = 0; i < context.Request.Files.Count; i++)
            {
                var file = context.Request.Files[i];
                var origfileName = Path.GetFileName(file.FileName);
                var saveFileName = Path.Combine(context.Server.MapPath(StorageRoot), Path.GetFileName(origfileName));

                if (File.Exists(saveFileName))
                {
                    var extension = Path.GetExtension(origfileName);
                    var random = Path.GetRandomFileName();
                    var rname = string.Format("{0}{1}", random, extension);
                    saveFileName = Path.Combine(context.Server.MapPath(StorageRoot), Path.GetFileName(rname));
            
                }

                
                file.SaveAs(saveFileName);
                ImageInfo info = GetimageInfo(saveFileName, origfileName, context);

                var name = context.Request["iconName"];

                if (string.IsNullOrEmpty(name))
                {
                    // The fallback name is the client's original file name, even when the file was
                    // stored under a random name.
                    name = origfileName;
                }

                var icon = !string.IsNullOrEmpty(context.Request["iconIsIcon"]);
                info.ImageName = name;
                info.id = icon ? ConfigurationManager.AddIcon(info) : -1 ;

                ids.Add(new FileStatus(info));
            }
        }

        /// <summary>
        /// Vary: Accept tells caches that the Content-Type depends on the Accept header. The
        /// request indexer finds HTTP_ACCEPT among the server variables; if it is absent, Contains
        /// throws on null and the catch picks text/plain, which suits iframe-based uploads that
        /// cannot take a JSON content type.
        /// </summary>
        private void WriteJsonIframeSafe(HttpContext context, List<FileStatus> status)
        {
             context.Response.AddHeader("Vary", "Accept");try{
             
                if (context.Request["HTTP_ACCEPT"].Contains("application/json"))
                    context.Response.ContentType = "application/json";
                else
                    context.Response.ContentType = "text/plain";
             }catch{
                context.Response.ContentType = "text/plain";
             }

   
            var jsonObj = js.Serialize(status.ToArray());
            context.Response.Write(jsonObj);
        }

    

        private static bool GivenFilename(HttpContext context)
        {
            return !string.IsNullOrEmpty(context.Request["f"]);
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            var fullPath = Path.GetFullPath(path);
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
       
        private void DeliverFile(HttpContext context)
        {
            var filename = context.Request["f"];
            // If filename is rooted, Path.Combine returns it alone; the check below then refuses
            // it unless it still lies under the storage folder.
            var filePath = Path.Combine(context.Server.MapPath(StorageRoot), filename);

            if (IsInsideFolder(filePath, context.Server.MapPath(StorageRoot)) && File.Exists(filePath))
            {
                // The requested name is put into Content-Disposition as given, and attachment
                // makes browsers download it rather than display it.
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + filename + "\"");
                context.Response.ContentType = "application/octet-stream";
                context.Response.ClearContent();
                context.Response.WriteFile(filePath);
            }
            else
                context.Response.StatusCode = 404;
        }

        /// <summary>
        /// Shared by every request the reusable handler serves.
        /// </summary>
        private readonly JavaScriptSerializer js = new JavaScriptSerializer();

        // The file types of the upload forms' acceptFileTypes (gif, jpeg, png).
        internal static readonly Regex ImageFileName = new Regex(@"\.(gif|jpe?g|png)$", RegexOptions.IgnoreCase);

        // A chunk's Content-Range header: bytes <first>-<last>/<size>.
        internal static readonly Regex ContentRange = new Regex(@"^bytes (\d+)-(\d+)/(\d+)$");

        // Deliver back list as JSON of FileUploadStatus instances

        private void ListCurrentFiles(HttpContext context)
        {
          
               // The list comes from the icon records, not from the files in the storage folder,
               // so uploads saved without iconIsIcon are not listed.
               ImageInfo[] icons = ConfigurationManager.GetIcons();

               List<FileStatus> result = new List<FileStatus>();

               for (int i = 0; i < icons.Length; i++)
               {
                   result.Add(new FileStatus(icons[i]));
               }


                // Unlike the bare array the upload answer sends, the list is wrapped in an object
                // whose "files" property holds the entries.
                FileStatusResult iconResult = new FileStatusResult();

                iconResult.files = result.ToArray();
                var json = js.Serialize(iconResult);

                context.Response.AddHeader("Content-Disposition", "inline; filename=\"files.json\"");
                context.Response.Write(json);
                context.Response.ContentType = "application/json";
        }




    }
}
