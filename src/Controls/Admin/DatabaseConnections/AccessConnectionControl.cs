namespace Talbenor.Web.UI.Controls.Admin.DatabaseConnections
{
    using System.Web.UI.WebControls;
    using System.Web.UI;

    /// <summary>
    /// Control for configuring a Microsoft Access-like datasource.
    /// </summary>
    [ToolboxData("<{0}:AccessConnectionControl runat=server></{0}:AccessConnectionControl>")]
    public class AccessConnectionControl : DatabaseConnectionControlBase
    {
        /// <summary>
        /// Gets or sets the label for the user ID whilst in the edit view.
        /// </summary>
        public string UserIDLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the initial value of user ID whilst in the edit view.
        /// </summary>
        public string UserIDValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the label associated with the datasource/path control.
        /// </summary>
        public string DataSourceLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the initial value of the datasource/path control.
        /// </summary>
        public string DataSourceValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the label associated with the password control.
        /// </summary>
        public string PasswordLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the initial value of the password control.
        /// </summary>
        public string PasswordValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the label associated with the provider control.
        /// </summary>
        public string ProviderLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value of the provider control.
        /// </summary>
        public string ProviderValue
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a new control for configuring an access-like database connection.
        /// </summary>
        public AccessConnectionControl()
        {
            // ControlClass names the client-side constructor. The base script is registered before
            // the derived one, so the derived script can extend it.
            this.ControlClass = "Talbenor.UI.Admin.ManageDatabaseConnections.AccessConnectionControl";
            this.ControlScriptCollection.Add("DatabaseConnectionControlBase.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.DatabaseConnectionControlBase.js");
            this.ControlScriptCollection.Add("AccessConnectionControl.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.AccessConnectionControl.js");
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The field order here sets the edit view order: name, data source, provider, user ID,
            // password.
            var textBoxName = new TextBox
            {
                ID = "nameTextBox",
                CssClass = this.TextBoxCssClass,
                Text = this.NameValue
            };

            this.AddControlToEditView(textBoxName, new Label() { Text = GetTextFromResources("", "LayersAdmin_AccessConnectionControl_Name", "Name") });

            var textBoxDS = new TextBox
            {
                ID = "dsTextBox",
                CssClass = this.TextBoxCssClass,
                Text = this.DataSourceValue
            };

            // A non-empty DataSourceLabel overrides the resource text.
            this.AddControlToEditView(textBoxDS, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_AccessConnectionControl_DataSource", "Data Source") });

            var ddlProvider = new DropDownList { ID = "ddlProvider", CssClass = this.ComboBoxCssClass };
            var jetItem = new ListItem(GetTextFromResources("", "LayersAdmin_AccessConnectionControl_Provider_Jet", "Microsoft.Jet.OLEDB.4.0"), "Microsoft.Jet.OLEDB.4.0");
            var aceItem = new ListItem(GetTextFromResources("", "LayersAdmin_AccessConnectionControl_Provider_Ace", "Microsoft.ACE.OLEDB.12.0"), "Microsoft.ACE.OLEDB.12.0");

            // Any ProviderValue other than the exact Jet string, including null or an empty
            // string, selects the ACE provider.
            if (this.ProviderValue == "Microsoft.Jet.OLEDB.4.0")
            {
                jetItem.Selected = true;
            }
            else
            {
                aceItem.Selected = true;
            }

            ddlProvider.Items.Add(jetItem);
            ddlProvider.Items.Add(aceItem);

            this.AddControlToEditView(ddlProvider, new Label() { Text = GetTextFromResources(this.ProviderLabel, "LayersAdmin_AccessConnectionControl_Provider", "Provider") });

            var userIdTextBox = new TextBox
            {
                ID = "userIDTextBox",
                CssClass = this.TextBoxCssClass,
                Text = this.UserIDValue
            };

            this.AddControlToEditView(userIdTextBox, new Label() { Text = GetTextFromResources(this.UserIDLabel, "LayersAdmin_AccessConnectionControl_UserID", "User ID") });

            // Password mode hides the input. ASP.NET TextBox does not write Text into the rendered
            // value in Password mode, so the initial password is not shown.
            var textBoxPW = new TextBox
            {
                ID = "pwTextBox",
                CssClass = this.TextBoxCssClass,
                TextMode = TextBoxMode.Password,
                Text = this.PasswordValue
            };

            this.AddControlToEditView(textBoxPW, new Label() { Text = GetTextFromResources(this.PasswordLabel, "LayersAdmin_AccessConnectionControl_Password", "Password") });
        }

        /// <summary>
        /// This override only calls the base and adds no behaviour.
        /// </summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
        }
    }
}
