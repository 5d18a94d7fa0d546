/*
 * Serves a script that embeds a quick-search box in another page. Query parameters name the
 * container element and the control, both checked to be identifier text, and optionally set
 * geolocation and fetch sizes. An EmbeddedQuickSearch is configured from these and from resource
 * strings. The response defines an init function that creates the search object and sends a
 * selected result to the notice board URL with its coordinates. It then loads the search script,
 * calls init once that has loaded, and finally adds the stylesheet link.
 */
namespace Talbenor.Web.UI.Controls.NoticeBoard.EmbeddedSearch
{
	using System;
	using System.Web;
	using Talbenor.Web.UI.Common.Util;
	using Talbenor.Util;
	using Talbenor.Configuration;
	using System.Security.Claims;
	using System.Text;
 
 
	public class EmbeddedSearchHandler : IHttpHandler 
	{
		/// <summary>
		/// Returns true, so one instance may serve many requests, and the class holds no fields.
		/// </summary>
		public bool IsReusable
		{
			get { return true; }
		}
 
		public void ProcessRequest(HttpContext context)
		{
			string containerId = context.Request.QueryString["controlTagId"];
			string embeddedControl = context.Request.QueryString["embeddedControlId"];
			string url = context.Request.QueryString["noticeboardUrl"];
 
			// Each missing or invalid required parameter is logged and then thrown, so nothing is
			// written to the response.
			if (string.IsNullOrEmpty(containerId))
			{
				ErrorReporter.WriteError("EmbeddedSearchHandler, process request", string.Format("required parameter, controlTagId, missing from url {0}",context.Request.RawUrl),Utilities.GetErrorLogFolder());
				throw new Exception(string.Format("required parameter, controlTagId, missing from url {0}", context.Request.RawUrl));
			}
 
			if (string.IsNullOrEmpty(embeddedControl))
			{
				ErrorReporter.WriteError("EmbeddedSearchHandler, process request", string.Format("required parameter, embeddedControlId, missing from url {0}",context.Request.RawUrl), Utilities.GetErrorLogFolder());
				throw new Exception(string.Format("required parameter, embeddedControlId, missing from url {0}",context.Request.RawUrl));
			}
 
			// Both IDs go straight into generated script as names, for example Talbenor.initmap1
			// and addScriptsearch1, so they are limited to letters, digits, underscore and dollar.
			if (!IsIdentifierText(containerId))
			{
				ErrorReporter.WriteError("EmbeddedSearchHandler, process request", string.Format("parameter, controlTagId, is not a valid identifier in url {0}",context.Request.RawUrl),Utilities.GetErrorLogFolder());
				throw new Exception(string.Format("parameter, controlTagId, is not a valid identifier in url {0}", context.Request.RawUrl));
			}
 
			if (!IsIdentifierText(embeddedControl))
			{
				ErrorReporter.WriteError("EmbeddedSearchHandler, process request", string.Format("parameter, embeddedControlId, is not a valid identifier in url {0}",context.Request.RawUrl), Utilities.GetErrorLogFolder());
				throw new Exception(string.Format("parameter, embeddedControlId, is not a valid identifier in url {0}",context.Request.RawUrl));
			}
			
			bool showGeolocate = false;
			// An unparsable value leaves showGeolocate false, because TryParse sets the out value
			// to false on failure.
			string shoGeolocatePar = context.Request.QueryString["showgeolocate"];
			if (!string.IsNullOrEmpty(shoGeolocatePar))
			{
				bool.TryParse(shoGeolocatePar,out showGeolocate);
			}
			
			EmbeddedQuickSearch qs = new EmbeddedQuickSearch();
			qs.ID = string.Format("{0}_qs",embeddedControl);
			qs.ContainerID = containerId;
			qs.ShowGeolocation = showGeolocate;
			
			// Each numeric option is set only when it is present and parses as an integer;
			// otherwise the control keeps its own value.
			string val = context.Request.QueryString["initialamountofresultstofetch"];
			int iVal = -1;
			if(!string.IsNullOrEmpty(val))
			{
				if(int.TryParse(val,out iVal))	qs.InitialAmountOfResultsToFetch = iVal;
			}
			
			int eVal = -1;
			val = context.Request.QueryString["extraresultstofetch"];
			if(!string.IsNullOrEmpty(val))
			{
				if(int.TryParse(val,out eVal))	qs.ExtraResultsToFetch = eVal;
			}
			
			int dVal = -1;
			val = context.Request.QueryString["delay"];
			if(!string.IsNullOrEmpty(val))
			{
				if(int.TryParse(val,out dVal))	qs.Delay = dVal;
			}
 
			string resourceFile = "Talbenor.Web.Resources";
			qs.ClearButtonText = Utilities.GetResourceString(resourceFile,"QS_ClearButton_Text");
			qs.CloseButtonImageUrl = Utilities.ToAbsoluteUrl("img/embeddedsearch/close_button.png");
			qs.ServiceUrl = Utilities.ToAbsoluteUrl("quicksearch.asmx");
			qs.SearchingText = Utilities.GetResourceString(resourceFile,"QS_Searching_Text");
			qs.InitialText = Utilities.GetResourceString(resourceFile,"QS_InitialText");
			qs.MoreDataText = Utilities.GetResourceString(resourceFile,"QS_MoreDataText");
			qs.ResultsDialogTitle = Utilities.GetResourceString(resourceFile,"QS_ResultsDialogTitleText");
			qs.ErrorText = Utilities.GetResourceString(resourceFile,"QS_Error_Text");
			qs.GeolocateImageURL =  Utilities.ToAbsoluteUrl("img/embeddedsearch/CurrentLocation_40x40_Desktop.png");
			qs.GeolocateImageAltText = Utilities.GetResourceString(resourceFile,"NB_GeoLocation_Alt_Text");
			qs.GeolocateTooltipText = Utilities.GetResourceString(resourceFile,"NB_GeoLocation_Tooltip_Text");
			qs.GeolocateCurrentText = Utilities.GetResourceString(resourceFile,"NB_GeoLocation_Current_Text");
			qs.GeolocateFailedText = Utilities.GetResourceString(resourceFile,"NB_GeoLocation_Failed_Text");
			qs.GeolocateUncapableText = Utilities.GetResourceString(resourceFile,"NB_GeoLocation_Uncapable_Text");
			qs.NothingFoundText = Utilities.GetResourceString(resourceFile,"QS_NothingFoundText");
			
			// Clearing headers and content drops anything already buffered, so only the generated
			// script is sent.
			context.Response.ClearHeaders();
			context.Response.Clear();
			context.Response.Buffer = true;
			// Set after ClearHeaders, which would put it back to text/html.
			context.Response.ContentType = "application/x-javascript";
			// Caching is turned off, so each request gets freshly built script text.
			context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			context.Response.Cache.SetNoTransforms();
			context.Response.Cache.SetAllowResponseInBrowserHistory(true);
			// Creates the Talbenor object if the host page does not already have one.
			context.Response.Write("if (typeof (Talbenor) == \"undefined\")\r\n{ Talbenor = {};}\r\n");
			// The init function runs qs.GetJSObject() and then sets a result handler. The handler
			// appends x, y, epsgCode and the encoded current location text to the notice board
			// URL, using "?" or "&" depending on whether the URL already has a query, and then
			// navigates there. For example, "nb.aspx?a=1" becomes "nb.aspx?a=1&x=...". The URL is
			// unescaped and then string-encoded to fit the single-quoted literal.
			context.Response.Write(string.Format("Talbenor.init{0} = function() {{ {1} Talbenor.{2}.resultSelectedEventHandler=function(eventArgs){{var baseUrl = '{3}';\r\nvar url = '';\r\nvar urlParams = 'x=' + eventArgs.x + '&y=' + eventArgs.y + '&epsgCode=' + eventArgs.epsgCode + '&currentLocation=' + encodeURIComponent(eventArgs.currentLocationText);\r\nif(baseUrl.indexOf('?') < 0) {{\r\n url = baseUrl + '?' + urlParams;\r\n}}\r\nelse{{\r\n url = baseUrl + '&' + urlParams;\r\n}}\r\nwindow.location=url;\r\n }};\r\n }};\r\n",embeddedControl,qs.GetJSObject(),qs.ID,HttpUtility.JavaScriptStringEncode(Uri.UnescapeDataString(url))));
			context.Response.Write(BuildScriptString(qs.GetScriptLocation(),string.Format("Talbenor.init{0}",embeddedControl),containerId));
			context.Response.Write(BuildStyleString());
		}
		
