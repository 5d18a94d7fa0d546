/*
 * Extends the notice board current-location control for embedded use. It adds a container ID to
 * the client configuration and produces the constructor statement as a plain string, with no
 * script tags. It also exposes a static Page and a method that returns the URL of the embedded
 * search script resource.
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
	public class EmbeddedCurrentLocation : NoticeBoardCurrentLocation
    {

        #region Statics
        //The scripts for this control need to be cached for 'embedded' cases
        private static Page m_page;
        // create cached page to ensure only create once
        public static Page cachedPage
        {
    	    // Creates the static Page on first access and returns the same instance afterwards.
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
        /// Returns the web resource URL of the merged script when debugging is enabled, and of the
        /// minimised script otherwise. It resolves the URL through EmbeddedQuickSearch's cached
        /// page.
        /// </summary>
        public string GetScriptLocation()
        {
    	    var location = "";
    	    var clientScript = EmbeddedQuickSearch.cachedPage.ClientScript;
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

        protected override string GetConfig()
        {
            // ContainerID is written between single quotes without JSON encoding. The two text
            // values are escaped first and then JSON-encoded.
            return String.Format("{0},containerID:'{1}',currentLocationTitleText:{2},noticeBoardLinkText:{3}",
                                 base.GetConfig(), ContainerID, GetJsonString(EscapeInvalidJavascriptChars(CurrentLocationTitleText)), 
                                 GetJsonString(EscapeInvalidJavascriptChars(NoticeBoardLinkText)));
        }

        public string GetJSObject()
        {
            // Returns only the JavaScript statement, ending in a line break, with no script tag
            // around it.
            return String.Format("Talbenor.{0} = new Talbenor.UI.NoticeBoard.EmbeddedCurrentLocation({{ {1} }});\r\n",
                                     ID, GetConfig());
        }

        #region ControlBase Implementation
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
        #endregion
    }
}
