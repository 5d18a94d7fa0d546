using System;
using System.Web;
using System.Web.UI;

using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;


namespace Talbenor.Web.UI.Controls.Admin.Styles
{
    /// <summary>
    /// An ASP.NET Web Server Control used to edit text styles. The styles can be used from the various styles sub-tabs.
    /// </summary>
    public sealed class TextStyleControl : AdminControlBase, System.Web.UI.INamingContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talbenor.Web.UI.Controls.Admin.Styles.TextStyleControl"></see> class.
        /// </summary>
        public TextStyleControl()
        {
            // control class name, for the client object the base pre-render registers under this ID
            this.ControlClass = "Talbenor.UI.Admin.Styles.TextStyleControl";
        }

        #region Private Implementation

        /// <summary>
        /// Renders the control.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Only the child controls are rendered, so this control adds no wrapping element of
            // its own.
            this.RenderChildren(writer);
        }

        /// <summary>
        /// OnPrerenders the specified e.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Runs the base pre-render first, so anything the base class registers is in place
            // before this control adds its own script block.
            base.OnPreRender(e);

            //Now we register the text styles control
            if (this.Visible)
            {
                // The connector is fetched here but never read in this method.
                IDBConfigReader configConnector = Utilities.GetConfigConnector();

                //If usingDebug then emit the debug javascript otherwise embedded resource
                if (HttpContext.Current.IsDebuggingEnabled)
                    EmitJavascriptFrom("TextStyleControl.js", "Talbenor.Web.UI.Controls.Admin.Styles.Resources.TextStyleControl.js");

                // (Including the Admin credit in the function name allows us to see which JS function we are dealing with when using the javascript debugger).
                string scriptBlock =
                    String.Format(
                        "<script type=\"text/javascript\">\r\n//<![CDATA[\r\n" + 
                        " Talbenor.UI.Admin.{1} = new Talbenor.UI.Admin.Styles.TextStyleControl({{ " +
                        "id:'{1}', parentControl: '{0}' }});" +
                        "\r\n//]]\r\n</script>",
                        ClientID, ID
                    );

                // The script block is registered with the page only when RenderJavascript returns
                // false, and only once per control ID: under the licence the base pre-render has
                // already placed this control's object under the same ID, so no second constructor
                // call is emitted.
                if (!RenderJavascript(ID, scriptBlock))
                {
                    if (!this.Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), this.ID))
                        this.Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), this.ID, scriptBlock);
                }
            }
        }

        #endregion Private Implementation
    }
}
