/*
 * Renders a client-side button as an empty div that carries the control's ID, CSS class and
 * tooltip, plus a script that constructs the JavaScript class named by JsClass. OnPreRender emits
 * jQuery and jQuery UI, and emits the button script only when debugging is enabled. It then
 * registers the constructor script unless AllowParentToRender is set; in that case the script is
 * left for whoever calls the public RenderJavascript(). Derived buttons supply their options by
 * overriding GetConfig and GetButtonConfig. Nothing is emitted or rendered unless the control is
 * visible and licensed.
 */
using System;
using System.ComponentModel;
using System.Security.Policy;
using System.Web;
using System.Xml.Schema;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.Common.Interfaces;
using Talbenor.Configuration;
using System.Web.UI;
using Talbenor.Web.UI.OpenLayers;
using Talbenor.Web.UI.Util;
using Talbenor.Web.UI.Controls;

namespace Talbenor.Web.UI.Controls
{
    [ToolboxItem(false)]
	public class ButtonBase : ControlBase
	{
		public ButtonBase(string jsClass)
		{
			JsClass = jsClass;
			// Defaults to false, so by default the button registers its own script in OnPreRender.
			AllowParentToRender = false;
		}

		public bool AllowParentToRender { get; set; }

        public string JsClass { get; private set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.Visible && IsLicenced())
            {
                //if in debug mode just use the js files directly
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("ButtonBase.js", "Talbenor.Web.UI.Controls.Button.Resources.ButtonBase.js");
                }

				if (!AllowParentToRender)
				{
                //render clientside script
                string js = string.Format(
    @"<script type=""text/javascript"">
//<![CDATA[
{0}
//]]
</script>", RenderJavascript());
                    // When the base-class RenderJavascript(id, js) returns false, the block is
                    // registered with the page instead, keyed by ControlBase's type and the ID.
                    // The IsClientScriptBlockRegistered check stops a second registration under
                    // the same key.
                    if (!RenderJavascript(this.ID, js))
                    {
                        if (!this.Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), this.ID)) this.Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), this.ID, js);
                    }
				}
            }
        }

        /// <summary>
        /// Render script that should be executed by any derived buttons when they are initialising
        /// </summary>
        public virtual string RenderJavascript()
        {
            // Doubled braces are literal braces. With ID "zoomIn", JsClass "Zoom" and the default
            // overrides below, this yields "var zoomIn = new Zoom({ id:'zoomIn', buttonOptions: {
            // } });", because the null from GetButtonConfig formats as an empty string.
            return string.Format("var {0} = new {1}({{ {2}, buttonOptions: {{ {3} }} }});\r\n", this.ID, JsClass, GetConfig(), GetButtonConfig());
        }


        protected override void Render(HtmlTextWriter writer)
        {
            if (this.Visible && IsLicenced())
            {
                writer.WriteLine("<div id=\"{0}\" class=\"{1}\" title=\"{2}\" ></div>", this.ID, CssClass, ToolTip);
            }
        }

        protected virtual string GetButtonConfig()
        {
            return null;
        }

        protected virtual string GetConfig()
        {
            return string.Format("id:'{0}'", this.ID);
        }
    }
}
