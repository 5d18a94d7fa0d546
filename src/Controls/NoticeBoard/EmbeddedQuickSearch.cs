/*
 * Extends the notice board quick search for embedded use. It names a different client class and
 * adds a container ID and geolocation settings to the client configuration. It also exposes a
 * static Page through which the embedded search script URL is resolved.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.NoticeBoard
{
	/// <summary>
	/// This control is EXPERIMENTAL only
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class EmbeddedQuickSearch : NoticeBoardQuickSearch
    {
        #region Statics
        /// <summary>
        /// The string passed to the base is the name of the client-side class to construct.
        /// </summary>
        public EmbeddedQuickSearch() : base("Talbenor.UI.NoticeBoard.NoticeBoardEmbeddedQuickSearch") {
        }

        //The scripts for this control need to be cached for 'embedded' cases
        private static Page m_page;
        // create cached page to ensure only create once
        public static Page cachedPage
        {
    	    // Lazily creates one Page, which all instances share through the static field.
    	    get
    	    {
    		    if(m_page == null)
    		    {
    			    m_page = new Page();
    		    }
    		    return m_page;
    	    }
        }
        /// <summary>
        /// Picks the merged script when debugging is enabled and the minimised one otherwise, and
        /// resolves its URL through the cached page's ClientScript.
        /// </summary>
        public string GetScriptLocation()
        {
            var location = "";
            var clientScript = cachedPage.ClientScript;
            // get current script
            if(HttpContext.Current.IsDebuggingEnabled)
            {
                location = clientScript.GetWebResourceUrl(GetType(), "Talbenor.Web.UI.Script.MinimisedScripts.EmbeddedSearchMerged.js");
            }
            else
            {
                location = clientScript.GetWebResourceUrl(GetType(), "Talbenor.Web.UI.Script.MinimisedScripts.EmbeddedSearchMini.js");
            }
            return location;
        }
        #endregion

        public string ContainerID { get; set; }

        #region Protected Members
        #region GetConfig
        protected override string GetConfig()
        {
            // The base configuration comes first and the added keys follow a comma.
            // ShowGeolocation is lowercased into a JavaScript boolean, and the alt text is escaped
            // before JSON encoding.
            return String.Format("{0},containerID:'{1}', showGeolocation:{2}, geolocateImageURL:{3}, geolocateImageAltText:{4}",
                                 base.GetConfig(), ContainerID, ShowGeolocation.ToString().ToLower(),
                                 GetJsonString(GeolocateImageURL), GetJsonString(EscapeInvalidJavascriptChars(GeolocateImageAltText)));
        }
        #endregion
        #endregion
        #region ControlBase Implementation
        /// <summary>
        /// Is licenced test. 
        /// </summary>
        /// <returns>true if licenced</returns>
        public override bool IsLicenced() {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
        #endregion
    }
}
