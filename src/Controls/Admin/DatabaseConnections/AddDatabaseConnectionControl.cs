/*
 * Builds the admin form for adding a database connection: a type dropdown followed by one
 * connection editor per supported source. Each editor is created in add mode, shares this
 * control's script placeholder and CSS classes, and is placed in an indexed panel whose index
 * equals the value of its dropdown item, so each list value names exactly one editor's panel. The
 * dropdown starts on a placeholder item with value -1, which has no panel. The constructor
 * registers the client class name and script that the rendered markup is paired with.
 */
namespace Talbenor.Web.UI.Controls.Admin.DatabaseConnections
{
    using System.Web.UI.WebControls;
    using System.Web.UI;

    /// <summary>
    /// Control for configuring database connections.
    /// </summary>
    /// <remarks>
    /// The user can support configuring connection details to a variety of sources, including:
    /// <ul>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.AccessConnection AccessConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.SQLServerConnection SQLServerConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.OracleConnection OracleConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.PostGISConnection PostGISConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.SQLiteConnection SQLiteConnection}</li>
    /// <li>{@link Talbenor.Configuration.ConnectionStrings.WebServiceConnection WebServiceConnection}</li>
    /// </ul>
    /// </remarks>
    [ToolboxData("<{0}:AddDatabseConnectionControl runat=server></{0}:AddDatabseConnectionControl>")]
    public class AddDatabaseConnectionControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// Gets or sets the CSS style for the generated text box controls.
        /// </summary>
        public string TextBoxCssClass
        {
            // Copied onto every child connection editor in CreateChildControls, so it has to be
            // set before child controls are created to reach them.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the CSS style for the generated combo box controls.
        /// </summary>
        public string ComboBoxCssClass
        {
            // Also copied onto every child editor at creation; the type selector itself does not
            // receive this class.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the instruction text for the database type dropdown list.
        /// </summary>
        public string SelectDatabaseTypeText
        {
            // Passed as the first argument to GetTextFromResources for the selector's label, along
            // with a resource key and the literal 'Database type'.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text for the database type drop down list item.
        /// </summary>
        public string SelectDatabaseTypeDropdownText
        {
            // Passed the same way for the placeholder item's text, alongside its own resource key
            // and a literal fallback.
            get;
            set;
        }

        /// <summary>
        /// Creates a new control for adding database connections.
        /// </summary>
        public AddDatabaseConnectionControl()
        {
            // Client class name paired with the script registered on the next line.
            this.ControlClass = "Talbenor.UI.Admin.ManageDatabaseConnections.AddDatabaseConnectionControl";
            // Registers the client script under a short name together with its embedded resource
            // path.
            this.ControlScriptCollection.Add("AddDatabaseConnectionsControl.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.AddDatabaseConnectionControl.js");
        }

        protected override void CreateChildControls()
        {
            // Base child controls are created first, so the type selector and editors follow them
            // in the control tree.
            base.CreateChildControls();

            // Instruction text comes only from resources, with an empty string as its fallback.
            this.InstructionText = GetTextFromResources("","LayersAdmin_AddDatabaseConnections_InstructionText", "");

            // No CSS class is applied to the type selector, unlike the inputs inside the editors.
            DropDownList typeSelector = new DropDownList { ID = "SelectTypeDropDownList" };
           
            // Placeholder item, selected by default, with value -1 so it matches none of the panel
            // indexes 1 to 6 used below.
            typeSelector.Items.Add(new ListItem () { Text = GetTextFromResources(this.SelectDatabaseTypeDropdownText,"LayersAdmin_Connections_Type_DropDown_Text", "---Select a type of database---"), Value = "-1", Selected = true });
           
            // Item values 1 to 6 are the panel indexes passed to AddControlToIndexedPanel; adding
            // a new source needs a new item value here and a panel with the same index.
            typeSelector.Items.Add(new ListItem () { Text = GetTextFromResources("","LayersAdmin_Connections_Type_Access","Access"), Value = "1" });

            typeSelector.Items.Add(new ListItem () { Text = GetTextFromResources("", "LayersAdmin_Connections_Type_SQLServer", "SQL Server"), Value = "2" });

            typeSelector.Items.Add(new ListItem () { Text = GetTextFromResources("", "LayersAdmin_Connections_Type_Oracle", "Oracle"), Value = "3" });

            typeSelector.Items.Add(new ListItem () { Text = GetTextFromResources("", "LayersAdmin_Connections_Type_PostGis", "PostGis"), Value = "4" });

            typeSelector.Items.Add(new ListItem() { Text = GetTextFromResources("", "LayersAdmin_Connections_Type_SQLite", "SQLite"), Value = "5" });

            typeSelector.Items.Add(new ListItem() { Text = GetTextFromResources("", "LayersAdmin_Connections_Type_WebService", "Web Service"), Value = "6" });

            // The selector gets its own labelled container, outside the indexed panels.
            this.AddControlWithContainer(typeSelector, new Label { Text = GetTextFromResources(this.SelectDatabaseTypeText, "LayersAdmin_Connections_Type_Text", "Database type") });

            //Add control for each type of Database source supported
            var accessControl = new AccessConnectionControl
            {
                ID = "AddAccess",
                AddState = true,
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                TextBoxCssClass = this.TextBoxCssClass,
                ComboBoxCssClass = this.ComboBoxCssClass
            };
            // Panel 1 pairs with the Access item's value '1'.
            this.AddControlToIndexedPanel(
                1,
                accessControl
            );

            // Every editor gets AddState = true and the same placeholder and CSS classes; only the
            // ID and panel index differ.
            var sqlServerControl = new SQLServerConnectionControl 
            { 
                ID = "AddSqlServer", 
                AddState = true, 
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                TextBoxCssClass = this.TextBoxCssClass,
                ComboBoxCssClass = this.ComboBoxCssClass
            };
            this.AddControlToIndexedPanel(
                2,
                sqlServerControl
            );

            var oracleControl = new OracleConnectionControl
            {
                ID = "AddOracle",
                AddState = true,
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                TextBoxCssClass = this.TextBoxCssClass,
                ComboBoxCssClass = this.ComboBoxCssClass
            };
            this.AddControlToIndexedPanel(
                3,
                oracleControl
            );

            var postGisControl = new PostGisConnectionControl
            {
                ID = "AddPostGis",
                AddState = true,
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                TextBoxCssClass = this.TextBoxCssClass,
                ComboBoxCssClass = this.ComboBoxCssClass
            };
            this.AddControlToIndexedPanel(
                4,
                postGisControl
            );

            var sqliteControl = new SQLiteConnectionControl
            {
                ID = "AddSQLite",
                AddState = true,
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                TextBoxCssClass = this.TextBoxCssClass,
                ComboBoxCssClass = this.ComboBoxCssClass
            };
            this.AddControlToIndexedPanel(
                5,
                sqliteControl
            );

            var webServiceControl = new WebServiceConnectionControl
            {
                ID = "AddWebService",
                AddState = true,
                ScriptContentPlaceHolder = ScriptContentPlaceHolder,
                TextBoxCssClass = this.TextBoxCssClass,
                ComboBoxCssClass = this.ComboBoxCssClass
            };
            // Panel 6 pairs with the Web Service item, the last value in the selector.
            this.AddControlToIndexedPanel(
                6,
                webServiceControl
            );
        }
    }
}
