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
    /// Represents a manage user menu item; which will read the setings based on the federation type
    /// </summary>
    [ToolboxData("<{0}:UserMenuItem runat=server></{0}:UserMenuItem>"),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)]
    public class UserMenuItem : Talbenor.Web.UI.Controls.Menu.MenuItem
    {
        /// <summary>
        /// On loading, reads the appropriate text for the federation type.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Sets the wording before base.OnLoad. For other authentication types the markup Text
            // stays.
            var returnedValue = Context.GetOwinContext().Get<IAuthenticationType>();
            switch (returnedValue.Type)
            {
                case AuthenticationType.Kerberos:
                    Text = GetTextFromResources("", "LayersAdmin_Menu_HarvestUser_Text", "harvest users");
                    break;
                case AuthenticationType.Adfs:
                    Text = GetTextFromResources("", "LayersAdmin_Menu_AddFederatedUser_Text", "manage users");
                    break;
            }
            base.OnLoad(e);
        }
    }
}
