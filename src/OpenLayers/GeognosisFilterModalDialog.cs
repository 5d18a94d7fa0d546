using Talbenor.Web.UI.Common.Util;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Allows the embedding of the GeognoSIS filter modal dialog OpenLayers control 
    /// </summary>
    public class GeognosisFilterModalDialog : OLGenericControlBase 
    {
        /// <summary>
        /// Gets or sets the user defined title text.
        /// </summary>
        /// <value>The title text.</value>
        public string TitleText {get;set;}

        /// <summary>
        /// Renders the javascript object instantiation script for the control using the specified map ID.
        /// </summary>
        /// <param name="mapID">The map ID.</param>
        /// <returns>the javascript object instantiation script for the control</returns>		
		public override string Render(string mapID)
        {
            base.Render(mapID);
            // The triple braces wrap the options in an object literal.
            return String.Format("{0} = new Talbenor.OpenLayers.GeognosisFilterModalDialog({{{1}}});", ID, GetOptionsJS());
        }
        /// <summary>
        /// Returns this control's options JS.
        /// </summary>
        /// <returns></returns>
        protected override string GetOptionsJS()
        {
            // TitleText goes through GetJsonString rather than direct formatting, so it arrives in
            // the script as a string value.
            return string.Format("{0}, titleText: {1}",base.GetOptionsJS(),Utilities .GetJsonString(TitleText));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Visible && IsLicenced())
            {
                // jQuery and jQuery UI are emitted before the dialog scripts in both modes,
                // because those scripts run on top of them.
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");

                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("ModalDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ModalDialog.js");
                    EmitJavascriptFrom("AjaxLoading.js", "Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");
                    EmitJavascriptFrom("Talbenor.OpenLayers.GeognosisFilterModalDialog.js", "Talbenor.Web.UI.OpenLayers.GeognosisFilter.Resources.GeognosisFilterModalDialog.js");

                }
                else
                {
                    EmitJavascriptFrom("TalbenorMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.TalbenorMini.js");
                }
            }
        }
    }
}