		/// <summary>
		/// Returns true for an empty string, but the callers have already rejected empty values by
		/// this point.
		/// </summary>
		private static bool IsIdentifierText(string value)
		{
			foreach (char c in value)
			{
				if (!char.IsLetterOrDigit(c) && c != '_' && c != '$') return false;
			}
			return true;
		}
		
		/// <summary>
		/// Writes and calls a function that appends a script tag for scriptUrl to head and calls
		/// initFunction once it loads. It uses the load event where addEventListener exists and
		/// readyState checks otherwise. The function name includes controlId, so several embeds on
		/// one page get separate loader names.
		/// </summary>
		private string BuildScriptString (string scriptUrl, string initFunction, string controlId)
		{
			StringBuilder scriptString = new StringBuilder();
			scriptString.AppendFormat("function addScript{0}() {{\r\n",controlId);
			scriptString.Append("var head = document.getElementsByTagName('head')[0];\r\n");
			scriptString.Append("var script;\r\n");
			scriptString.AppendFormat("var url='{0}'\r\n",Utilities.ToAbsoluteUrl(scriptUrl));
			scriptString.Append("script = document.createElement('script');\r\n");
			scriptString.Append("script.type = 'text/javascript';\r\n");
			scriptString.Append("script.src = url;\r\n");
			scriptString.Append("if(script.addEventListener) {");
			scriptString.AppendFormat("script.addEventListener(\"load\",function() {{\r\n {0}(); \r\n}},false);\r\n",initFunction);
			scriptString.Append("} else if(script.readyState) {");
			scriptString.AppendFormat("script.onreadystatechange = function() {{  if (script.readyState == 'complete' || script.readyState == 'loaded') {{ \r\n{0}();\r\n}}}};\r\n",initFunction);
			scriptString.Append("}");
			scriptString.Append("head.appendChild(script);\r\n");
			scriptString.Append("}\r\n");
			scriptString.AppendFormat("addScript{0}();\r\n",controlId);
			return scriptString.ToString();
		}
		/// <summary>
		/// Adds a link tag for the stylesheet served from GetSearchStyles.axd. It runs as soon as
		/// the response script runs, not after the search script loads.
		/// </summary>
		private string BuildStyleString ()
		{
			StringBuilder scriptString = new StringBuilder();
		
			scriptString.Append("var styleHead = document.getElementsByTagName('head')[0];\r\n");
			scriptString.Append("var styleTag = document.createElement('link');\r\n");
			scriptString.AppendFormat("styleTag.href = '{0}';\r\n",Utilities.ToAbsoluteUrl("GetSearchStyles.axd"));
			scriptString.Append("styleTag.rel='stylesheet';\r\n");
			scriptString.Append("styleTag.type='text/css';\r\n");
			scriptString.Append("styleHead.appendChild(styleTag);\r\n");
			return scriptString.ToString();
		}
	}
}
