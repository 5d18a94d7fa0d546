/*
 * Serves a resized copy of the image named by the "f" query value, which is mapped to a server
 * path. If that file is absent, an embedded placeholder image is used instead. The size comes from
 * "w" and "h", and then one side is recomputed from the source aspect ratio. The bytes are written
 * in the source's own format with the matching MIME type.
 */
namespace Talbenor.Web.UI.Controls.Admin.FileUpload
{
    using Talbenor.Configuration;
    using Talbenor.Util;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Web;

    public class FileUploadThumbnailHandler : IHttpHandler
    {
        /// <summary>
        /// Returns true because the handler keeps no per-request state in fields, so one instance
        /// can serve many requests.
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
            var filePath = context.Server.MapPath(context.Request["f"]);


            Image image = null;

            if (!File.Exists(filePath))
            {

                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                
                System.IO.Stream myStream = myAssembly.GetManifestResourceStream("Talbenor.Web.UI.images.MissingImage.png");

                image = Image.FromStream(myStream);

            }
            else
            {
                image = Image.FromFile(filePath);
            }
      

            // The default is 32 pixels, lowered to the source size for small images. A "w" or "h"
            // query value replaces that default, and an unparsable one resets to 32 rather than to
            // the capped default.
            int w = 32;
            if (image.Width < w) w = image.Width;
            int h = 32;
            if (image.Height < h) h = image.Height;
            
            if (context.Request["w"] != null)
            {
                if (!int.TryParse(context.Request["w"], out w))
                {
                    w = 32;
                }
            }
            if (context.Request["h"] != null)
            {
                if (!int.TryParse(context.Request["h"], out h))
                {
                    h = 32;
                }
            }
            

            
            Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
            var ratio = (double)image.Width / (double)image.Height;
            
            // Only the shorter side is recomputed; a square image keeps both values as given. For
            // example, a 200x100 source with w 32 gives a ratio of 2, so h becomes 16.
            if (image.Width > image.Height)
            {
                h = (int)(w / ratio);
                
            }
            else if (image.Height > image.Width)
            {
                w = (int)(h * ratio);
               
            }

        
            using (var thumbnail = image.GetThumbnailImage(w, h, myCallback, IntPtr.Zero))
            {
                var format = image.RawFormat;
                // First throws if no installed decoder matches the source format. The source is
                // disposed only after its format and codec have been read.
                var codec = ImageCodecInfo.GetImageDecoders().First(c => c.FormatID == format.Guid);
                image.Dispose();

                context.Response.ContentType = codec.MimeType;
                using (var ms = new MemoryStream())
                {
                    thumbnail.Save(ms, format);
                    ms.WriteTo(context.Response.OutputStream);
                }
            }
         
           
           
       
        }

    
        

        /// <summary>
        /// Supplied as the abort delegate that GetThumbnailImage requires; it returns false, so it
        /// never asks to abort.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return false;
        }


    
     
    }
}
