/*
 * Renders a licensed div whose children are toolbar buttons supplied by the add-in loader. The
 * loader receives the current claims principal and the name of a map found on the page through
 * MapId. CreateChildControls creates the buttons and gives each one this control's script
 * placeholder. Render wraps them in a div carrying the server ID and CssClass. Both steps check
 * Visible and the licence first, so a hidden or unlicensed container neither builds buttons nor
 * writes markup.
 */
using System;
using System.ComponentModel;
using System.Security.Claims;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls
{
    [ToolboxData("<{0}:HeaderControlContainer runat=server></{0}:HeaderControlContainer>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public class HeaderControlContainer : ControlBase
    {
        #region Public Properties
        /// <summary>
        /// Server ID searched across the whole page's control tree. If it is empty, not found, or
        /// not an OpenLayers Map, the loader is called with a null map name.
        /// </summary>
        public string MapId { get; set; }
        #endregion

        protected override void Render(HtmlTextWriter writer)
        {
            if (Visible && IsLicenced())
            {
                // The div takes the server ID, not ClientID, so it can differ from the client IDs
                // of controls inside naming containers.
                writer.Write(string.Format("<div id=\"{0}\" class=\"{1}\">", ID, CssClass));

                RenderChildren(writer);

                writer.Write("</div>");
            }
        }
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            if (Visible && IsLicenced())
            {
                string userName = "";
                ClaimsPrincipal user = null;
                if (Page != null && Page.User != null && Page.User.Identity != null)
                {
                    //Add user name
                    userName = Page.User.Identity.Name;
                    // The as-cast leaves user null when the principal is not a ClaimsPrincipal,
                    // and that null is what the loader receives.
                    user = Page.User as ClaimsPrincipal;
                }

                string mapName = null;
                if (!String.IsNullOrEmpty(this.MapId))
                {
                    Control control = Talbenor.Web.UI.Common.Util.Utilities.ReallyFindControl(Page.Controls, this.MapId);
                    if (control != null)
                    {
                        Talbenor.Web.UI.OpenLayers.Map map = control as Talbenor.Web.UI.OpenLayers.Map;
                        if (map != null)
                            mapName = map.MapName;
                    }
                }
                var controls = Talbenor.Web.UI.Util.AddinLoader.GetToolStripButtons(user, mapName);
                // The foreach casts each element to ButtonBase, so any other element type throws
                // InvalidCastException here.
                foreach (ButtonBase ctrl in controls)
                {
                    // Sharing the placeholder means each button's script is emitted where this
                    // container's script goes.
                    ctrl.ScriptContentPlaceHolder = this.ScriptContentPlaceHolder;
                    Controls.Add(ctrl);
                }
            }
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
