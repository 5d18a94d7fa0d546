/*
 * Renders a menu entry as a list item that either follows Url through a surrounding anchor or,
 * when ClientClickHandler is set, calls that script function instead. CreateChildControls builds
 * the markup and the base Render draws it. OnPreRender emits jQuery scripts, adding the item's own
 * script only in debug mode. GetJSObject supplies the constructor call that the parent Menu
 * collects into its page script.
 */
namespace Talbenor.Web.UI.Controls.Menu
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using Talbenor.Web.UI.Common.Util;
	using System.Web.UI.HtmlControls;

	[ToolboxData("<{0}:LinkMenuItem runat=server></{0}:LinkMenuItem>")]
	[ToolboxItem(true)]
	[PersistChildren(false)]
	[ParseChildren(ChildrenAsProperties = false)]
	public class LinkMenuItem : MenuItem
	{
		private string _url;
		private bool _targetNew;
		public LinkMenuItem() { }

		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		public bool TargetNew
		{
			get { return _targetNew; }
			set { _targetNew=value; }
		}
		
		public string ClientClickHandler
		{
			get;set;
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);
			// Scripts are emitted only when the item is visible and the licence check passes, so
			// hidden or unlicensed items add nothing to the page.
			if (Visible && IsLicenced())
			{
				EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
				EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
				if (HttpContext.Current.IsDebuggingEnabled)  EmitJavascriptFrom("LinkMenuItem.js", "Talbenor.Web.UI.Controls.Menu.Resources.LinkMenuItem.js");
			}
		}
		
		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			base.Render(writer);
		}
		
		protected override void CreateChildControls()
		{
		 	HtmlGenericControl li = new HtmlGenericControl("li")
		 	{
		    	ID = string.Format("{0}_li",ID),
		    	InnerText =Text
		    	
		     };
            // An item whose text is exactly "Desktop" is styled as a leaf menu entry. Every other
            // text gets the plain text style.
            if(Text == "Desktop")
            {
		     li.Attributes.Add("class","menuitem leafmenu");
	        }
	        else {
	            li.Attributes.Add("class","menuitem menuitemtext");
	        }
		     // The title falls back to the item text when ToolTip is empty. For example, Text
		     // "Help" with no ToolTip gives title "Help".
		     li.Attributes.Add("title", (string.IsNullOrEmpty(ToolTip))? Text: ToolTip);
		     li.Attributes.Add("tabindex", TabIndex.ToString());
		 //Need to have the li inside the anchor so that this picks up the hover css, which we can't
		 //add to the class of the anchor because it won't have any text
		     HtmlGenericControl a = new HtmlGenericControl("a");
		    	a.Attributes.Add("class","menuitemtext menuitemlink");
		    	a.Attributes.Add("href",Url);
		    	a.Attributes.Add("target",(TargetNew)?"_blank":"_self");
			// With a handler name such as "openHelp", the li gets onclick "openHelp(); return
			// false;" and is added directly without the anchor, so a click runs the script rather
			// than following Url.
			if(!string.IsNullOrEmpty(ClientClickHandler))
			{
				li.Attributes.Add("onclick",String.Format("{0}(); return false;",ClientClickHandler));
		    	this.Controls.Add(li);
	    	}
	    	else
	    	{
            	// Without a handler, the li sits inside the anchor so a click anywhere on it
            	// follows Url in the chosen target.
            	a.Controls.Add(li);
            	this.Controls.Add(a);
	    	}
		}
		
		
		
		public override String GetJSObject()
		{
				// Doubled braces write literal braces. Text is escaped because it lands inside a
				// single-quoted script string.
				return String.Format("var {0} = new Talbenor.UI.LinkMenuItem({{ id:'{1}', text:'{2}'}})",
					ID,
					ClientID,
					Utilities.EscapeInvalidJavascriptChars(Text));
		}
	}
}
