/*
 * Provides a menu entry whose client object also carries a map id and a results title text,
 * leaving rendering and child building to the base MenuItem. OnPreRender adds the item's own
 * script resource only when debugging is enabled. GetJSObject supplies the constructor call that
 * the parent menu gathers.
 */
namespace Talbenor.Web.UI.Controls.Menu
{
 	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using Talbenor.Configuration;
	using System.Web.Compilation;
	using Talbenor.Web.UI.Common.Util;
	
	[ToolboxData("<{0}:MeasureMenuItem runat=server></{0}:MeasureMenuItem>")]
	[ToolboxItem(true)]
	[PersistChildren(false)]
	[ParseChildren(ChildrenAsProperties = false)]
	public class MeasureMenuItem : MenuItem
	{
		private string m_measureResultsText;

		public MeasureMenuItem() { }

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);
			if (Visible && IsLicenced()) {
				if (HttpContext.Current.IsDebuggingEnabled)
					EmitJavascriptFrom("MeasureMenuItem.js","Talbenor.Web.UI.Controls.Menu.Resources.MeasureMenuItem.js");
				}
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
		  base.Render(writer);
		}
		
		protected override void CreateChildControls()
		 {
		  base.CreateChildControls();
		}
		
    	public string MeasureResultsText{
    		get{return m_measureResultsText;}
    		set{m_measureResultsText = value;}
    	}
    	
    	public override String GetJSObject()
		{		    
				// MapId goes through GetJsonString rather than being quoted here, while both texts
				// are escaped and placed in single quotes.
				return string.Format("var {0} = new Talbenor.UI.MeasureMenuItem({{ id:'{1}', text:'{2}', mapId:{3}, measureTitleText:'{4}' }})",
					ID,
					ClientID,
					Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(Text),
					GetJsonString(MapId),
					Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(MeasureResultsText));
		}
		

	}
}
