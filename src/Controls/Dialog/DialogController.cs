/*
 * Groups dialog controls and builds one client-side controller for them. Dialogs come from markup
 * through AddParsedSubObject. When AllowAddIns is set, more come from the add-in loader in
 * CreateChildControls, which copies the controller's menu, footer, map and script settings onto
 * each one. At prerender it builds one script that first declares each visible, licensed dialog's
 * object, then creates the controller with a list of those dialogs' IDs.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.Controls.Dialog
{
    [ToolboxData("<{0}:DialogController runat=server></{0}:DialogController>")]
    [System.ComponentModel.ToolboxItem(typeof(System.Web.UI.Design.WebControlToolboxItem))]
    [ParseChildren(ChildrenAsProperties = false)]
    [PersistChildren(false)]
    public class DialogController : ControlBase
    {
        #region Fields
        private string m_menuId;
        private string m_footerId;
        /// <summary>
        /// When true, the add-in loader supplies the admin dialogs rather than the per-user
        /// dialogs.
        /// </summary>
        private bool m_adminDialogController;
        private bool m_allowAddIns;
        #endregion

        #region Properties
        /// <summary>
        /// When set, the administration add-in dialogs are loaded instead of the user ones.
        /// </summary>
        public bool AdminDialogController
        {
            get
            { return m_adminDialogController; }
            set
            { m_adminDialogController = value; }
        }

        /// <summary>
        /// Uses the same feature string and version check as the bookmarks dialog.
        /// </summary>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Visible && IsLicenced()) {
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");

                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("DialogController.js", "Talbenor.Web.UI.Controls.Dialog.Resources.DialogController.js");
                }

                // Example: controller "dc" with dialogs d1 and d2 writes "var d1 = ...; var d2 =
                // ...;" and then the controller with dialogs:[d1,d2]. The IDs in the list are bare
                // identifiers that refer to those variables. The CDATA markers keep XHTML parsers
                // from reading the script as markup.
                string renderScript = string.Format(
                    "<script type=\"text/javascript\">\r\n//<![CDATA[\r\n{0}\r\nTalbenor.{1} = "
                    +"new Talbenor.UI.DialogController({{ id:'{1}', dialogs:[{2}], menuId:{3} }});\r\n//]]"
                    + "\r\n</script>",  GetDialogsJS(), ID, GetDialogsNames(), GetJsonString(m_menuId));

                // If RenderJavascript reports that it did not render the script, the script is
                // registered as a startup script under this control's ID, at most once.
                if (! RenderJavascript(ID, renderScript)) // can we render with the validation controller ?
                {
                    if (!Page.ClientScript.IsStartupScriptRegistered(typeof(ControlBase), ID))
                        Page.ClientScript.RegisterStartupScript(typeof(ControlBase), ID, renderScript);
                }
            }
        }

        protected string GetDialogsJS()
        {
            StringBuilder renderJs = new StringBuilder();

            if (Controls != null && Controls.Count > 0)
            {
                for (int i = 0; i < Controls.Count; i++)
                {
                    // GetDialogsJS and GetDialogsNames apply the same licence and visibility
                    // filter, so each name in the list matches a declared variable.
                    DialogBase dialogControl = Controls[i] as DialogBase;
                    if (dialogControl.IsLicenced() && dialogControl.Visible)
                    {
                        renderJs.AppendFormat("{0}", ((DialogBase)Controls[i]).GetJSObject());
                    }
                }
            }
            return renderJs.ToString();
        }

        protected string GetDialogsNames()
        {
            StringBuilder renderJs = new StringBuilder();

            if (Controls != null && Controls.Count > 0)
            {
                for (int i = 0; i < Controls.Count; i++)
                {
                    DialogBase dialogControl = Controls[i] as DialogBase;
                    if (dialogControl.IsLicenced() && dialogControl.Visible)
                    {
                        renderJs.AppendFormat("{0},", dialogControl.ID);
                    }
                }
                // Drops the trailing comma, for example "d1,d2," becomes "d1,d2". When no dialog
                // qualifies, the result is empty and the list is [].
                if (renderJs.Length > 0 && renderJs[renderJs.Length - 1] == ',')
                    renderJs.Remove(renderJs.Length - 1, 1);
            }
            return renderJs.ToString();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Visible && IsLicenced())
            {
                RenderChildren(writer);
            }
        }

        protected override void CreateChildControls()
        {
            // currentUser stays null when there is no page, user or identity, or when the user is
            // not a claims principal.
            System.Security.Claims.ClaimsPrincipal currentUser = null;
            if (Page != null && Page.User != null && Page.User.Identity != null)
            {
                currentUser = Page.User as System.Security.Claims.ClaimsPrincipal;
            }
            if (AllowAddIns)
            {
                string mapName = null;
                // mapName stays null when MapId is empty, when no control matches, or when the
                // control is not a map.
                if (!string.IsNullOrEmpty(MapId))
                {
                    System.Web.UI.Control mapControl = Utilities.ReallyFindControl(Page.Controls, MapId);
                    if (mapControl != null)
                    {
                        Talbenor.Web.UI.OpenLayers.Map map = mapControl as Talbenor.Web.UI.OpenLayers.Map;
                        if (map != null) mapName = map.MapName;
                    }
                }

                // Admin mode ignores both the user and the map name.
                DialogBase[] dialogs = AdminDialogController
                    ? Talbenor.Web.UI.Util.AddinLoader.GetAdminDialogs()
                    : Talbenor.Web.UI.Util.AddinLoader.GetDialogs(currentUser, mapName);
                foreach (DialogBase dialog in dialogs)
                {
                    // Settings are copied before the licence check, and a dialog that fails the
                    // check is simply not added.
                    dialog.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
                    dialog.MenuId = MenuId;
                    dialog.FooterId = FooterId;
                    dialog.DialogControllerID = ID;
                    dialog.MapId = MapId;
                    if (dialog.IsLicenced())
                    {
                        Controls.Add(dialog);
                    }
                }
            }
        }

        public bool AllowAddIns
        {
            get
            { return m_allowAddIns; }
            set
            { m_allowAddIns = value; }
        }

        protected override void AddParsedSubObject(object obj)
        {
            // Parsed objects that are not dialogs, such as literal text, are dropped.
            if (obj is DialogBase)
            {
                DialogBase dialog = (DialogBase)obj;
                // A MenuId set in markup is kept, while DialogControllerID is always overwritten
                // with this controller's ID.
                if (String.IsNullOrEmpty(dialog.MenuId))
                    dialog.MenuId = MenuId;   
                dialog.DialogControllerID = this.ID;

                Controls.Add((DialogBase)obj);
            }
        }

        public string MenuId
        {
            get { return m_menuId; }
            set { m_menuId = value; }
        }

        public string FooterId
        {
            get { return m_footerId; }
            set { m_footerId = value; }
        }

        public string MapId { get; set; }
    }
}
