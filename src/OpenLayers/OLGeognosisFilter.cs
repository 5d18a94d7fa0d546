/*
 * Builds the client-side script that creates a Talbenor.OpenLayers.GeognosisFilter from a config
 * object serialised to JSON. Render writes the map id into the config before serialising it, and
 * OnPreRender emits the separate filter script when debugging is enabled, or the minimised bundle
 * otherwise.
 */
using System;
using System.Web;
using System.Web.Script.Serialization;


using Talbenor.Configuration;
using Talbenor.Web.UI.Controls;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;


namespace Talbenor.Web.UI.OpenLayers {
    public class OLGeognosisFilter : OLControlBase
    {
        public OLGeognosisFilter()
        {
            // The default ID applies only when none is set; the config constructor chains here, so
            // it gets the same default.
            if (String.IsNullOrEmpty(this.ID)) {
                this.ID = "OLGeognosisFilter";
            }
        }

        public OLGeognosisFilter(OLGeognosisFilterConfig geognosisFilterConfig)
            : this() {
            this.Config = geognosisFilterConfig;
        }


        public string MapID { get; set; }

        public OLGeognosisFilterConfig Config { get; set; }

        public override string Render(string mapID)
        {
            String sResult = "";
            if (this.IsLicenced()) {
                // Config must be assigned before Render runs; storing mapID here makes the
                // serialised options carry "mapId".
                this.Config.MapID = mapID;

                // The line has no "var", so it assigns to the ID instead of declaring it.
                sResult = String.Format("{0} = new Talbenor.OpenLayers.GeognosisFilter({1});\r\n",
                    this.ID,
                    this.GetOptionsJS()
                );
            }

            return sResult;
        }


        private String GetOptionsJS()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this.Config);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.Visible && this.IsLicenced()) {

                HttpContext oContext = HttpContext.Current;
                if (oContext.IsDebuggingEnabled) {
                    this.EmitJavascriptFrom("Talbenor.OpenLayers.GeognosisFilter.js", "Talbenor.Web.UI.OpenLayers.GeognosisFilter.Resources.GeognosisFilter.js");
                }
                else {
                    this.EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
            }
        }
    }
}
