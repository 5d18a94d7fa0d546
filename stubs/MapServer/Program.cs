// STAND-IN: the map-server stand-in. It replaces, for runs and tests on 127.0.0.1, the map servers the code calls:
// WMS, WMTS and WFS servers (capabilities, DescribeFeatureType, maps, legends, features, tiles), tile caches (their
// CacheMetadata.txt/.json and tiles) and a GeognoSIS server (the collections the search-by-area handler forwards to,
// and the print templates the legend handler reads and posts to). It answers from what it holds (catalogue.xml) and
// what it is sent; nothing is fixed per test. Started by site/services.sh:
//     mono MapServer.exe --port 8095 [--data catalogue.xml]
// Paths under /secure/ ask for Basic authentication (the catalogue's users); paths under /keyed/ ask for the
// catalogue's key in the query. Both then serve as without the prefix.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace Stubs.MapServer
{
    /// <summary>
    /// An answer: status, content type and body.
    /// </summary>
    public class Reply
    {
        /// <summary>
        /// The HTTP status.
        /// </summary>
        public int Status { get; set; } = 200;

        /// <summary>
        /// The content type.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// The body.
        /// </summary>
        public byte[] Body { get; set; }

        /// <summary>
        /// A text answer.
        /// </summary>
        public static Reply Text(string text, string contentType = "text/plain", int status = 200)
        {
            return new Reply { Status = status, ContentType = contentType + "; charset=utf-8", Body = new UTF8Encoding(false).GetBytes(text) };
        }

        /// <summary>
        /// An XML document.
        /// </summary>
        public static Reply Xml(XDocument document, string contentType = "text/xml")
        {
            return Text(document.Declaration + Environment.NewLine + document.ToString(), contentType);
        }

        /// <summary>
        /// An object as JSON.
        /// </summary>
        public static Reply Json(object value, int status = 200)
        {
            return Text(new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(value), "application/json", status);
        }

        /// <summary>
        /// A PNG image.
        /// </summary>
        public static Reply Png(byte[] png)
        {
            return new Reply { ContentType = "image/png", Body = png };
        }

        /// <summary>
        /// 404 with the path.
        /// </summary>
        public static Reply NotFound(string path)
        {
            return Text($"not found: {path}", "text/plain", 404);
        }

        /// <summary>
        /// 400 with a message.
        /// </summary>
        public static Reply BadRequest(string message)
        {
            return Text(message, "text/plain", 400);
        }
    }

    /// <summary>
    /// What a handler needs from a request.
    /// </summary>
    public class Call
    {
        /// <summary>
        /// GET, POST...
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// The path below the service's prefix, unescaped, without a leading slash.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The query parameters (names compared without case).
        /// </summary>
        public NameValueCollection Query { get; set; }

        /// <summary>
        /// The body as text (UTF-8).
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// The address of the stand-in as the caller named it, with /secure or /keyed when used, e.g.
        /// "http://127.0.0.1:8095".
        /// </summary>
        public string BaseUrl { get; set; }

        /// <summary>
        /// A query parameter, or the default.
        /// </summary>
        public string Get(string name, string defaultValue = null)
        {
            var value = Query[name];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }

    /// <summary>
    /// The program: listens on 127.0.0.1 and routes each request to a service.
    /// </summary>
    public static class Program
    {
        private static Catalogue m_catalogue;
        private static OgcServices m_ogc;
        private static GeognosisService m_geognosis;

        /// <summary>
        /// Runs the stand-in until it is killed. Arguments: --port N (default 8095), --data path-of-catalogue.xml.
        /// </summary>
        public static int Main(string[] args)
        {
            var port = 8095;
            var data = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.xml");
            for(var i = 0; i + 1 < args.Length; i += 2)
            {
                if(args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if(args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }

            m_catalogue = Catalogue.Load(data);
            m_ogc = new OgcServices(m_catalogue);
            m_geognosis = new GeognosisService(m_catalogue);

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"map-server stand-in on http://127.0.0.1:{port}/ serving {data}");

            while(true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                reply = Route(context.Request);
            }
            catch(Exception ex)
            {
                reply = Reply.Text(ex.ToString(), "text/plain", 500);
            }

            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                if(reply.Status == 401)
                {
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"map-server stand-in\"");
                }
                response.ContentType = reply.ContentType;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.HttpMethod} {context.Request.Url.PathAndQuery} -> {reply.Status}");
            }
            catch(Exception ex)
            {
                Console.WriteLine($"{context.Request.Url}: {ex.Message}");
            }
        }

        private static Reply Route(HttpListenerRequest request)
        {
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            var baseUrl = $"{request.Url.Scheme}://{request.Url.Authority}";

            if(path.StartsWith("/secure/", StringComparison.OrdinalIgnoreCase))
            {
                if(!Authenticated(request.Headers["Authorization"]))
                {
                    return Reply.Text("authentication required", "text/plain", 401);
                }
                path = path.Substring("/secure".Length);
                baseUrl += "/secure";
            }
            else if(path.StartsWith("/keyed/", StringComparison.OrdinalIgnoreCase))
            {
                if(m_catalogue.ApiKeyParam == null || query[m_catalogue.ApiKeyParam] != m_catalogue.ApiKey)
                {
                    return Reply.Text("a valid key is required", "text/plain", 403);
                }
                path = path.Substring("/keyed".Length);
                baseUrl += "/keyed";
            }

            string body = null;
            if(request.HasEntityBody)
            {
                using(var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
            }

            var segments = path.Trim('/').Split(new[] { '/' }, 2);
            var call = new Call
            {
                Method = request.HttpMethod.ToUpperInvariant(),
                Path = segments.Length > 1 ? segments[1] : "",
                Query = query,
                Body = body,
                BaseUrl = baseUrl
            };

            switch(segments[0].ToLowerInvariant())
            {
                case "wms":
                    return m_ogc.Wms(call);
                case "wfs":
                    return m_ogc.Wfs(call);
                case "wmts":
                    return m_ogc.Wmts(call);
                case "tiles":
                    return m_ogc.Tiles(call);
                case "geognosis":
                    return m_geognosis.Handle(call);
                case "":
                    return Reply.Text(Index(baseUrl));
                default:
                    return Reply.NotFound(path);
            }
        }

        private static bool Authenticated(string header)
        {
            if(header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            var colon = pair.IndexOf(':');
            return colon > 0 && m_catalogue.Users.TryGetValue(pair.Substring(0, colon), out var password) && password == pair.Substring(colon + 1);
        }

        private static string Index(string baseUrl)
        {
            var text = new StringBuilder();
            text.AppendLine("map-server stand-in (for runs and tests)");
            text.AppendLine($"WMS   {baseUrl}/wms?service=WMS&request=GetCapabilities  (GetMap, GetLegendGraphic)");
            text.AppendLine($"WFS   {baseUrl}/wfs?service=WFS&request=GetCapabilities  (DescribeFeatureType, GetFeature)");
            text.AppendLine($"WMTS  {baseUrl}/wmts?request=GetCapabilities  (GetTile)");
            foreach(var cache in m_catalogue.TileCaches)
            {
                text.AppendLine($"tiles {baseUrl}/tiles/{cache.Name}/CacheMetadata.{cache.Metadata}  {baseUrl}/tiles/{cache.Name}/{{z}}/{{x}}/{{y}}.png");
            }
            foreach(var key in m_catalogue.Collections.Keys.OrderBy(k => k))
            {
                text.AppendLine($"GeognoSIS {baseUrl}/geognosis/{key}.json  .wkt");
            }
            text.AppendLine($"Basic authentication under {baseUrl}/secure/..., a key (?{m_catalogue.ApiKeyParam}=...) under {baseUrl}/keyed/...");
            return text.ToString();
        }
    }
}
