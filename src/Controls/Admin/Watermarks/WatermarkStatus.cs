using System;
using Talbenor.Configuration;

namespace Talbenor.Web.UI.Controls.Admin.Watermarks
{
    /// <summary>
    /// Result of a save, carrying the stored watermark id when the save succeeded.
    /// </summary>
    public class WatermarkResult
    {
        public Boolean succeeded { get; set; }

        public int watermarkId { get; set; }
    }

    /// <summary>
    /// represents a watermark object returned to the fileupload JS library for updating the UI
    /// </summary>
    public class WatermarkStatus
    {
        /// <summary>
        /// name of the watermark, used to display to the user
        /// </summary>
        public String name { get; set; }
        /// <summary>
        /// type of watermark, image PNG, used to check that the image will work on the map
        /// </summary>
        public String type { get; set; }
        /// <summary>
        /// field for JS to set upload progress, for a single step upload (-1.0 = failed) (0-1...
        ///     where "1" is 100% complete.) 
        /// </summary>
        public String progress { get; set; }
        /// <summary>
        /// Url to the image file, containing the name of the file.
        /// </summary>
        public String url { get; set; }
        /// <summary>
        /// Url for the thumbnail preview handler, containing the same identifier as the URL field;
        /// passed as a request parameter.
        /// </summary>
        public String thumbnailUrl { get; set; }
        /// <summary>
        /// Url for the deleteFile handler, containing the same file indentifier as the URL field
        /// passed via a request parameter.
        /// </summary>
        public String deleteUrl { get; set; }
        /// <summary>
        /// what request type to use when deleting, default is DELETE.
        /// </summary>
        public String deleteType { get; set; }
        /// <summary>
        /// the database identifier used to lookup for operations - used by the JS layer to call
        /// the correct form method.
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// the offset from the left of the image on the page, (pixels)
        /// </summary>
        public int offsetx { get; set; }
        /// <summary>
        /// the offset from the top of the image on the page. (pixels)
        /// </summary>
        public int offsety { get; set; }
        /// <summary>
        /// the height of the image, (pixels)
        /// </summary>
        public int height { get; set; }
        /// <summary>
        /// the width of the image, (pixels)
        /// </summary>
        public int width { get; set; }

        /// <summary>
        /// blank constructor
        /// </summary>
        public WatermarkStatus()
        {

        }
        /// <summary>
        /// create a watermark status from an image info
        /// </summary>
        /// <param name="info">an image info which represents the image file</param>
        public WatermarkStatus(ImageInfo info) {
            // The stored file name is used as the url and also as the "f" parameter of the
            // thumbnail and delete handler links.
            SetValues(info.ImageName, info.FileName, info.Height, info.Width,
                info.OffsetX, info.OffsetY, info.id);
        }

        /// <summary>
        /// create a watermark status with only some of the information populated. 
        /// </summary>
        /// <param name="watermarkName">the name of the watermark</param>
        /// <param name="fileName">the location of the file</param>
        /// <param name="height">the height of the image in pixels</param>
        /// <param name="width">the width of the image in pixels</param>
        /// <param name="offsetx">the offset left from 0 for the image in pixels</param>
        /// <param name="offsety">the offset top from 0 for the image in pixels</param>
        public WatermarkStatus(String watermarkName, String fileName, int height, int width,
            int offsetx, int offsety) {
            // Id -1 marks a watermark that has no stored record yet, and the delete link carries
            // watermarkId=-1.
            SetValues(watermarkName, fileName, height, width, offsetx, offsety, -1);
        }

        /// <summary>
        /// set the values of the watermark status
        /// </summary>
        /// <param name="watermarkName">name of watermark</param>
        /// <param name="fileName">file name in filesystem</param>
        /// <param name="imageHeight">image height</param>
        /// <param name="imageWidth">image width</param>
        /// <param name="offsetX">offset left</param>
        /// <param name="offsetY">offset top</param>
        /// <param name="watermarkId">data store identifier</param>
        private void SetValues(String watermarkName, String fileName, int imageHeight, int imageWidth,
            int offsetX, int offsetY, int watermarkId) {
            name = watermarkName;
            // Type is fixed to PNG and progress to "1.0", meaning complete, because a status is
            // only built after the file exists.
            type = "image/png";
            progress = "1.0";
            height = imageHeight;
            width = imageWidth;
            offsetx = offsetX;
            offsety = offsetY;
            url = fileName;
            id = watermarkId;
            // The file name goes into the query strings URL-escaped.
            thumbnailUrl = String.Format("thumbnailhandler.axd?f={0}", Uri.EscapeDataString(fileName));
            // The delete link uses the id field, which is already assigned above, so the order of
            // these assignments matters.
            deleteUrl = String.Format("watermarkuploadhandler.axd?f={0}&watermarkId={1}", Uri.EscapeDataString(fileName), id);
            deleteType = "DELETE";
        }
    }
    
    /// <summary>
    /// represents the status, wraps a watermark object for the JS layer.
    /// </summary>
    public class WatermarkStatusResult
    {
        /// <summary>
        /// The upload script reads results from a "files" array, so the property name has to stay
        /// lowercase "files".
        /// </summary>
        public WatermarkStatus[] files { get; set; }
    }
}
