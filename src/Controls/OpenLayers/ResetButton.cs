using System;
using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.OpenLayers
{
    /// <summary>
    /// The Reset Button is a subclass of <see cref="Talbenor.Web.UI.Controls.Button.Button"/>
    /// and is a type of <see cref="Talbenor.Web.UI.Controls.OpenLayers.NavigationTool"/>.
    /// </summary>
    [ToolboxData("<{0}:ResetButton runat=server></{0}:ResetButton>")]
    public class ResetButton : Talbenor.Web.UI.Controls.Button.Button
    {
        private string m_resetHandler;

        public ResetButton()   
            : base("Talbenor.UI.OpenLayers.ResetButton")
        {            
        }

        /// <summary>
        /// Gets or sets the name of a JavaScript function to be called when the button is reset.
        /// </summary>
        /// <value>Name of a JavaScript function.</value>
        /// <remarks>This must be the name of a function that takes no parameters and returns null e.g.
        /// "openSearch" will produce var button.onreset = function() {  openSearch(); }.</remarks>
        public string ResetHandler
        {
            get { return m_resetHandler; }
            set { m_resetHandler = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Visible && this.IsLicenced())
            {
                // Only debug mode emits ResetButton.js here; outside debug this override emits no
                // script of its own.
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("ResetButton.js", "Talbenor.Web.UI.Controls.OpenLayers.Resources.ResetButton.js");
                }
            }
        }

        protected override string GetConfig()
        {
            var onreset = "null";
            if (!String.IsNullOrEmpty(m_resetHandler))
            {
                // Doubled braces are literal, so a set handler yields { 'reset': {
                // handler:<GetJsonFunction output>, scope:null } }; a null or empty handler leaves
                // event as the literal null.
                onreset = String.Format("{{ 'reset': {{ handler:{0}, scope:null }} }} ",
                    GetJsonFunction(m_resetHandler));
            }

            // Result reads "<base config>,event:<object or null>".
            return String.Format("{0},event:{1}", base.GetConfig(), onreset);
        }
    }
}
