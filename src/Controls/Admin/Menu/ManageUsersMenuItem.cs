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
    /// Represents a manage users menu item; which will hide on certain federation types
    /// </summary>
    [ToolboxData("<{0}:ManageUsersMenuItem runat=server></{0}:ManageUsersMenuItem>"),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)]
    public class ManageUsersMenuItem : Talbenor.Web.UI.Controls.Menu.MenuItem
    {
        /// <summary>
        /// On loading, based on the Federation Type, hides the Manage Users functionality.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Users are managed here only for internal sign-in. Kerberos and ADFS users come from
            // outside, so the item is hidden for them.
            var returnedValue = Context.GetOwinContext().Get<IAuthenticationType>();
            switch (returnedValue.Type)
            {
                // Internal, and any type not listed, keeps the visibility given in markup.
                case AuthenticationType.Internal:
                    break;
                case AuthenticationType.Kerberos:
                case AuthenticationType.Adfs:
                    Visible = false;
                    break;
            }
            base.OnLoad(e);
        }
    }
}
