/*
 * Takes POST requests whose JSON body names a map, a GeognoSIS overlay and an endpoint path. It
 * forwards a GET for that path to the overlay's configured base URL and copies the upstream body
 * and content type back to the caller. GetParams reads the body, GetUrl builds the target and
 * checks that it stays under the base URL, GetOverlay resolves the overlay from the map
 * configuration, and DoWebRequest relays the response. ProxyException carries the HTTP status that
 * DoWebRequest writes to the client. OPTIONS returns the allowed methods, and any other method
 * gets a 405.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.SessionState;
using Talbenor.Configuration;
using Talbenor.Util;
using Talbenor.Web.Proxy;
using Talbenor.Web.UI.Common.Util;
using Newtonsoft.Json;

namespace Talbenor.Web.UI.Controls.Dialog.SearchByArea
{
    /// <summary>
    /// Marked for read-only session access. With IsReusable true, one instance may serve many
    /// requests, and the class keeps no fields between them.
    /// </summary>
    public class SearchByAreaQueryHandler : IHttpHandler,
        IReadOnlySessionState, IRequiresSessionState
    {
        
        public virtual void ProcessRequest(HttpContext context)
        {
            /*Setting pragma to prevent caching of this path.*/
            context.Response.AddHeader("Pragma", "no-cache");
            // These cache headers are added before dispatch, so they go out with POST and OPTIONS
            // answers.
            context.Response.AddHeader("Cache-Control", "private, no-cache");
            HandleMethod(context);
        }

        /// <summary>
        /// Handle different http methods
        /// </summary>
        /// <param name="context"></param>
        protected virtual void HandleMethod(HttpContext context)
        {
            // The method name is upper-cased first, so a lowercase "post" is still handled as
            // POST.
            switch (context.Request.HttpMethod.ToUpper())
            {
                case "POST":
                    HandlePost(context);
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
        /// Handles the post request
        /// </summary>
        /// <param name="context"></param>
        protected virtual void HandlePost(HttpContext context)
        {
            // get request parameters
            var queryParams = GetParams(context);
            // This is the one path where the upstream call happens; OPTIONS and other methods
            // never reach it.
            DoWebRequest(context, queryParams);
        }

        /// <summary>
        /// Reads the request params
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        protected virtual SearchByAreaQueryHandlerParams GetParams(HttpContext context)
        {
            string requestBody;

            // The whole body is read as text and disposed with the reader before deserialising.
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                requestBody = reader.ReadToEnd();
            }

            // JSON property names must match the lowercase names in
            // SearchByAreaQueryHandlerParams; a missing key leaves that property null.
            var searchQuery = JsonConvert.DeserializeObject<SearchByAreaQueryHandlerParams>(requestBody);

            // Each missing parameter sets a 500 status, writes a message and logs it, and the
            // object is still returned to the caller.
            if (searchQuery.mapName == null)
            {
                context.Response.StatusCode = 500;
                context.Response.Write("parameter mapName is missing");
                ErrorReporter.WriteError("SearchByAreaQueryHandler", "mapName parameter is missing", Utilities.GetErrorLogFolder());
            }

            if (searchQuery.overlayId == null)
            {
                context.Response.StatusCode = 500;
                context.Response.Write("parameter overlayId is missing");
                ErrorReporter.WriteError("SearchByAreaQueryHandler", "overlayId parameter is missing", Utilities.GetErrorLogFolder());
            }

            if (searchQuery.endpoint == null)
            {
                context.Response.StatusCode = 500;
                context.Response.Write("parameter endpoint is missing");
                ErrorReporter.WriteError("SearchByAreaQueryHandler", "endpoint parameter is missing", Utilities.GetErrorLogFolder());
            }


            return searchQuery;
        }


        /// <summary>
        /// Gets the full query url to search by area in GeognoSIS
        /// </summary>
        /// <param name="context"></param>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        protected virtual string GetUrl(HttpContext context, SearchByAreaQueryHandlerParams queryParams)
        {
            // check overlays
            var overlayId = int.Parse(queryParams.overlayId);
            // int.Parse throws FormatException for a non-numeric overlayId. DoWebRequest's general
            // catch turns that into a 500 carrying the exception message.
            var overlay = GetOverlay(queryParams.mapName, overlayId);

            // Only the first base URL of the overlay is used.
            var geognosisBaseUrl = overlay.BaseUrl[0].GetFullUrl();

            if (geognosisBaseUrl.EndsWith("/"))
                geognosisBaseUrl = geognosisBaseUrl.Remove(geognosisBaseUrl.Length - 1, 1);

            if (queryParams.endpoint.StartsWith("/"))
                queryParams.endpoint = queryParams.endpoint.Substring(1);
        

            var url = $"{geognosisBaseUrl}/{queryParams.endpoint}";

            // the endpoint must resolve to a location below the overlay's base url
            var baseUri = new Uri(geognosisBaseUrl + "/");
            var requestUri = new Uri(url);
            // The Uri constructor collapses plain ".." segments, so a path that climbs out of the
            // base fails IsBaseOf. The percent-decoded path is also split on both slash kinds, so
            // a remaining ".." segment is still rejected, and the 400 reaches the client through
            // DoWebRequest.
            if (!baseUri.IsBaseOf(requestUri) ||
                Uri.UnescapeDataString(requestUri.AbsolutePath).Split('/', '\\').Contains(".."))
            {
                throw new ProxyException("endpoint is not valid", 400);
            }

            return url;
        }

        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Returns the options for this handler
        /// </summary>
        /// <param name="context"></param>
        protected virtual void ReturnOptions(HttpContext context)
        {
            // A bare 200 with an Allow header listing POST and OPTIONS; no body is written.
            context.Response.AddHeader("Allow", "POST,OPTIONS");
            context.Response.StatusCode = 200;
        }
        /// <summary>
        /// Gets the overlay from the map configuration
        /// </summary>
        /// <param name="mapName"></param>
        /// <param name="overlayId"></param>
        /// <returns></returns>
        protected virtual GeognoSIS8Overlay GetOverlay(string mapName, int overlayId)
        {
            // Each failure throws a ProxyException with status 500, which DoWebRequest writes back
            // as status, description and body.
            var mapConfiguration = ConfigurationManager.GetMapConfiguration(mapName);
            if (mapConfiguration == null)
            {
                throw new ProxyException($"{mapName} does not exist", 500);
            }

            // get all the geognosis overlays
            var overlays = mapConfiguration.Overlays.OfType<GeognoSIS8Overlay>();
            // A map that has overlays, but none of the GeognoSIS8Overlay type, is reported
            // separately from a wrong overlay id.
            if (!overlays.Any())
            {
                throw new ProxyException($"There are no geognosis overlays in {mapName}", 500);
            }

            // When several GeognoSIS overlays share the LayerId, the first in configuration order
            // wins.
            var overlay =
                overlays.FirstOrDefault(x => x.LayerId == overlayId);

            if (overlay == null)
            {
                throw new ProxyException($"overlay {overlayId} does not exist in {mapName}", 500);
            }

            return overlay;
        }

        /// <summary>
        /// Makes a web request to the overlay's server with given parameters
        /// </summary>
        /// <param name="context"></param>
        /// <param name="queryParams"></param>
        protected virtual void DoWebRequest(HttpContext context, SearchByAreaQueryHandlerParams queryParams)
        {
            // shortcut to response
            var response = context.Response;

            // These are declared outside the try so that the finally block can close whatever was
            // opened before a failure.
            WebResponse webResponse = null;
            Stream stream = null;

            WebRequest request = null;
            HttpWebRequest httpWebRequest = null;
            try
            {
                // GetUrl runs inside the try, so its ProxyException (400 for a bad endpoint, 500
                // for a bad map or overlay) and any parse error become the response status here.
                var url = GetUrl(context, queryParams);
                if (!string.IsNullOrEmpty(url))
                {
                    request = WebRequest.Create(url);
                    // The upstream call authenticates with the process's default credentials, not
                    // the caller's, and it is always a GET whatever the incoming method.
                    request.Credentials = CredentialCache.DefaultCredentials;
                    request.Method = "GET";

                    httpWebRequest = request as HttpWebRequest;
                    httpWebRequest.Accept = context.Request.Headers["Accept"];
                    // HttpWebRequest does not allow "keep-alive" or "close" to be set through its
                    // Connection property, so those two values map to KeepAlive; any other value
                    // is copied across as-is.
                    if (!String.IsNullOrEmpty(context.Request.Headers["Connection"]))
                    {
                        switch (context.Request.Headers["Connection"].ToLower())
                        {
                            case "keep-alive":
                                httpWebRequest.KeepAlive = true;
                                break;
                            case "close":
                                httpWebRequest.KeepAlive = false;
                                break;
                            default:
                                httpWebRequest.Connection = context.Request.Headers["Connection"];
                                break;
                        }
                    }
                    request.ContentType = context.Request.Headers["Content-Type"];
                    try
                    {
                        // Failures at the server (non-2xx) arrive as WebException; the details are
                        // logged and the client gets a 500.
                        webResponse = request.GetResponse();
                    }
                    catch(WebException webException)
                    {
                        // The request is aborted and the upstream error is logged with the URL.
                        // The client then gets only a generic 500 message through the
                        // ProxyException catch below.
                        request.Abort();
                        ErrorReporter.WriteError("Proxy process request", string.Format("url : {0}\r\n{1}", url, webException.ToString()), Utilities.GetErrorLogFolder());
                        throw new ProxyException("upstream request failed", 500);
                    }

                    if (webResponse == null)
                    {
                        throw new ProxyException(string.Format("url : {0}\r\nresponse was null", url), 500);
                    }

                    // The upstream content type is copied across so the client reads the relayed
                    // bytes the way the server labelled them.
                    response.ContentType = webResponse.ContentType;

                    stream = webResponse.GetResponseStream();
                    
                    
                    // The body is gathered into a growing buffer before anything is written, so
                    // the full length is known at write time. Read may return fewer bytes than
                    // asked for, so the loop continues until it returns 0.
                    byte[] buffer = new byte[32768];
                    int read, total = 0;
                    while ((read = stream.Read(buffer, total, buffer.Length - total)) > 0)
                    {
                        total += read;
                        // A full buffer is probed with ReadByte. End of stream stops the loop;
                        // otherwise the buffer doubles and keeps the probed byte. For example, a
                        // 40000-byte body fills 32768, then moves to a 65536 buffer holding 32769
                        // bytes, reads the remaining 7231, and ends with total 40000.
                        if (total == buffer.Length)
                        {
                            int nextByte = stream.ReadByte();
                            if (nextByte == -1)
                            {
                                break;
                            }
                            byte[] newBuffer = new byte[buffer.Length * 2];
                            Array.Copy(buffer, newBuffer, buffer.Length);
                            newBuffer[total] = (byte)nextByte;
                            buffer = newBuffer;
                            total++;
                        }
                    }
                    // Only the first total bytes are copied, so the unused tail of the buffer is
                    // never written out.
                    byte[] buf2 = new byte[total];
                    Array.Copy(buffer, buf2, total);

                    // write out to the client
                    response.OutputStream.Write(buf2, 0, buf2.Length);
                }
              
            }
            catch (ProxyException pex)
            {
                response.StatusCode = pex.ErrorCode;
                // The description is cut to 512 characters because ASP.NET limits status
                // descriptions to that length; the full message still goes in the body and the
                // log.
                response.StatusDescription = pex.Message.Length > 512 ? pex.Message.Substring(0, 512) : pex.Message;
                response.Write(pex.Message);
                ErrorReporter.WriteError("Proxy process request", pex.Message, Utilities.GetErrorLogFolder());
            }
            catch (Exception ex)
            {
                // Any other exception, including a failed int.Parse, becomes a 500 with the
                // exception message as both description and body.
                response.StatusCode = 500;
                response.StatusDescription = ex.Message;
                response.Write(ex.Message);
                ErrorReporter.WriteError("Proxy process request", ex.Message, Utilities.GetErrorLogFolder());
            }
            finally
            {
                // Resources are released whether the relay succeeded or failed.
                if (webResponse != null)
                {
                    webResponse.Close();
                }
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                // The response is ended here on every path, so nothing after this handler adds to
                // it.
                response.End();
            }
        }


      
    }
}
