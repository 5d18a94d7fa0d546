using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.Controls;
using Newtonsoft.Json;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Allows the embedding of the GeognoSIS filter display OpenLayers control 
    /// </summary>
    public class GeognosisFilterDisplayControl : OLGenericControlBase 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeognosisFilterDisplayControl"/> class.
        /// </summary>
        /// <param name="filterControlID">The filter control.</param>
        /// <param name="displayControlID">The display control.</param>
        /// <param name="labels">The labels.</param>
        public GeognosisFilterDisplayControl(string filterControlID, string displayControlID, GeognosisFilterDisplayLabels labels)
        {
            Labels = labels;
            FilterControlID = filterControlID;
            DisplayControlID = displayControlID;
        }        
        /// <summary>
        /// Gets or sets a value indicating whether to automatically open a filter after changing the selection. Defaults to false.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the filter is activated automatically on selection change; otherwise, <c>false</c>.
        /// </value>
        public bool AutoActivate { get; set; }
        /// <summary>
        /// Gets or sets the filter control.
        /// </summary>
        /// <value>The filter control.</value>
        public string FilterControlID { get; set; }
        /// <summary>
        /// Gets or sets the display control.
        /// </summary>
        /// <value>The display control.</value>
        public string DisplayControlID{ get; set; }
        /// <summary>
        /// Gets or sets the labels.
        /// </summary>
        /// <value>The labels.Json serialized and converted to object literal (so keys and values within the labels object should
        /// not contain single or double quotes as this will raise javascript errors - prefer ' over ")</value>
        public GeognosisFilterDisplayLabels Labels { get; set; }
		/// <summary>
        /// Renders the javascript object instantiation script for the control using the specified map ID.
        /// </summary>
        /// <param name="mapID">The map ID.</param>
        /// <returns>the javascript object instantiation script for the control</returns>		
		public override string Render(string mapID)
        {
            base.Render(mapID);
            // The triple braces produce a literal object brace around the option list, so the
            // result looks like ID = new ...({options});
            return String.Format("{0} = new Talbenor.OpenLayers.GeognosisFilterDisplayControl({{{1}}});\r\n", ID, GetOptionsJS());
        }
        /// <summary>
        /// Returns this control's options JS.
        /// </summary>
        /// <returns></returns>
        protected override string GetOptionsJS()
        {
           // FilterControlID and DisplayControlID are written without quotes, so they must name
           // client-side objects. AutoActivate is lowercased to give the JavaScript words true or
           // false.
           return String.Format("{0}, filterControl: {1}, displayControl: {2}, labels: {3}, autoActivate: {4}", base.GetOptionsJS(), 
                                        FilterControlID, DisplayControlID,GetLabelJson(),AutoActivate.ToString().ToLower());
        }
        /// <summary>
        /// Labels are serialized as a JSON object using the JsonProperty names. A null Labels
        /// serializes to null.
        /// </summary>
        private string GetLabelJson()
        {            
            //uses newtonsoft json serializer - so keys and values are enclosed in double quotes
            return JsonConvert.SerializeObject(Labels);         
        }

       protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Visible && IsLicenced())
            {
                // In debug mode the single source file is sent. Otherwise the minimised bundle is
                // expected to contain this control.
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("Talbenor.OpenLayers.GeognosisFilterDisplayControl.js", "Talbenor.Web.UI.OpenLayers.GeognosisFilter.Resources.GeognosisFilterDisplayControl.js");
                }
                else
                {
                    EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
                
            }
        }
    }
}
