/*
 * Builds a drop-down menu whose items come from three places: the menuconfiguration section in the
 * constructor, MenuItem markup through AddParsedSubObject and, when add-ins are allowed, the
 * add-in loader in CreateChildControls. Render writes the button divs and a ul in which the
 * children render. OnPreRender emits one script block that declares each visible, licensed child's
 * client object and then builds the client menu from their IDs. MenuItem keeps nested items in a
 * private collection and adds them to a generated ul only when it builds its child controls.
 * MenuConfigHandler reads the section into MenuItemConfiguration objects.
 */
namespace Talbenor.Web.UI.Controls.Menu
{
 	using System;
	using System.ComponentModel;
	using System.Configuration;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using Talbenor.Configuration;
	using System.Web.Compilation;
	using System.Xml;
	using System.Collections.Generic;
	using Talbenor.Web.UI.Common.Util;
	using System.Text;
	using System.Security.Claims;
 
	[ToolboxData("<{0}:Menu runat=server></{0}:Menu>")]
	[ToolboxItem(true)]
	[PersistChildren(false)]
	[ParseChildren(ChildrenAsProperties = false)]
	public class Menu : ControlBase
	{
		private string m_text;
		private bool m_showImageOnly;
		private string m_menuImageSrc;
		private string m_dialogControllerID;
		private bool m_adminMenu;
		private bool	m_allowAddIns;

		/// <summary>
		/// Configured items are added in the constructor, so they come before any markup or add-in
		/// items in Controls and render first. A null or empty section result adds nothing.
		/// </summary>
		public Menu()
		{
			//load the top level menu items if any
			List<MenuItemConfiguration> menuItems = (List<MenuItemConfiguration>)System.Configuration.ConfigurationManager.GetSection("menuconfiguration");
			if(menuItems != null && menuItems.Count > 0)
			{
				for(int i = 0; i < menuItems.Count;i++)
				{
					this.Controls.Add(menuItems[i].GetMenuItem());
				}
			}
		}
		
		 /// <summary>
		 /// MenuItem uses the same licence check. When it fails, Render and OnPreRender output
		 /// nothing for the menu.
		 /// </summary>
		 public override bool  IsLicenced()
 		 {
		 	return IsLicenced("GeognoSIS|Webmap|EXP","9.0");
 		 }
 		public string DialogControllerID
 		{
 			get{return m_dialogControllerID;}
 			set{m_dialogControllerID = value;}
 		}
    	
    	public string Text{
    		get{return m_text;}
    		set{m_text = value;}
    	}
    	
    	public bool ShowImageOnly
    	{
    		get{return m_showImageOnly;}
    		set{m_showImageOnly = value;}
    	}

     	public string MenuImageSrc
    	{
    		get{return m_menuImageSrc;}
    		set{m_menuImageSrc = value;}
    	}
    	
    	public string MapId {get;set;}


    	protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
			// The output nests as follows: outer div, then a background div holding the button div
			// (toggle image and optional text button), both closed together. After that comes the
			// hidden dropdown div with the ul of items, and the last write closes the ul, the
			// dropdown and the outer div.
			if (Visible && IsLicenced())
			{           
	            //render style outer div
	            writer.WriteLine(string.Format("<div id=\"{0}\" class=\"{1}\">",this.ID,this.CssClass));
	
	            //render background div 
	            writer.WriteLine(string.Format("<div id=\"{0}_backgroundContainer\" class=\"menubackgroundcontainer\">",this.ID));
	        
	    		//render button div
	            writer.WriteLine(string.Format("<div id=\"{0}_buttonContainer\" class=\"menubuttoncontainer\">",this.ID));
	            
	            //render the toggle button
	            writer.WriteLine(string.Format("<div class=\"menuHamburgerBun\" id=\"{0}_menuHamburgerBun\" ><img class=\"menuHamburger\" alt=\"Back\" src=\"{1}\" tabindex=\"{2}\"></div>",this.ID,MenuImageSrc,TabIndex));
	            
			
				// When ShowImageOnly is true, only the toggle image is written and the text button
				// is left out.
				if(!m_showImageOnly) writer.WriteLine(string.Format("<div class=\"menubutton\" id=\"{0}_menuButton\"><span class=\"menubuttontext\">{1}</span></div>",this.ID,m_text));
	            
	            writer.WriteLine("</div></div>");
	            writer.WriteLine(string.Format("<div id=\"{0}_dropdownContainer\" class=\"menudropdowncontainer ui-widget-header hidden\" >",this.ID));
	            //add the actual list
	            writer.WriteLine(string.Format("<ul class=\"menulist ui-menu\" id=\"{0}_menulist\">",this.ID));
	            // Each child writes its own li content here, inside the ul.
	            this.RenderChildren(writer);
	            writer.WriteLine("</ul></div></div>");
			}
        }
        
