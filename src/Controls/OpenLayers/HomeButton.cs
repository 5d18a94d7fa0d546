using System;
using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.OpenLayers
{
    /// <summary>
    /// The Home Button is a subclass of <see cref="Talbenor.Web.UI.Controls.Button.Button"/>
    /// and is a type of <see cref="Talbenor.Web.UI.Controls.OpenLayers.NavigationTool"/>.
    /// </summary>
    [ToolboxData("<{0}:HomeButton runat=server></{0}:HomeButton>")]
    public class HomeButton : Talbenor.Web.UI.Controls.Button.Button
    {
        public HomeButton() : base("Talbenor.UI.OpenLayers.HomeButton")
        {

        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A hidden or unlicenced control emits no script.
            if (Visible && this.IsLicenced())
            {
                // Only debug mode emits the separate HomeButton.js here; outside debug this
                // override emits no script of its own.
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("HomeButton.js", "Talbenor.Web.UI.Controls.OpenLayers.Resources.HomeButton.js");
                }
            }
        }

        #region Licencing

        /// <summary>
        /// Determines whether control is licenced
        /// </summary>
        /// <returns>False if not and the control will not be rendered - ie wont appear in the page.</returns>
        public override bool IsLicenced()
        {
            // Uses the same product key and version as the QuickSearch licence check.
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        #endregion
    }
}
