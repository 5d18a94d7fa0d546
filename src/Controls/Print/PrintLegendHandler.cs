/*
 * Places a legend image onto a print item by posting it to a print service as a bitmap feature.
 * ProcessRequest first checks both query-string URLs against the proxy's allowed hosts. It then
 * downloads the image and asks the item's JSON endpoints for the map frame's id, and then for the
 * frame's centre and size. The pixel offset and the image size are turned into a polygon in the
 * frame's units. The raw pixel bytes are hex-encoded, wrapped with that polygon in JSON and posted
 * to the item URL. Any exception along the way ends in a {success:false} reply.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Talbenor.Web.UI.OpenLayers;
using System.Net;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Talbenor.Web.UI.Controls.Dialog;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Util;
using Talbenor.Configuration;
using Talbenor.Web.Proxy;
namespace Talbenor.Web.UI.Controls.Print
{
    public class PrintLegendHandler: IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            var imgurl = context.Request.QueryString["imgurl"];
            var itemurl = context.Request.QueryString["itemurl"];

            int tlx = 0;
            // TryParse leaves the offset at 0 when tlx is missing or not an integer.
            int.TryParse(context.Request.QueryString["tlx"], out tlx);
            int tly = 0;
            int.TryParse(context.Request.QueryString["tly"], out tly);
            
            bool isSuccess = false;
            try
            {
                // Only the hosts of the proxy's allowed list are read from or posted to.
                var proxyConfiguration = ConfigurationManager.GetProxyConfiguration();
                // new Uri throws on a null or relative URL, which lands in the catch below and
                // reports failure.
                if (!proxyConfiguration.IsAllowed(new Uri(imgurl).Host) || !proxyConfiguration.IsAllowed(new Uri(itemurl).Host))
                    throw new ProxyException("the legend image or print item is not on an allowed host", 403);
                var bitmap = GetBitmap(imgurl);
                var item = GetMapFrameItem(itemurl);
                var mapFrameSize = GetMapFrameProperties(itemurl, item);

                var geometry = GetWKT(mapFrameSize, tlx, tly, bitmap.Width, bitmap.Height);
                int bitDepth = Image.GetPixelFormatSize(bitmap.PixelFormat);
                // Width and height are read before GetBmpData, because that call disposes the
                // bitmap.
                int WIDTH = bitmap.Width;
                int HEIGHT = bitmap.Height;
                var bmpDataInHex = GetBmpData(bitmap);
                var PostData = GetPostDataInJSON(geometry, WIDTH, HEIGHT, bitDepth, bmpDataInHex);
                isSuccess = CreateLegend(itemurl, PostData);
            }
            catch (Exception) 
            {
                isSuccess = false;
            }
            finally
            {
                //set content type header
                context.Response.AddHeader("Content-Type", "text/json");
                // The reply is always {"success":true} or {"success":false}, written even when an
                // exception was caught.
                var jsonResult = JsonConvert.SerializeObject(new { success = isSuccess });
                context.Response.Write(jsonResult);
            }
        }

        /// <summary>
        /// Dumps the locked pixel buffer exactly as stored, then disposes the bitmap it was given.
        /// </summary>
        private string GetBmpData(Bitmap bp)
        {
            string bmpDataInHex = "";
            using (bp)
            {
                System.Drawing.Imaging.BitmapData bmpData = bp.LockBits(new Rectangle(0, 0, bp.Width, bp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bp.PixelFormat);

                IntPtr ptr = bmpData.Scan0;

                // The byte count is the stride times the height, so any padding at the end of each
                // row is included.
                int numBytes = Math.Abs(bmpData.Stride) * bp.Height;
                byte[] rgbValues = new byte[numBytes];

                // Copy the RGB values into the array.
                Marshal.Copy(ptr, rgbValues, 0, numBytes);

                // Two hex digits are produced per byte: bytes 0x0A,0xFF become "0A-FF", and then
                // "0AFF" once the dashes are removed.
                bmpDataInHex = BitConverter.ToString(rgbValues);
                bmpDataInHex = bmpDataInHex.Replace("-", "");
            }
            return bmpDataInHex;
        }

        /// <summary>
        /// Downloads the image at url and decodes it into a GDI+ Bitmap.
        /// </summary>
        private Bitmap GetBitmap(string url)
        {
            WebRequest request = WebRequest.Create(url);
            request.Method = "GET";

            HttpWebResponse response = null;
            try
            {
                response = request.GetResponse() as HttpWebResponse;
            }
            catch (Exception) { 
            
            }
            // The image is copied and the response closed, so its connection to the image host is freed.
            MemoryStream image = new MemoryStream();
            using (response)
                response.GetResponseStream().CopyTo(image);
            // The memory stream is left open, since a Bitmap built from a stream needs that stream
            // for the bitmap's lifetime.
            return new Bitmap(image);
        }

        /// <summary>
        /// Converts screen pixels to metres using the screen's vertical DPI. Pixels times 2.54 over
        /// DPI gives centimetres, and the final factor of 0.01 gives metres.
        /// </summary>
        private double PixelToM(int Pixel)
        {
            double result = 0.0;
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                // At 96 DPI, 96 pixels gives 2.54 cm, which is returned as 0.0254 m.
                result = (double)Pixel * 2.54 / g.DpiY;
            }

            return result * 0.01;
        }

        private string GetWKT(MapFrameSize mapFrameSize, int topLeftX, int topLeftY, int width, int height)
        {
            // x : from top left X to right by pixel
            // y : form top left Y to bottom by pixel

            double left = mapFrameSize.TopLeftX() + PixelToM(topLeftX);
            // Frame y grows upward, so moving down the image subtracts from top, and bottom lies
            // below top.
            double top = mapFrameSize.TopLeftY() - PixelToM(topLeftY);
            double right = left + PixelToM(width);
            double bottom = top - PixelToM(height);

            // The ring runs top-left, top-right, bottom-right, bottom-left and back to top-left to
            // close it. With a frame top-left of (90,55), a zero offset and a 96×96 image at 96
            // DPI, it spans x 90 to 90.0254 and y 55 down to 54.9746.
            return string.Format("Polygon(({0} {1},{2} {1},{2} {3},{0} {3},{0} {1}))", left, top, right, bottom);
        }

        /// <summary>
        /// Posts the legend JSON to the item URL and reports whether both the write and the
        /// response succeeded.
        /// </summary>
        private bool CreateLegend(string url, string postData)
        {
            WebRequest request = WebRequest.Create(url);
            request.Method = "POST";
            bool isSuccess = false;

            // The JSON string is parsed, and the parsed token's text form is what gets written to
            // the request body.
            var json = JsonConvert.DeserializeObject(postData);
            try
            {
                request.ContentType = "application/json; charset=utf-8";
                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(json);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // The flag is set before GetResponse. An error status or a network failure there
                // throws, and the catch turns it back to false.
                isSuccess = true;
                using (var response = request.GetResponse())
                {
                    string status = ((HttpWebResponse)response).StatusDescription;
                }
            }
            catch (Exception) {
                isSuccess = false;
                return isSuccess;
            }

            return isSuccess;
        }

        /// <summary>
        /// Builds the Bitmap feature body: the polygon, the image size and bit depth, fixed colours
        /// and scale, and the hex pixel data.
        /// </summary>
        private string GetPostDataInJSON(string geometry, int width, int height, int bitDepth , string bmpDataInHex)
        {
            var raster = new
            {
                Type = "Bitmap",
                Geometry = geometry,
                Feature = new
                {
                    Width = width,
                    Height = height,
                    BitDepth = bitDepth,
                    BackColor = "white",
                    ForeColor = "white",
                    Scale = 100,
                    Bitmap = bmpDataInHex
                }
            };
            // could be ? or & that will allow post data to be valid query string
            var jsonResult = JsonConvert.SerializeObject(raster);
            // "___" must be replaced before "__", otherwise "___" would become "&_" rather than
            // "$".
            return jsonResult.Replace("___", "$").Replace("__", "&");
        }

        // get map frame id
        private string GetMapFrameItem(string url)
        {
            // The item URL's ".wkt" is swapped for a JSON listing with a filter query, and the
            // first Data entry is taken as the frame.
            string json_url = url.Replace(".wkt", ".json?f=_DESC$%3D%27Map%20Frame%27");
            WebRequest request = WebRequest.Create(json_url);
            request.Method = "GET";

            HttpWebResponse response = null;
            string mapFrameId = string.Empty;
            try
            {
                response = request.GetResponse() as HttpWebResponse;
                using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    streamReader.Close();
                    JObject jObject = JObject.Parse(result);
                    mapFrameId = jObject["Data"][0].ToString();
                    // IndexOf runs on the entry before ".json" is removed. For "abc/def.json" the
                    // index is 3, so the result is "/def".
                    mapFrameId = mapFrameId.Replace(".json","").Substring(mapFrameId.IndexOf("/"));
                }
            }
            catch (WebException ex)
            {
                // Each failure is logged with the URL and then rethrown, so ProcessRequest replies
                // with failure.
                ErrorReporter.WriteError("GetMapFrameItem", string.Format("url : {0}\r\n{1}", url, ex.ToString()), Utilities.GetErrorLogFolder());
                throw;
            }
            catch (Exception ex) // anything else
            {
                ErrorReporter.WriteError("GetMapFrameItem", string.Format("url : {0}\r\n{1}", url, ex.ToString()), Utilities.GetErrorLogFolder());
                throw;
            }

            return mapFrameId;
        }

        // get Map Frame properties
        private MapFrameSize GetMapFrameProperties(string url, string item)
        {
            // get basic properties
            string json_url = url.Replace(".wkt", item+"/properties.json");

            // With item "/def", ".../print.wkt" becomes ".../print/def/properties.json".
            WebRequest request = WebRequest.Create(json_url);
            request.Method = "GET";

            HttpWebResponse response = null;
            MapFrameSize mapFrameSize = new MapFrameSize();
            try
            {
                response = request.GetResponse() as HttpWebResponse;
                using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    streamReader.Close();
                    JObject jObject = JObject.Parse(result);

                    var properties = jObject["Data"]["PropertyMap"];
                    foreach (var property in properties)
                    {
                        // Only these four keys are read. Any key that is absent leaves its value
                        // at 0, and parsing uses the server's current culture.
                        if (((JProperty)property).Name.ToString() == "_ox#") mapFrameSize.CenterX = double.Parse(((JProperty)property).Value.ToString());
                        if (((JProperty)property).Name.ToString() == "_oy#") mapFrameSize.CenterY = double.Parse(((JProperty)property).Value.ToString());
                        if (((JProperty)property).Name.ToString() == "_sx#") mapFrameSize.Width = double.Parse(((JProperty)property).Value.ToString());
                        if (((JProperty)property).Name.ToString() == "_sy#") mapFrameSize.Height = double.Parse(((JProperty)property).Value.ToString());
                    }
                }

            }
            catch (WebException ex)
            {
                ErrorReporter.WriteError("GetMapFrameProperties", string.Format("url : {0}\r\n{1}", url, ex.ToString()), Utilities.GetErrorLogFolder());
                throw;
            }
            catch (Exception ex) // anything else
            {
                ErrorReporter.WriteError("GetMapFrameProperties", string.Format("url : {0}\r\n{1}", url, ex.ToString()), Utilities.GetErrorLogFolder());
                throw;
            }

            return mapFrameSize;
        }
    }

    /// <summary>
    /// Holds the map frame's centre and extent in frame units, with y increasing upward.
    /// </summary>
    internal class MapFrameSize
    {
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double TopLeftX()
        {
            // A centre of (100,50) with width 20 and height 10 gives a top-left corner of (90,55).
            return CenterX - Width / 2;
        }
        public double TopLeftY()
        {
            return CenterY + Height / 2;
        }
    }
}