        /// <summary>
        /// Add-in items are appended after the configured and markup items already in Controls, so
        /// they come last both in the list and in the client itemArray.
        /// </summary>
        protected override void CreateChildControls()
        {
            //remember that render will be called after this so anything added here gets rendered
            //as a child in the div
            
            //AddInLoader stuff
			//NOTE: avoid using properties in the page here because they may not yet be set etc
            if (m_allowAddIns)
			{
				// These stay empty and null for a page without a user identity. The claims value
				// is also null when the user is not a ClaimsPrincipal, and that null is what the
				// loader then receives.
				string userName = "";
				ClaimsPrincipal claimsPrincipal = null;
				if(this.Page != null && this.Page.User != null && this.Page.User.Identity != null)
				{
					userName = this.Page.User.Identity.Name;
					//inside if identity to make sure, since we need the identity anyway
					claimsPrincipal = this.Page.User as ClaimsPrincipal;
					
				}
				
				//if provided, find out the map name to pass to the addins
				string mapName = null;
                // A map name is taken only when MapId finds a control of the OpenLayers Map type.
                // Otherwise null is passed to the loader.
                if (!string.IsNullOrEmpty(MapId))
				{
					Control ctrl = Utilities.ReallyFindControl(this.Page.Controls, MapId);
					if (ctrl != null)
					{
						Talbenor.Web.UI.OpenLayers.Map mapCtrl = ctrl as Talbenor.Web.UI.OpenLayers.Map;
						if(mapCtrl != null) mapName = mapCtrl.MapName;
					}
				}
				
	        	// Admin menus ask the loader for admin items without user or map. Other menus pass
	        	// the claims principal and map name.
	        	MenuItem[] addInItems = (AdminMenu)? Talbenor.Web.UI.Util.AddinLoader.GetAdminMenuItems() : Talbenor.Web.UI.Util.AddinLoader.GetMenuItems(claimsPrincipal,mapName);
	        	
	        	foreach(MenuItem menuItem in addInItems)
	        	{
                    // Add-in items take the menu's ScriptContentPlaceHolder and MapId before being
                    // added, overwriting any values the loader set.
                    menuItem.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
                    menuItem.MapId = MapId;
	        		this.Controls.Add(menuItem);
	        	}
        	}
        	//end of AddIn stuff
        }
     
