using System.Web.UI;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Admin.Security
{
   /// <summary>
   /// Control to display the user and group permissions.
   /// </summary>
    public sealed class UserPermissionsControl : PermissionBaseControl
    {
        /// <summary>
        /// Default Constructor for the permissions control
        /// </summary>
        public UserPermissionsControl() : base()
        {
            // Sets the client class name and script that run this control in the browser.
            ControlClass = "Talbenor.UI.Admin.Security.UserPermissionsControl";
            ControlScriptCollection.Add("MapPermissionsControl.js", "Talbenor.Web.UI.Controls.Admin.Security.Resources.MapPermissionsControl.js");
        }

        private System.Web.UI.HtmlControls.HtmlGenericControl m_selectionComboBox;

        /// <summary>
        /// Creates the child controls, adding the selection input and its label.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base children are created first, so PrincipalContainer exists before the
            // selection input is added to it.
            base.CreateChildControls();
            Label selectedUserLabel = new Label() { Text = SelectionComboBoxLabel };
            m_selectionComboBox = new System.Web.UI.HtmlControls.HtmlGenericControl("input")
            {
                ID = "SelectionComboBox"
            };

            m_selectionComboBox.Attributes.Add("type", "text");
            // A plain text input is used rather than a server combo box. The client script is
            // expected to attach to it by its ID.
            AddControlWithContainer(m_selectionComboBox, selectedUserLabel, "selectUserContanier", PrincipalContainer);
            // The label is associated with the input only after the input's ID is set. Otherwise
            // the label would render without a target.
            selectedUserLabel.AssociatedControlID = m_selectionComboBox.ID;
        }
    }
}
