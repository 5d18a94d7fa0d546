/*
 * Adds a labelled group selector to the permissions form built by PermissionBaseControl, and
 * registers the map permissions script for its client type.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Admin.Security
{
    /// <summary>
    /// Configure permissions for a group
    /// </summary>
    public sealed class GroupPermissionsControl : PermissionBaseControl
    {
        public GroupPermissionsControl()
        {
            ControlClass = "Talbenor.UI.Admin.Security.GroupPermissionsControl";

            ControlScriptCollection.Add("MapPermissionsControl.js", "Talbenor.Web.UI.Controls.Admin.Security.Resources.MapPermissionsControl.js");
        }

       protected override void CreateChildControls()
       {
           // The base controls are built first, and the group row is then placed into
           // PrincipalContainer.
           base.CreateChildControls();

           var groupLabel = new Label() { Text = this.GetTextFromResources(this.SelectionComboBoxLabel, "LayersAdmin_Security_GroupName", "group name") };

           // An empty select on the server; no options are written here.
           var groupList = new HtmlGenericControl("select") { ID = "SelectionComboBox" };
           this.AddControlWithContainer(groupList, groupLabel, "selectUserContanier", this.PrincipalContainer);

           // Set once the select has its ID, so the label's for attribute points at the select.
           groupLabel.AssociatedControlID = groupList.ID;
       }
    }
}
