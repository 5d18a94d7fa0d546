/*
 * Feature-info control for embedded maps. It swaps in a different results-display constructor and
 * emits a Talbenor.OpenLayers.EmbeddedFeatureInfoEx in place of the base script.
 */
using System.Text;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.OpenLayers;

namespace Talbenor.Web.UI.EmbeddableMaps
{
	public class OLFeatureInfoEmbedded : OLFeatureInfoEx
	{
		private const string EMBEDDED_RESULT_DISPLAY_CONSTRUCTOR = "Talbenor.OpenLayers.FeatureInfoEmbeddedResultsDisplay";
        public OLFeatureInfoEmbedded() {}

		protected override string GetResultDisplayConstructor()
		{
			return EMBEDDED_RESULT_DISPLAY_CONSTRUCTOR;
		}

		public override string Render(string mapID)
		{
			// The base output is discarded, and only the script built here is returned. An
			// unlicensed control yields an empty string.
			base.Render(mapID);

			string returnVal = "";
            if (IsLicenced())
			{
				StringBuilder tempS = new StringBuilder();
				// the extra queryVisible option will see if we just want to display visible layers
				tempS.AppendFormat("var {0} = new Talbenor.OpenLayers.EmbeddedFeatureInfoEx({{{1},  queryVisible: false}});\r\n", this.ID, GetOptionsJS());
				string eventHandlerScript = GetClientEventHandlers();


				if (!string.IsNullOrEmpty(eventHandlerScript))
				{
					// Client event handlers are attached through events.on only when there are
					// any.
					tempS.AppendFormat("{0}.events.on({{ {1} }});\r\n", this.ID, eventHandlerScript);

				}
				returnVal = tempS.ToString();
			}
			return returnVal;

		}
	}
}
