using System;
using System.Web.UI;

using Talbenor.Web.Proxy;
using Talbenor.Web.Security;

namespace Talbenor.Web.UI.Controls.Footer
{
	[System.ComponentModel.ToolboxItem(true)]
	public class Footer : ControlBase
	{
		#region Private Members		
		#endregion

		#region Protected Members
		#region OnPreRender
		/// <summary>
		/// jQuery and jQuery UI are emitted before the footer scripts because those scripts depend
		/// on them.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// register
			if( this.Visible && this.IsLicenced() )
			{
				EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
				EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
				//Javascript for this control has been merged into the OpenLayers.Talbenor.MergedUIControls.js file
				if(System.Web.HttpContext.Current.IsDebuggingEnabled)
				{
					EmitJavascriptFrom("FooterItem.js", "Talbenor.Web.UI.Controls.Footer.Resources.FooterItem.js");
					EmitJavascriptFrom("Footer.js", "Talbenor.Web.UI.Controls.Footer.Resources.Footer.js");
				}
				//The following generates the 'proper' Talbenor object (rather than the underscore spoofed versions) and prevents overwriting of footer items
				string proposedScript = String.Format("<script type=\"text/javascript\">\r\n" 
					+ "//<![CDATA[\r\n"
					+ "Talbenor.{0} = new Talbenor.UI.Footer({{ id:'{0}' }});\r\n"
					+ "//]]\r\n"
					+ "</script>", this.ID);
				// If RenderJavascript does not take the script, it is registered as a page client
				// block instead. The key is typeof(ControlBase) plus the control ID, so two
				// footers with the same ID would register only once.
				if (!RenderJavascript(this.ID, proposedScript))
				{
					if (!this.Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), this.ID)) this.Page.ClientScript.RegisterClientScriptBlock(typeof (ControlBase), this.ID, proposedScript);
				}
			}
		}
		#endregion
		
		#region IsLicenced
		/// <summary>
		/// Is licenced test. 
		/// </summary>
		/// <returns>true if licenced</returns>
		public override bool IsLicenced()
		{
			return this.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
		}
		#endregion				
		#endregion		

		#region Overriden Public Base Members
		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			// The list is rendered empty and filled in by the client-side Footer object, which
			// looks it up by the same ID.
			writer.WriteLine("<ul id=\"{0}\" class=\"{1}\" ></ul>", this.ID, this.CssClass);
		}
		#endregion
	}
}