        protected override void OnPreRender(System.EventArgs e)
        {
        	base.OnPreRender(e);
			if (Visible && IsLicenced())
			{ 	
		 		EmitJavascriptFrom("JQuery.js","Talbenor.Web.UI.Script.jquery.jquery.min.js");
				EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
				if (HttpContext.Current.IsDebuggingEnabled) EmitJavascriptFrom("Menu.js","Talbenor.Web.UI.Controls.Menu.Resources.Menu.js");
			
		        // The block first runs the declarations from GetMenuItemsJS and then creates the
		        // client menu as a Talbenor property named by ID. itemArray lists the same IDs, so
		        // each entry refers to a variable just declared. For example, items a and b give
		        // "var a = ...;var b = ...;" followed by itemArray:[a,b].
		        string jsText = string.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n{0}\r\nTalbenor.{1} = new Talbenor.UI.Menu({{ id:'{1}', text:'{2}', showImageOnly:{3}, itemArray:[{4}], dialogControllerID:{5} }});\r\n//]]\r\n</script>",
		                                      GetMenuItemsJS(),
		                                      ID,
		                                      Utilities.EscapeInvalidJavascriptChars(Text), m_showImageOnly.ToString().ToLower(), GetMenuItemNames(),GetJsonString(m_dialogControllerID));
		                                  
		        // RenderJavascript is tried first. Only if it returns false is the block
		        // registered with ClientScript, keyed by ID so a second registration for the same
		        // ID is skipped.
		        if (!this.RenderJavascript(ID, jsText))
		        {
		            if (!this.Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), ID)) this.Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), ID, jsText);
		        }
			}
        }

        /// <summary>
        /// Each visible, licensed child adds its GetJSObject text and a semicolon. GetMenuItemNames
        /// uses the same filter, so the declarations and itemArray stay matched.
        /// </summary>
        protected string GetMenuItemsJS()
        {
            
			//NOTE that this assumes the menu items have already been initialised and therefore does not need to check for nulls etc
            StringBuilder sb = new StringBuilder();
            if (this.Controls != null && this.Controls.Count > 0)
            {
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    MenuItem item = this.Controls[i] as MenuItem;
					if(item.Visible && item.IsLicenced()) sb.AppendFormat("{0};", item.GetJSObject());
                }
            }
            return sb.ToString();
        }

        protected string GetMenuItemNames()
        {
			//NOTE that this assumes the menu items have already been initialised and therefore does not need to check for nulls etc
            StringBuilder sb = new StringBuilder();
            if (this.Controls != null && this.Controls.Count > 0)
            {
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    MenuItem item = this.Controls[i] as MenuItem;
					if(item.Visible && item.IsLicenced()) sb.AppendFormat("{0},", item.ID);
                }
                // Drops the trailing comma, so "a,b," becomes "a,b". An empty builder is left as
                // it is.
                if (sb.Length > 0 && sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length-1,1);
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Only MenuItem objects from markup are kept. Literal text and other controls are ignored,
        /// and an item already present is not added again.
        /// </summary>
        protected override void AddParsedSubObject(object obj)
        {           
            if (obj is MenuItem)
            {
                MenuItem control = (MenuItem)obj;
                if (!this.Controls.Contains(control))
                {
                    this.Controls.Add(control);
                }
            }
        }
        
        public bool AdminMenu
        {
        	get{return m_adminMenu;}
        	set{m_adminMenu = value;}
        }
        
        public bool AllowAddIns
        {
        	get{return m_allowAddIns;}
        	set{m_allowAddIns = value;}
        }

	}
	
 
    /// <summary>
    /// Reads the section used by Menu's constructor into a list with one MenuItemConfiguration per
    /// menuitem child element, in document order. When there are none, the list is empty.
    /// </summary>
    public class MenuConfigHandler : IConfigurationSectionHandler
    {
        #region IConfigurationSectionHandler Members

        public object Create(object parent, object configContext, System.Xml.XmlNode section)
        {

            
            XmlNodeList nodes = section.SelectNodes("menuitem");
            List<MenuItemConfiguration> topLevelMenuItems = new List<MenuItemConfiguration>();
                
                
             if (nodes != null && nodes.Count > 0)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    XmlNode node = nodes[i];
                    
                    topLevelMenuItems.Add(new MenuItemConfiguration(node));
                }
            }

            //return combined parameters
            return topLevelMenuItems;
        }

        #endregion
    }
    
	/// <summary>
	/// Base menu entry. Sub-items from markup are held in m_subControls rather than Controls, so
	/// they render only through the ul that CreateChildControls builds, and GetJSObject declares
	/// them before the item itself.
	/// </summary>
	[ToolboxData("<{0}:MenuItem runat=server></{0}:MenuItem>")]
	[PersistChildren(false)]
	[ParseChildren(ChildrenAsProperties = false)]
	public class MenuItem : ControlBase
	{
		private string m_text;
		private string m_dialogID;
		private ControlCollection m_subControls;
		private string m_mapId;
		
		public MenuItem():base()
		{
			m_subControls = new ControlCollection(this);
		}
		/// <summary>
		/// Builds an item from a config element. The id and text attributes are required and must
		/// be non-empty. The scriptcontentplaceholder and mapid attributes are optional but must
		/// not be empty when present. Any breach throws ConfigurationErrorsException pointing at
		/// the node.
		/// </summary>
		public MenuItem(XmlNode menuItemConfig) : this()
		{
			
			//ID
            XmlAttribute attr = menuItemConfig.Attributes["id"];
            if (attr == null) throw new ConfigurationErrorsException("id attribute is missinig", menuItemConfig);
            string attrValue = attr.Value;


            if (string.IsNullOrEmpty(attrValue))
                throw new ConfigurationErrorsException("id attribute is empty", menuItemConfig);
			this.ID = attrValue;

            //ScriptContentPlaceHolder - optional
            attr = menuItemConfig.Attributes["scriptcontentplaceholder"];
            if(attr != null)
            {
	            attrValue = attr.Value;
	            if (string.IsNullOrEmpty(attrValue))
	                throw new ConfigurationErrorsException("scriptcontentplaceholder attribute is empty", menuItemConfig);
	            ScriptContentPlaceHolder = attrValue;      
            }
            
               //MapId - optional
            attr = menuItemConfig.Attributes["mapid"];
            if(attr != null)
            {
	            attrValue = attr.Value;
	            if (string.IsNullOrEmpty(attrValue))
	                throw new ConfigurationErrorsException("mapid attribute is empty", menuItemConfig);
	            m_mapId = attrValue; 
	        }  
			//text
            attr = menuItemConfig.Attributes["text"];
            if (attr == null) throw new ConfigurationErrorsException("text attribute is missing", menuItemConfig);
            string textPlaceHolder = attr.Value;
            if (string.IsNullOrEmpty(textPlaceHolder))
                throw new ConfigurationErrorsException("text attribute is empty", menuItemConfig);
            // The text attribute is passed to GetValue. A non-empty result becomes the item text;
            // otherwise the raw attribute text is used.
            string textValue =GetValue(textPlaceHolder);
            if(!string.IsNullOrEmpty(textValue)) m_text = textValue;
            else m_text = textPlaceHolder;
 			
		}
		public override bool IsLicenced()
		{
			return IsLicenced("GeognoSIS|Webmap|EXP","9.0");
		} 
    	public string Text{
    		get{return m_text;}
    		set{m_text = value;}
    	}
    	
    	
    	protected override void OnPreRender(System.EventArgs e)
    	{
    		base.OnPreRender(e);
			if (Visible && IsLicenced())
			{ 
		 		EmitJavascriptFrom("JQuery.js","Talbenor.Web.UI.Script.jquery.jquery.min.js");
				EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
				if (HttpContext.Current.IsDebuggingEnabled)  EmitJavascriptFrom("MenuItem.js", "Talbenor.Web.UI.Controls.Menu.Resources.MenuItem.js");
			}		
    	}
    	
  		public string MapId{get{return m_mapId;} set{m_mapId = value;}}
    	
    	public string DialogID
    	{
    		get{return m_dialogID;}
    		set{m_dialogID = value;}
    	}
    	
    	
        /// <summary>
        /// Sub-item declarations come first so that itemArray can name their variables, and the
        /// call repeats for every nested level. Unlike Menu, sub-items are included here whether or
        /// not they are visible or licensed.
        /// </summary>
        public virtual String GetJSObject()
        {
            return string.Format("\r\n{0}\r\nvar {1} = new Talbenor.UI.MenuItem({{ id:'{2}', text:'{3}', mapId:{4}, dialogId:{5}, itemArray: [{6}] }})",
								GetMenuItemsJS(),
                                ID,
                                ClientID, 
                                Utilities.EscapeInvalidJavascriptChars(m_text), 
                                GetJsonString(m_mapId), 
                                GetJsonString(m_dialogID), 
                                GetMenuItemNames()
                                
                                );
        }
        
        
        protected string GetMenuItemsJS()
        {
            StringBuilder sb = new StringBuilder();
            
            if (m_subControls != null && m_subControls.Count > 0)
            {
                for (int i = 0; i < m_subControls.Count; i++)
                {
                    MenuItem item = m_subControls[i] as MenuItem;
                    sb.AppendFormat("{0};", item.GetJSObject());
                }
            }
            return sb.ToString();
        }

        protected string GetMenuItemNames()
        {
            StringBuilder sb = new StringBuilder();
            if (m_subControls != null && m_subControls.Count > 0)
            {
                for (int i = 0; i < m_subControls.Count; i++)
                {
                    MenuItem item = m_subControls[i] as MenuItem;
                    sb.AppendFormat("{0},", item.ID);
                }
                // This is reached only after at least one sub-item has been appended, so the
                // builder is not empty here, and the trailing comma is dropped.
                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length-1,1);
            }
            return sb.ToString();
        }
        
		
 
    	protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			// Only the children built in CreateChildControls are written. The item itself writes
			// no tag of its own.
			if (Visible && IsLicenced()) this.RenderChildren(writer);
		}
		
    	protected override void CreateChildControls()
        {
		 	//the li containe the span or the a for the link
			 HtmlGenericControl li = new HtmlGenericControl("li")
			 {
		    	ID = string.Format("{0}_li",this.ID)
		    	
		     };
		 	li.Attributes.Add("tabindex",TabIndex.ToString());

            HtmlGenericControl text = new HtmlGenericControl("span"){InnerHtml=m_text};
         	text.Attributes.Add("class","menuitemtext");
         	
         	HtmlGenericControl arrow =  new HtmlGenericControl("span");
            
            // A leaf item shows its text span and gets a title. An item with sub-items gets an
            // arrow span instead and no title.
            if(m_subControls.Count == 0)
            {
	            li.Attributes.Add("class","menuitem leafmenu");
  	            li.Attributes.Add("title", (string.IsNullOrEmpty(ToolTip))? m_text: ToolTip);
	            li.Controls.Add(text);
           	}
    	    else
    	    {
    	    	li.Attributes.Add("class","menuitem");
    	    	arrow.Attributes.Add("class","ui-menu-icon ui-icon ui-icon-triangle-1-e rightArrow");
    	    }
    	    
    	    this.Controls.Add(li);
    	    
    	    if(m_subControls.Count > 0)
    	    {
    	    	 //Need to have the span before the text so that the floating works correctly
    	    	 li.Controls.Add(arrow);
    	    	 li.Controls.Add(text);

		    	// The ul gets ID "<ID>_ul" and starts with the hidden class. The sub-items render
		    	// inside it.
		    	HtmlGenericControl ul = new HtmlGenericControl("ul")
		    	{
			    	ID = string.Format("{0}_ul",this.ID)
			    	        		    
			     };
			     ul.Attributes.Add("class","submenuitem ui-widget-header hidden");
    	    	foreach(Control ctrl in m_subControls)
    	    		ul.Controls.Add(ctrl);
    	    		
    	    	 li.Controls.Add(ul);
    	    }

        }
        /// <summary>
        /// Nested MenuItem markup goes to m_subControls, not Controls, so it renders only through
        /// the ul built above. Duplicates and non-MenuItem objects are ignored.
        /// </summary>
        protected override void AddParsedSubObject(object obj)
        {           
            if (obj is MenuItem)
            {
               if (!this.m_subControls.Contains((MenuItem)obj))
                {
                    this.m_subControls.Add((MenuItem)obj);
                }
            }
        }
	}
 
	
}
