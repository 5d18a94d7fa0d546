/*
 * Answers a request for an embeddable map with JavaScript that builds the map inside a host page.
 * ProcessRequest reads the request and configures a server-side Map with controls, centre,
 * resolution, scale, an optional marker and callbacks. It renders the map's HTML and script to
 * strings. It then writes, in order: a guard that defines Talbenor, the map script, a loader that
 * fetches the map's script files one after another and then calls the map's init function, the
 * HTML, the session's "urls" value and a stylesheet loader. Per-request settings live in instance
 * fields.
 */
using System;
using System.Web;
using System.Web.UI;
using Talbenor.Configuration;
using Talbenor.Web.UI;
using Talbenor.Web.UI.OpenLayers;
using System.Text;
using System.IO;
using System.Drawing;
using Talbenor.Web.UI.Util;
using System.Web.SessionState;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Configuration.Exceptions;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.EmbeddableMaps
{
	public class EmbeddedMapHandler : IHttpHandler, IRequiresSessionState
	{
		/// <summary>
		/// Returning false makes ASP.NET use a fresh handler for each request instead of sharing
		/// this one, whose fields hold request state.
		/// </summary>
		public bool IsReusable
		{
			get { return false; }
		}
        
		private bool m_mapSymbol = false;
		private string m_mapMarker = "img/MapPinGenericRed.png";
		private string m_controlsString = "";
		/// <summary>
		/// Defaults used when no symbol config applies: a 30×30 icon offset by half its size in
		/// each direction.
		/// </summary>
		private int iconHeight = 30;
		private int iconWidth = 30;
		private int iconOffsetX = -15;
		private int iconOffsetY = -15;

		public virtual void ProcessRequest(HttpContext context)
		{

			// Only these two fields are reset; the icon fields keep their initial values unless a
			// shown symbol overrides them below.
			m_mapSymbol = false;
			m_controlsString = "";
			                                                                
			Map map = new Map();
			bool boolTemp = false;

			// Required parameters
			string mapControlTagValue = context.Request.QueryString["mapid"];
            string requestedMapName = context.Request.QueryString["mapname"];

			// A missing mapid or mapname is logged to the error folder and then thrown, so the
			// caller receives no script.
			if (string.IsNullOrEmpty(mapControlTagValue))
			{
                Talbenor.Util.ErrorReporter.WriteError("Embeddable Maps, process request", string.Format("required parameter, mapid, missing from url {0}", context.Request.RawUrl), Utilities.GetErrorLogFolder());
				throw (new Exception(string.Format("required parameter, mapid, missing from url {0}", context.Request.RawUrl)));
			}
			if (string.IsNullOrEmpty(requestedMapName))
			{
                Talbenor.Util.ErrorReporter.WriteError("Embeddable Maps, process request", string.Format("required parameter, mapname, missing from url {0}", context.Request.RawUrl), Utilities.GetErrorLogFolder());
				throw (new Exception(string.Format("required parameter, mapname, missing from url {0}", context.Request.RawUrl)));
			}

            if (!string.IsNullOrEmpty(context.Request.QueryString["allowAddIns"]))
			{
                // TryParse accepts "true" or "false" in any case. Any other value, or no
                // parameter, leaves AllowAddIns false.
                bool.TryParse(context.Request.QueryString["allowAddIns"], out boolTemp);
			}
			map.AllowAddIns = boolTemp;

			// see if we have mapSymbol and get the image from config file, no image no mapSymbol
			ImageInfo ii = null;
			// A lookup that finds no maps, or not this map, is treated as "no icon config", which
			// later keeps the marker off. Other exceptions propagate.
			try
			{
				ii = ConfigurationManager.GetEmbeddableMapConfiguration(requestedMapName);
			}
			catch (NoMapsException)
			{
				ii = null;
			}
			catch (MapNotFoundException)
			{
				ii = null;
			}
			string imageName = null;
			if (ii != null)
			{
                if (!string.IsNullOrEmpty(context.Request.QueryString["showsymbol"]))
				{
					// m_mapSymbol becomes true only for a value parsing as true, and only when
					// icon config exists, so the marker below never uses unset config values.
					bool.TryParse(context.Request.QueryString["showsymbol"], out m_mapSymbol);
					if (m_mapSymbol)
					{
						iconHeight = ii.Height;
						iconWidth = ii.Width;
						iconOffsetX = ii.OffsetX;
						iconOffsetY = ii.OffsetY;
						// The configured file name is made absolute with Utilities.ToAbsoluteUrl
						// before being used as the marker image.
						imageName = ToAbsoluteUrl(ii.FileName);
					}
				}
			}

			map.ID = mapControlTagValue;
			map.MapName = requestedMapName;
			// Styles are not rendered with the map; BuildStyleString adds a stylesheet link at the
			// end of the response instead.
			map.RenderStyles = false;
			// These locations feed BuildScriptString, which loads them in array order.
			string[] scriptLocations = map.GetScriptLocations();


            if (!string.IsNullOrEmpty(context.Request.QueryString["controls"]))
			{
                m_controlsString = context.Request.QueryString["controls"];
			}
			// Splitting an empty string yields one empty entry, so the loop below always runs at
			// least once, and that entry matches no case.
			string[] controlsArray = m_controlsString.Split(',');

			// Pinch zoom is added on every request, ahead of any requested controls.
			map.OLControls.Add(new OLGenericControl() { ID = "Pinch", ControlType = "PinchZoom", Options = "autoActivate:true" });

			if (controlsArray.Length > 0)
			{
				foreach (string olControl in controlsArray)
				{
					// Names match case-insensitively but are not trimmed, and unknown names are
					// ignored. A name listed twice adds its control twice. "scaleline" and
					// "scalebar" both give the same ScaleLine control.
					switch (olControl.ToLower())
					{

						case "keymap":
							{
								map.OLControls.Add(new OLKeyMap() { ID = "keymap", height = 200, width = 200 });
								break;
							}
						case "scaleline":
						case "scalebar":
							{
								map.OLControls.Add(new OLGenericControl() { ID = "ScaleLine", ControlType = "ScaleLine" });
								break;
							}
						case "layerswitcher":
							{
								map.OLControls.Add(new OLGenericControl() { ID = "LayerSwitcher", ControlType = "LayerSwitcher" });
								break;
							}
						case "mouseposition":
							{
								map.OLControls.Add(new OLGenericControl() { ID = "MousePosition", ControlType = "MousePosition", Options = "numDigits:0,emptyString: '0, 0'" });
								break;
							}
						case "panzoom":
							{
								map.OLControls.Add(new OLGenericControl() { ID = "PanZoom", ControlType = "PanZoomBar" });
								break;
							}
						case "featureinfo":
							{
								// The feature-info control uses fixed popup sizes, XML responses
								// and a limit of 5 features. Its texts come from the
								// Talbenor.Web.Resources resources.
								map.OLControls.Add(new OLFeatureInfoEmbedded()
								{
									ID = "Featureinfo",
									PopupHeight = 150,
									PopupWidth = 400,
									Options = "autoActivate:true",
									FooterId = "footercontainer",
									DialogControllerID = "dController",
									MenuId = "menu",
									ResponseType = FeatureInfoResponseType.xml,
									ShowNothingFoundMessage = false,
									ShowNoVisibleLayersMessage = false,
									ScriptContentPlaceHolder = "scriptcontainer",
									GeognosisFeatureLimit = 5,
									MoreInfoTitleText = Utilities.GetResourceString("Talbenor.Web.Resources", "UI_FI_Dialog_More_Info_Title_Text"),
									ShowMoreText = Utilities.GetResourceString("Talbenor.Web.Resources", "FI_ShowMoreText"),
									NothingFoundText = Utilities.GetResourceString("Talbenor.Web.Resources", "FI_NoFeaturesFoundText"),
									ShowingText = Utilities.GetResourceString("Talbenor.Web.Resources", "FI_ShowingText"),
									TitleText = Utilities.GetResourceString("Talbenor.Web.Resources", "UI_FI_Dialog_Title_Text"),
									ShowAllText = Utilities.GetResourceString("Talbenor.Web.Resources", "FI_ShowAllText"),
									BackButtonText = Utilities.GetResourceString("Talbenor.Web.Resources", "FI_Back_Button_Text"),
									NextButtonText = Utilities.GetResourceString("Talbenor.Web.Resources", "FI_Next_Button_Text"),
									CloseAllText = Utilities.GetResourceString("Talbenor.Web.Resources", "FI_Close_All_Text")
								});
								break;
							}
					}
				}
			}

            // X and Y are read through context.Request, which also covers form, cookie and server
            // variables, and both must be present. double.Parse uses the current culture and
            // throws on malformed numbers.
            if (!string.IsNullOrEmpty(context.Request["X"]) && !string.IsNullOrEmpty(context.Request["Y"]))
			{
                double xCenter = double.Parse(context.Request["X"]);
                double yCenter = double.Parse(context.Request["Y"]);
				map.Centre = new PointD(xCenter, yCenter);

			    // The marker needs both a centre and an enabled symbol. It is placed at the centre
			    // with the configured size and offset.
			    if (m_mapSymbol) 
			        map.InitialCoordinateMarker = new Marker("initialLocation", imageName, new Size(iconWidth, iconHeight), map.Centre, new Size(iconOffsetX, iconOffsetY));
			}
            if (!string.IsNullOrEmpty(context.Request["resolution"]))
			{
                // decimal.Parse here and int.Parse for scale throw on malformed values, which
                // fails the whole request.
                decimal res = decimal.Parse(context.Request["resolution"]);
				map.Resolution = res;
			}
            if (!string.IsNullOrEmpty(context.Request["scale"]))
			{

                int scale = int.Parse(context.Request["scale"]);
				map.Scale = scale;
			}
            String initialisedCallback = context.Request["initialisedcallback"];
            String initialisedCallbackScope = context.Request["initialisedcallbackscope"];

            if (!string.IsNullOrEmpty(initialisedCallback))
            {
                if (string.IsNullOrEmpty(initialisedCallbackScope))
                {
                    // Without an explicit scope, the callback is registered with "window" as its
                    // scope.
                    initialisedCallbackScope = "window";
                }

                map.ClientSideAfterInitCollection.Add(new ClientEvent() { Eventhandler = initialisedCallback, Scope = initialisedCallbackScope });
            }

            // controlTag names the host element for the map; it is passed through unchecked and
            // may be null.
            string mapContainerId = context.Request["controlTag"];

            map.MapContainerDiv = mapContainerId;

			// The container and script tags are turned off, and the handler writes the map's
			// output into its own JavaScript response.
			map.RenderContainer = false;
			map.RenderScriptTags = false;

			// Registered as a before-init event so OpenLayers.ImgPath points at the absolute
			// /img/embedded/ URL before the map initialises.
			map.ClientSideBeforeInitCollection.Add( new ClientEvent() {
																		  Eventhandler = string.Format("(function() {{ OpenLayers.ImgPath = '{0}'; }})", ToAbsoluteUrl("/img/embedded/"))
																	  });


			StringBuilder finalString = new StringBuilder();
			StringWriter sWriter = new StringWriter(finalString);
			HtmlTextWriter hWriter = new HtmlTextWriter(sWriter);


			// The map is rendered into an in-memory StringBuilder so its HTML can be written into
			// the response after the script loader.
			map.RenderControl(hWriter);
			string html = finalString.ToString();
			hWriter.Dispose();
			sWriter.Dispose();

			string js = map.RenderJS();

            // Headers and any buffered output are cleared first, so the response holds only what
            // is written below, marked no-cache.
            context.Response.ClearHeaders();
			context.Response.Clear();
			context.Response.Buffer = true;
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.Cache.SetNoTransforms();
            context.Response.Cache.SetAllowResponseInBrowserHistory(true);

            // Defines the Talbenor object if the host page lacks it, because the loader ends by
            // calling a function on Talbenor.
            context.Response.Write("if (typeof (Talbenor) == \"undefined\")\r\n{ Talbenor = {};}\r\n");

            context.Response.Write(js);
			context.Response.Write(BuildScriptString(scriptLocations, map.GetInitFunction(), map.ID));
			context.Response.Write(html);
			// Session is available because the handler implements IRequiresSessionState. Whatever
			// is stored under "urls" is written as-is.
			context.Response.Write(context.Session["urls"]);
			// The stylesheet request carries the same controls string, or an empty one if none was
			// given.
			context.Response.Write(BuildStyleString(string.Format("controls={0}", m_controlsString)));
			context.Response.ContentType = "application/x-javascript";

		}

		private string BuildStyleString(string controlsQueryString)
		{
			/*  
			 * This generates the following JS to include the stylesheet dynamically:
			 * 
			 *  var styleHead = document.getElementsByTagName('head')[0];
			 *	var styleTag = document.createElement('link');
             *  styleTag.href = 'http://localhost:3909/webmap/GetStyles.axd?controls=featureinfo';
             *  styleTag.rel='stylesheet';
             *  styleTag.type='text/css';
			 *  styleHead.appendChild(styleTag);
             * 
            */
			StringBuilder s = new StringBuilder();
            s.Append("var styleHead = document.getElementsByTagName('head')[0];\r\n");
            s.Append("var styleTag = document.createElement('link');\r\n");
            // The href is made absolute, so it resolves against this server rather than the host
            // page's address.
            s.AppendFormat("styleTag.href = '{0}';\r\n", ToAbsoluteUrl(string.Format("GetStyles.axd?{0}", controlsQueryString)));
            s.Append("styleTag.rel='stylesheet';\r\n");
            s.Append("styleTag.type='text/css';\r\n");
            s.Append("styleHead.appendChild(styleTag);\r\n");
			return s.ToString();

		}

        /// <summary>
        /// <code>
        /// function addScript{mapid}{index}() {
        /// var head = document.getElementsByTagName('head')[0];
        /// var script;
        /// var url='http://localhost:3909/OpenLayers.js'
        /// script = document.createElement('script');
        /// script.type = 'text/javascript';
        /// script.src = url;
        /// if(script.addEventListener) {script.addEventListener("load",function() { addScript{mapid}{index + 1}(); },false);
        /// } else if(script.readyState) {script.onreadystatechange= function() { if (script.readyState == 'complete' || script.readyState == 'loaded'  )addScript{mapid}{index + 1}(); }
        /// }head.appendChild(script);
        /// }
        /// </code>
        /// </summary>
		private string BuildScriptString(string[] scriptArray, string mapInitFunction, String mapId)
		{

			StringBuilder s = new StringBuilder();
			// Each location gets its own function. With two locations and mapId "m", addScriptm0
			// loads the first file and on load calls addScriptm1, which loads the second and on
			// load calls Talbenor.{init}.
			for (int index = 0; index < scriptArray.Length; index++)
			{
                s.AppendFormat("function addScript{0}{1}() {{\r\n", mapId, index);
                s.Append("var head = document.getElementsByTagName('head')[0];\r\n");
                s.Append("var script;\r\n");
                s.AppendFormat("var url='{0}'\r\n", ToAbsoluteUrl(scriptArray[index]));
                s.Append("script = document.createElement('script');\r\n");
                s.Append("script.type = 'text/javascript';\r\n");
                s.Append("script.src = url;\r\n");
                // Only the last function calls the init function, so it runs after every script
                // has loaded. addEventListener is tried first, and onreadystatechange is the
                // fallback.
                if (index < scriptArray.Length - 1)
                {
                    s.Append("if(script.addEventListener) {");
                    s.AppendFormat("script.addEventListener(\"load\",function() {{ addScript{0}{1}(); }},false);\r\n", mapId, (index + 1));
                    s.Append("} else if(script.readyState) {");
                    s.AppendFormat("script.onreadystatechange= function() {{ if (script.readyState == 'complete' || script.readyState == 'loaded'  )addScript{0}{1}(); }}\r\n", mapId, (index + 1));
                    s.Append("}");
                }
                else
                {
                    s.Append("if(script.addEventListener) {");
                    s.AppendFormat("script.addEventListener(\"load\",function() {{ Talbenor.{0}(); }},false);\r\n", mapInitFunction);
                    s.Append("} else if(script.readyState) {");
                    s.AppendFormat("script.onreadystatechange = function() {{  if (script.readyState == 'complete' || script.readyState == 'loaded') {{ Talbenor.{0}();}}}};\r\n", mapInitFunction);
                    s.Append("}");

                }
                s.Append("head.appendChild(script);\r\n");
                s.Append("}\r\n");
			}

            // Starts the chain. With an empty array nothing is emitted and the init function is
            // never called.
            if (scriptArray.Length > 0)
            {
                s.AppendFormat("addScript{0}0();\r\n", mapId);
            }

			return s.ToString();
		}


		/// <summary>
		/// Converts a relative URL to an absolute URL
		/// </summary>
		public static string ToAbsoluteUrl(string relativeUrl)
		{
			return Utilities.ToAbsoluteUrl(relativeUrl);
		}

		public static string GetBaseURL()
		{
			return Utilities.GetBaseURL();
		}
	}
}
