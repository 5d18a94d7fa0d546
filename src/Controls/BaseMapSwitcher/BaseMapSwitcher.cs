/*
 * Renders a base map switcher: a fixed HTML skeleton with a current-layer display, a drop-down
 * button and an empty drop-down container, plus a startup script that creates the client-side
 * switcher. Markup and script are produced only when the control is visible and licensed. The
 * script receives this control's ID and its ClientID, and ASP.NET puts the ClientID of this naming
 * container in front of the child element ids.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;

namespace Talbenor.Web.UI.Controls.BaseMapSwitcher
{
  [ToolboxData("<{0}:BaseMapSwitcher runat=server></{0}:BaseMapSwitcher>")]
  public class BaseMapSwitcher : ControlBase,INamingContainer
    {
        public override bool IsLicenced()
        {
            return base.IsLicenced("GeognoSIS|Webmap|EXP","9.0");
        }
        /// <summary>
        /// javascript (only renders in debug mode)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (this.Visible && this.IsLicenced())
            {
                // jQuery and jQuery UI are emitted on every visible, licensed render, before the
                // switcher's own script.
                this.EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                this.EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
                if (HttpContext.Current.IsDebuggingEnabled)
                    this.EmitJavascriptFrom("BaseMapSwitcher.js", "Talbenor.Web.UI.Controls.BaseMapSwitcher.Resources.BaseMapSwitcher.js");

                // With ID "switcher1" and ClientID "ctl00_switcher1" this yields var switcher1 =
                // new Talbenor.UI.BaseMapSwitcher.Switcher({ id:'switcher1',
                // prefix:'ctl00_switcher1'}); so the ID also becomes the name of a global script
                // variable.
                string s = "<script type=\"text/javascript\">\r\n" +
                   "//<![CDATA[\r\nvar "+this.ID+" = new Talbenor.UI.BaseMapSwitcher.Switcher(" +
					"{ id:'" + this.ID + "', prefix:'" + this.ClientID + "'" +
                    "});\r\n"+
					"//]]\r\n</script>";

                // When RenderJavascript returns false, the script is registered as a page startup
                // script keyed on ControlBase and the ID. A second control with the same ID is
                // then not registered again.
                if (!RenderJavascript(this.ID, s))
                {
                    if (!this.Page.ClientScript.IsStartupScriptRegistered(typeof(ControlBase), this.ID))
                        this.Page.ClientScript.RegisterStartupScript(typeof(ControlBase), this.ID, s);
                }
            }
        }
        /// <summary>
        /// html render
        /// </summary>
        /// <param name="output"></param>
        protected override void Render(System.Web.UI.HtmlTextWriter output)
        {
            if (this.Visible && this.IsLicenced())
            {
                // The outer div uses ID rather than ClientID. When the check fails nothing is
                // written, and that includes the children.
                output.WriteLine("<div id=\"{0}\" class=\"{1}\" >", this.ID, CssClass);
                            this.RenderChildren(output);
                output.WriteLine("</div>");
            }
        }

        protected override void CreateChildControls()
        {
            // The display container holds, in order, the current layer label, the drop-down button
            // and a spacer.
            HtmlGenericControl displayContainer = new HtmlGenericControl("div") { ID = "displayContainer" };
            displayContainer.Attributes.Add("class", "baseMapSwitcherDisplayContainer");

            this.Controls.Add(displayContainer);

            //adds the currently used layer to display
            HtmlGenericControl currentBaseLayerContainer = new HtmlGenericControl("div") { ID = "currentBaseLayerContainer" };
            currentBaseLayerContainer.Attributes.Add("class", "currentBaseLayerContainer");

            displayContainer.Controls.Add(currentBaseLayerContainer);

            // Despite the variable name, this is a label element. It holds an icon span and a text
            // span, both empty on the server.
            HtmlGenericControl currentBaseLayerImg = new HtmlGenericControl("label") { ID = "currentLayer" };
            currentBaseLayerImg.Attributes.Add("class", "baseMapSwitcherLabel");

            //adds image to current base layer div
            HtmlGenericControl currentBaseLayerImgIcon = new HtmlGenericControl("span") { ID = "currentLayerImg" };
            currentBaseLayerImgIcon.Attributes.Add("class", "currentLayer-icon");
            currentBaseLayerImg.Controls.Add(currentBaseLayerImgIcon);

            //add aname
            HtmlGenericControl currentBaseLayerText = new HtmlGenericControl("span") { ID = "currentLayerText" };
            currentBaseLayerText.Attributes.Add("class", "currentLayer-text ui-widget");
            currentBaseLayerImg.Controls.Add(currentBaseLayerText);

            currentBaseLayerContainer.Controls.Add(currentBaseLayerImg);

            //drop down button
            HtmlButton dropDownControl = new HtmlButton() { ID = "dropDown" };
            dropDownControl.Attributes.Add("class", "baseMapSwitcherDropDown");
            displayContainer.Controls.Add(dropDownControl);

            HtmlGenericControl spacer = new HtmlGenericControl("div");
            spacer.Attributes.Add("class", "spacer");
            displayContainer.Controls.Add(spacer);

            // Added to this control rather than to the display container, so it renders as a
            // sibling after it. It has no content on the server.
            HtmlGenericControl dropDown = new HtmlGenericControl("div") { ID = "dropDownContainer" };
            dropDown.Attributes.Add("class", "baseMapSwitcherDropDownContainer");
            this.Controls.Add(dropDown);

        }
    }
}
