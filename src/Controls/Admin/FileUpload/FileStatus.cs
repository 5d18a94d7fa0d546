namespace Talbenor.Web.UI.Controls.Admin.FileUpload
{    
    using System;
    using Talbenor.Configuration;
    
    /// <summary>
    /// The JSON shape for one file, with lower-case property names matching what the jQuery File
    /// Upload client expects.
    /// </summary>
    public class FileStatus
    {     
            public string name { get; set; }

            public string type { get; set; }

            public string progress { get; set; }

            public string url { get; set; }

            public string thumbnailUrl { get; set; }

            public string deleteUrl { get; set; }
        
			public string deleteType { get; set; }
			
			/// <summary>
			/// Gets or sets the icon id.
			/// </summary>
			/// <value>The icon id.</value>
			public int id { get; set; }
			
			/// <summary>
			/// Gets or sets the offsetx.
			/// </summary>
			/// <value>The offsetx.</value>
			public int offsetx { get; set; }
			
			/// <summary>
			/// Gets or sets the offsety.
			/// </summary>
			/// <value>The offsety.</value>
			public int offsety { get; set; }
			
			/// <summary>
			/// Gets or sets the icon height.
			/// </summary>
			/// <value>The icon height.</value>
			public int height { get; set; }
			
			/// <summary>
			/// Gets or sets the imagewidth.
			/// </summary>
			/// <value>The icon width.</value>
			public int width { get; set; }

            public FileStatus()
            {
            }

            public FileStatus(ImageInfo info)
            {
                // Keeps the stored icon id, so the delete URL points at that icon.
                SetValues(info.ImageName, info.FileName, info.Height, info.Width, info.OffsetX, info.OffsetY, info.id);
            }

            public FileStatus(string iconName, string fileName, int height, int width, int offsetx, int offsety)
            {
                // An id of -1 marks an icon that is not yet stored, and this value goes into the
                // delete URL.
                SetValues(iconName, fileName, height, width, offsetx, offsety, -1);
            }

            private void SetValues(string iconName, string fileName, int imageHeight, int imageWidth, int offsetX, int offsetY, int iconId)
            {
                this.name = iconName;
                // The type is always reported as image/png and progress as complete, whatever was
                // uploaded.
                this.type = "image/png";
                this.progress = "1.0";
                this.height = imageHeight;
                this.width = imageWidth;
                this.offsetx = offsetX;
                this.offsety = offsetY;
                this.url = fileName;
                
                this.id = iconId;
                // The file name goes into the query strings URL-escaped.
                this.thumbnailUrl = String.Format("thumbnailhandler.axd?f={0}", Uri.EscapeDataString(fileName));
                this.deleteUrl = String.Format("imageuploadhandler.axd?f={0}&iconId={1}", Uri.EscapeDataString(fileName), this.id);
                this.deleteType = "DELETE";
                
            }
        }

       
        /// <summary>
        /// Wraps the list in a "files" property, which is the response shape the upload widget
        /// reads.
        /// </summary>
        public class FileStatusResult
        {
            public FileStatus[] files { get; set; }
            public FileStatusResult() { }
        }    
}
