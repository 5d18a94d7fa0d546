/*
 * Serves the CSS for an embedded map: EmbeddableMaps.css always, plus EmbeddableFeatureInfo.css
 * when the comma-separated controls query value names featureinfo. The files are resolved to
 * physical paths under ~/css and handed, with the text/css content type, to the inherited
 * TextFileHandler overload.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.EmbeddableMaps
{
	public class AbsoluteStylesheetHandler : TextFileHandler
	{
		public override void ProcessRequest(HttpContext context)
		{
            var controlsToEnable = GetEnabledControls(context);
            var stylesheetsToReturn = new List<string>();

            var baseStylesheetLocation = GetServerFile(context, "~/css", "EmbeddableMaps.css");
            stylesheetsToReturn.Add(baseStylesheetLocation);
            if (ControlEnabled(controlsToEnable, "featureinfo"))
            {
                stylesheetsToReturn.Add(GetServerFile(context, "~/css", "EmbeddableFeatureInfo.css"));
            }

			base.ProcessRequest(context);
            ProcessRequest(context, stylesheetsToReturn, "text/css");
		}

        private string GetServerFile(HttpContext context, string folder, string fileName)
        {
            return Path.Combine(context.Server.MapPath(folder), fileName);
        }

        private bool ControlEnabled(IEnumerable<string> controls, string controlName)
        {
            // Matching ignores case but not whitespace. "?controls=KeyMap,FeatureInfo" enables the
            // feature-info sheet, while "KeyMap, featureinfo" does not, because Split leaves the
            // leading space.
            return !string.IsNullOrEmpty(controls.FirstOrDefault(control => control.ToLower() == controlName.ToLower()));
        }

        private IEnumerable<string> GetEnabledControls(HttpContext context)
        {
            var controlsQueryString = context.Request.QueryString["controls"];
            if (controlsQueryString != null)
            {
                return controlsQueryString.Split(',');
            }

            // An absent controls value gives an empty list, so only the base stylesheet is served.
            return new string[0];          
        }
	}
}
