using Talbenor.Configuration;
using Talbenor.Web.UI.OpenLayers;
using System;
using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// Each label is a settable property, so the text can be set in page markup; a label that is
    /// never set stays null.
    /// </summary>
    [ToolboxData("<{0}:ZoomToCoordinateDialog runat=server></{0}:ZoomToCoordinateDialog>")]
    public class ZoomToCoordinateDialog : DialogBase
    {
        public string EastingLabel { get; set; }
        public string NorthingLabel { get; set; }
        public string LongitudeLabel { get; set; }
        public string LatLongLabel { get; set; }
        public string CoordinatesLabel { get; set; }
        public string LatitudeLabel { get; set; }
        public string ShowLocationLabel { get; set; }
        public string ButtonLabel { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        public ZoomToCoordinateDialog()
            : base("Talbenor.UI.ZoomToCoordinateDialog")
        {

        }

        /// <summary>
        /// OnPreRender event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(System.EventArgs e)
        {
            //call base
            base.OnPreRender(e);

            //check the dialog is visible and licenced
            if (Visible && IsLicenced())
            {
                //check is debug is set
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    //jqueryNumbeic
                    EmitJavascriptFrom("jquery.numeric.js", "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");

                    //include  dialog
                    EmitJavascriptFrom("ZoomToCoordinateDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ZoomToCoordinateDialog.js");
                }
            }
        }

        /// <summary>
        /// the get config method - produces the json object that defines how this dialog will behave
        /// </summary>
        /// <returns></returns>
        public override string GetConfig()
        {
            // If the map control cannot be found, or the map has no icon, the marker is the
            // literal null.
            Map map = ReallyFindControl(Page.Controls, MapId) as Map;
            string zoomToCoordinateIcon = "null";

            if (map != null)
            {
                MapConfiguration mapConfiguration = map.GetMapConfiguration();
                zoomToCoordinateIcon = mapConfiguration.ZoomToCoordinateIcon != null ? mapConfiguration.ZoomToCoordinateIcon.ToJSON() : "null";
            }

            //return the config
            return $"{base.GetConfig()}, labels: {GetLabels()} , marker:{zoomToCoordinateIcon}";
        }

        /// <summary>
        /// the json object containing the labels for the watermars etc
        /// </summary>
        /// <returns>the json string</returns>
        private string GetLabels()
        {
            // Every label is escaped, then quoted, so the result is an object literal. For
            // example, EastingLabel "E" gives {eastingLabel:"E",...}, with the exact quoting
            // depending on GetJsonString.
            return $@"{{eastingLabel:{GetJsonString(EscapeInvalidJavascriptChars(EastingLabel))},northingLabel:{GetJsonString(EscapeInvalidJavascriptChars(NorthingLabel))},longitudeLabel:{GetJsonString(EscapeInvalidJavascriptChars(LongitudeLabel))},latitudeLabel:{GetJsonString(EscapeInvalidJavascriptChars(LatitudeLabel))},latLongLabel:{GetJsonString(EscapeInvalidJavascriptChars(LatLongLabel))},coordinatesLabel:{GetJsonString(EscapeInvalidJavascriptChars(CoordinatesLabel))},showLocationLabel:{GetJsonString(EscapeInvalidJavascriptChars(ShowLocationLabel))},buttonLabel:{GetJsonString(EscapeInvalidJavascriptChars(ButtonLabel))}}}";
        }
    }
}
