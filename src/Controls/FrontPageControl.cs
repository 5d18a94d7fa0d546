/*
 * Shows a map's front-page dialog whose content and size come from configuration. The Map control
 * named by MapId is located on the page, and its MapName selects a FrontPage config.
 * CreateChildControls builds a container holding the configured template HTML and a close button.
 * OnPreRender registers a script that creates a Talbenor.UI.FrontPage with the close text and the
 * configured height and width. Nothing is rendered or registered when the control is hidden or
 * unlicensed, or when the config's Show flag is false.
 */
using System;
using Talbenor.Web.UI.Util;
using System.Web.UI;
using System.Web.UI.WebControls;
using Talbenor.Configuration;
using Talbenor.Web.UI.OpenLayers;
using System.Web.UI.HtmlControls;

namespace Talbenor.Web.UI.Controls
{
	[ToolboxData("<{0}:FrontPageControl runat=server></{0}:FrontPageControl>")]
    public class FrontPageControl : ControlBase, INamingContainer
	{
        Talbenor.Configuration.FrontPage m_config = null;
        public FrontPageControl() { }

		private string m_containerCssClass;
		private string m_templateContainerCssClass;
		private string m_mapId;
		private string m_closeText;

		public string MapId
		{
			get { return m_mapId; }
			set { m_mapId = value; }
		}

		public string ContainerCssClass
		{
			get { return m_containerCssClass; }
			set { m_containerCssClass = value; }
		}

		public string CloseText
		{
			get { return m_closeText; }
			set { m_closeText = value; }
		}

		public string TemplateContainerCssClass
		{
			get { return m_templateContainerCssClass; }
			set { m_templateContainerCssClass = value; }
		}

		protected override void OnPreRender( EventArgs e )
		{
			base.OnPreRender( e );
			// OnPreRender, Render and CreateChildControls each load the config if it is still
			// null, so whichever runs first fetches it and the others reuse that object.
			if(m_config == null) m_config = GetConfig();
			if (this.Visible && IsLicenced() && m_config.Show)
			{
				//if in debug mode just use the js files directly
				EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
				EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
				if (System.Web.HttpContext.Current.IsDebuggingEnabled)
				{
					EmitJavascriptFrom("FrontPage.js", "Talbenor.Web.UI.Controls.Resources.FrontPage.js");
				}

				// Height and width are inserted as raw numbers, while closeText is escaped and
				// JSON-wrapped. Prefix gets ClientID, the naming-container prefix under which
				// children such as closeButton are rendered.
				string js = string.Format(
@"<script type=""text/javascript"">
//<![CDATA[
var {0} = new Talbenor.UI.FrontPage({{ id:'{0}', prefix:'{1}', closeText:{2}, height:{3}, width:{4} }});
//]]
</script>", this.ID, this.ClientID, GetJsonString(EscapeInvalidJavascriptChars(m_closeText)), m_config.Height, m_config.Width);

				if (!RenderJavascript(this.ID, js))
				{
					if (!this.Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), this.ID)) this.Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), this.ID, js);
				}
			}
		}

		protected override void Render( HtmlTextWriter writer )
		{
			if(m_config == null) m_config = GetConfig();
			if (this.Visible && IsLicenced() && m_config.Show)
			{
				writer.WriteLine(string.Format("<div id=\"{0}\" class=\"{1}\" >", this.ID, CssClass));
				RenderChildren(writer);
				writer.WriteLine("</div>");
			}
		}

		protected Talbenor.Configuration.FrontPage GetConfig()
		{
			// ReallyFindControl searches from the page's control collection for MapId, and its
			// result is cast straight to Map before MapName is read.
			Map map = (Map)ReallyFindControl(this.Page.Controls, this.MapId);
			return ConfigurationManager.GetMapFrontPage(map.MapName);
		}

		protected override void CreateChildControls()
		{
			HtmlGenericControl container = new HtmlGenericControl("div");
			container.ID = "container";
			// An empty or null class name falls back to a default, and the default is written back
			// into the field, so the property then reports it.
			if (string.IsNullOrEmpty(m_containerCssClass)) m_containerCssClass = "dialogContentContainer";
			container.Attributes.Add("class", m_containerCssClass);
			Map map = (Map)ReallyFindControl(this.Page.Controls, this.MapId);
			
			if (m_config == null) m_config = GetConfig();
			HtmlGenericControl templateContainer = new HtmlGenericControl("div");
			templateContainer.ID = "templateContainer";
			if (string.IsNullOrEmpty(m_templateContainerCssClass)) m_templateContainerCssClass = "templateContentContainer";
			templateContainer.Attributes.Add("class", m_templateContainerCssClass);
			// The template string is added as a Literal, so its markup is emitted as-is. With Show
			// false the template container stays empty.
			if (m_config.Show) templateContainer.Controls.Add(new Literal() { Text = m_config.Template.TemplateString });
			container.Controls.Add(templateContainer);

			HtmlGenericControl buttonContainer = new HtmlGenericControl("div");
			buttonContainer.Attributes.Add("class", "frontPageCloseContainer ui-helper-clearfix");
			HtmlGenericControl button = new HtmlGenericControl("button");
			button.ID = "closeButton";
			button.Attributes.Add("class", "frontPageCloseButton");
			// CloseText is set as InnerHtml, so any markup in it is rendered rather than encoded.
			button.InnerHtml = CloseText;
			buttonContainer.Controls.Add(button);
			container.Controls.Add(buttonContainer);

			this.Controls.Add(container);
		}

        public override bool IsLicenced() { return IsLicenced("GeognoSIS|Webmap|EXP", "9.0"); }
	}
}
