/*
 * Shows a cookie-consent dialog on the client. Child markup parsed inside the tag is routed into
 * an inner "contents" panel, which is rendered inside a div carrying the control's ID. OnPreRender
 * registers a script that builds a Talbenor.UI.CookiePolicy with the title and the accept and
 * decline texts. Nothing is rendered or registered unless the control is visible and IsLicenced
 * passes.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.Util;

namespace Talbenor.Web.UI.Controls
{
	[ToolboxData("<{0}:CookiePolicy runat=server></{0}:CookiePolicy>")]
	[ToolboxItem(true)]
	[PersistChildren(false)]
	[ParseChildren(ChildrenAsProperties = false)]
	public class CookiePolicy : ControlBase, INamingContainer
	{
		private string m_title;
		private string m_acceptText;
		private string m_declineText;
		private Panel m_contents;

		public CookiePolicy()
		{
			m_contents = new Panel();
		}

		/// <summary>
		/// Narrows the base licence check to one fixed feature string and version.
		/// </summary>
		public override bool IsLicenced() { return IsLicenced("GeognoSIS|Webmap|EXP", "9.0"); }
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			m_contents.ID = "contents";
			// CssClass is copied once here, so a CssClass set after OnInit does not reach the
			// panel.
			m_contents.CssClass = this.CssClass;
			this.Controls.Add(m_contents);
		}

		public string Title
		{
			get { return m_title; }
			set { m_title = value; }
		}

		public string DeclineText
		{
			get { return m_declineText; }
			set { m_declineText = value; }
		}

		public string AcceptText
		{
			get { return m_acceptText; }
			set { m_acceptText = value; }
		}

		//render the head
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
					EmitJavascriptFrom("CookiePolicy.js", "Talbenor.Web.UI.Controls.Resources.CookiePolicy.js");
				}

				// Each text is escaped and then passed through GetJsonString, and the format puts
				// no quotes around those three placeholders, unlike id and prefix. Prefix gets
				// ClientID, the naming-container form of the ID, while id and the variable name
				// use the bare ID.
				string js = string.Format(
@"<script type=""text/javascript"">
//<![CDATA[
var {0} = new Talbenor.UI.CookiePolicy({{ id:'{0}', prefix:'{1}', dialogTitle:{2}, acceptText:{3}, declineText:{4} }});
//]]
</script>", this.ID, this.ClientID, GetJsonString(EscapeInvalidJavascriptChars(m_title)), GetJsonString(EscapeInvalidJavascriptChars(m_acceptText)), GetJsonString(EscapeInvalidJavascriptChars( m_declineText)));

				if (!RenderJavascript(ID, js))
				{
					if (!this.Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), this.ID)) this.Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), this.ID, js);
				}

				

			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			
			if (this.Visible && IsLicenced())
			{
				writer.WriteLine("<div id=\"{0}\" >", this.ID);
				RenderChildren(writer);
				writer.WriteLine("</div>");
			}
		}

		protected override void AddParsedSubObject(object obj)
		{
			// Every parsed child, literal text included, goes into the panel rather than into this
			// control's own Controls collection, so it ends up inside the rendered div.
			m_contents.Controls.Add((Control)obj);
		}
	}
}
