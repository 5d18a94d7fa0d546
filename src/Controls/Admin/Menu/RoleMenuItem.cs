using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.Security.ClaimsAware;
using Microsoft.AspNet.Identity.Owin;

namespace Talbenor.Web.UI.Controls.Admin.Menu
{

    /// <summary>
    /// Represents a role menu item; which will read the setings based on the federation type
    /// </summary>
    [ToolboxData("<{0}:RoleMenuItem runat=server></{0}:RoleMenuItem>"),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)]
    public class RoleMenuItem : Talbenor.Web.UI.Controls.Menu.MenuItem
    {
        /// <summary>
        /// On loading, reads the appropriate text for the federation type.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // The authentication type is read from the OWIN context, and the switch reads its Type
            // with no null check. The text has to be set before base.OnLoad so the base sees the
            // chosen wording.
            var returnedValue = Context.GetOwinContext().Get<IAuthenticationType>();
            switch (returnedValue.Type)
            {
                // Any other type leaves the Text given in markup.
                case AuthenticationType.Kerberos:
                    Text = GetTextFromResources("", "LayersAdmin_Menu_HarvestRole_Text", "Harvest Roles");
                    break;
                case AuthenticationType.Adfs:
                    Text = GetTextFromResources("", "LayersAdmin_Menu_AddFederatedRole_Text", "manage roles");
                    break;
            }
            base.OnLoad(e);
        }
    }
    
}
