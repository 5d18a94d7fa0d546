/*
 * Builds the admin controls that list and edit the configured connection strings.
 * ManageDatabaseConnectionsControl reads the connections from ConfigurationManager. For each one,
 * GetControl chooses an edit control by its lowercased provider name, fills the control from the
 * connection, and copies the shared CSS class, delete-dialog texts and script placeholder onto it.
 * During page building those controls are added as children while the repeater binds;
 * GetDBControls instead renders them into an HTML string, each followed by a script block holding
 * its JS object. Each edit control class registers the shared base script plus its own script, and
 * lays out labelled text boxes through AddControlToEditView.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.OpenLayers;
using Talbenor.Web.UI.Controls;
using Talbenor.Web.UI.Controls.Menu;
using ComponentArt.Web.UI;
using System.IO;
using Talbenor.Web.UI.Controls.Button;
using Newtonsoft.Json;

using Talbenor.Configuration;
using Talbenor.Configuration.ConnectionStrings;

namespace Talbenor.Web.UI.Controls.Admin.DatabaseConnections
{
    /// <summary>
    /// Control to maintain the database connections used for the various WML controls
    /// </summary>
    [ToolboxData("<{0}:ManageDatabaseConnectionsControl runat=server></{0}:ManageDatabaseConnectionsControl>")]
    public class ManageDatabaseConnectionsControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// Repeater bound to the connection array. Its ItemDataBound handler is where the edit
        /// controls for each connection are created and added.
        /// </summary>
        private Repeater m_connectionRepeater;
        
        /// <summary>
        /// ControlClass names the client-side class for this control, and the script entry pairs a
        /// file name with a resource name.
        /// </summary>
        public ManageDatabaseConnectionsControl():base()
        {
            this.ControlClass = "Talbenor.UI.Admin.ManageDatabaseConnections.ManageDatabaseConnectionsControl";

            this.ControlScriptCollection.Add("ManageDatabaseConnectionsControl.js", 
                "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.ManageDatabaseConnectionsControl.js");
        }

        /// <summary>
        /// Appends the script placeholder name to the base configuration text. For example, a base
        /// of "a:1" and a placeholder "ph" give "a:1, placeholderName:'ph'".
        /// </summary>
        public override string GetConfig()
        {
            return string.Format("{0}, placeholderName:'{1}'", base.GetConfig(), ScriptContentPlaceHolder);
        }

        /// <summary>
        /// Create the child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base runs first, so anything it builds comes before the repeater in the child
            // order.
            base.CreateChildControls();

            this.InstructionText = GetTextFromResources("", "LayersAdmin_ManageDatabaseConnections_InstructionText", "");
            
            // Each call reads the connections again; GetDBControls makes its own separate call.
            DBConnectionBase[] connections =  ConfigurationManager.GetConnectionStrings();

            this.m_connectionRepeater = new Repeater();
            // The handler must be attached before DataBind below; otherwise binding raises no
            // events and no edit controls are created.
            this.m_connectionRepeater.ItemDataBound += new RepeaterItemEventHandler(connectionRepeater_ItemDataBound);

            // The repeater is added before binding, so each edit control added by the handler
            // lands after it in Controls.
            this.Controls.Add(m_connectionRepeater);
            this.m_connectionRepeater.DataSource = connections;
            this.m_connectionRepeater.DataBind();
        }

        /// <summary>
        /// Builds the same edit controls as the page does, but renders them straight to HTML
        /// instead of adding them to the control tree. Each control is followed by its own script
        /// block.
        /// </summary>
        public string GetDBControls(string controlId)
        {
            DBConnectionBase[] connections = ConfigurationManager.GetConnectionStrings();
            StringBuilder htmlContents = new StringBuilder();
            // The writer wraps a StringWriter over htmlContents, so everything RenderControl
            // writes accumulates in that builder.
            HtmlTextWriter textWriter = new HtmlTextWriter(new System.IO.StringWriter(htmlContents));


            foreach (DBConnectionBase connection in connections)
            {
                DatabaseConnectionControlBase control = GetControl(connection);
                // Connections whose provider matches no case come back null and are skipped, so
                // they produce no HTML.
                if (control != null)
                {
                    control.RenderControl(textWriter);
                    // Wraps the control's JS object text in a script tag, with CDATA markers
                    // inside JavaScript comments.
                    textWriter.Write(string.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n {0} \r\n//]]\r\n</script>", control.GetJSObject()));
                }
            }

            string returnHtml = htmlContents.ToString();
            
            // The HTML has already been copied out of the builder, so closing the writer here does
            // not affect the returned string.
            textWriter.Close();
            textWriter.Dispose();

            return returnHtml;
        }

        /// <summary>
        /// Manage the item data bound event
        /// </summary>
        private void connectionRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Only Item and AlternatingItem rows carry a DataItem. Header, footer and separator
            // rows are ignored.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // DataItem is one element of the DBConnectionBase array bound in
                // CreateChildControls.
                DBConnectionBase connection = (DBConnectionBase)e.Item.DataItem;
                
                DatabaseConnectionControlBase control = GetControl(connection);

                if (control != null)
                {
                    // The control is added to this control, not to the repeater item, so it is
                    // appended after the repeater and any controls already added.
                    this.Controls.Add(control);
                }
            }
        }


        /// <summary>
        /// Maps a connection to its edit control, or returns null when the provider name matches no
        /// case. Type-specific fields are copied in the initializer; the shared settings are
        /// applied afterwards in the block after the switch.
        /// </summary>
        private DatabaseConnectionControlBase GetControl(DBConnectionBase connection)
        {
            DatabaseConnectionControlBase control = null;
            // Lowercasing makes the match case-insensitive, so "System.Data.SqlClient" and
            // "system.data.sqlclient" both reach the same case.
            switch (connection.ProviderName.ToLower())
            {
                case  "system.data.oracleclient":
                    OracleConnection oraConn = connection as OracleConnection;
                    control = new OracleConnectionControl()
                    {
                        NameValue = oraConn.Name,
                        DataSourceValue = oraConn.DataSource,
                        UserIDValue = oraConn.UserID,
                        PasswordValue = oraConn.Password
                    };
                    break;

                case "system.data.sqlclient":
                    SQLServerConnection sqlConn = connection as SQLServerConnection;
                    control = new SQLServerConnectionControl()
                    {
                        NameValue = sqlConn.Name,
                        InitialCatalogValue = sqlConn.InitialCatalog,
                        DataSourceValue = sqlConn.DataSource,
                        UserIDValue = sqlConn.UserID,
                        PasswordValue = sqlConn.Password
                    };
                    break;

                // Besides the common fields, the Port and Database values are copied, and these
                // overwrite the port default set in the PostGisConnectionControl constructor.
                case "npgsql":
                    PostGisConnection pgConn = connection as PostGisConnection;
                    control = new PostGisConnectionControl()
                    {
                        NameValue = pgConn.Name,
                        DataSourceValue = pgConn.DataSource,
                        UserIDValue = pgConn.UserID,
                        PasswordValue = pgConn.Password,
                        PortValue = pgConn.Port,
                        DatabaseValue = pgConn.Database
                    };
                    break;

                // No user ID is copied here; SQLiteConnectionControl has no field for it.
                case "system.data.sqlite":
                    SQLiteConnection sqliteConn = connection as SQLiteConnection;
                    control = new SQLiteConnectionControl()
                    {
                        NameValue = sqliteConn.Name,
                        DataSourceValue = sqliteConn.DataSource,
                        PasswordValue = sqliteConn.Password
                    };
                    break;

                // The provider name contains a space. The connection's DataSource is the value
                // shown under the URL label of WebServiceConnectionControl.
                case "web service":
                    WebServiceConnection wsConn = connection as WebServiceConnection;
                    control = new WebServiceConnectionControl()
                    {
                        NameValue = wsConn.Name,
                        DataSourceValue = wsConn.DataSource,
                        UserIDValue = wsConn.UserID,
                        PasswordValue = wsConn.Password
                    };
                    break;
                // Also copies the Provider value as ProviderValue.
                case "system.data.oledb":
                    AccessConnection accConn = connection as AccessConnection;
                    control = new AccessConnectionControl()
                    {
                        NameValue = accConn.Name,
                        DataSourceValue = accConn.DataSource,
                        UserIDValue = accConn.UserID,
                        PasswordValue = accConn.Password,
                        ProviderValue = accConn.Provider
                    };
                    break;
            }

            // Unmatched providers skip this block entirely, so callers must check for null.
            if (control != null)
            {
                // The ID is built from the connection name plus "Connector". For example, a name
                // "Main" gives "MainConnector" before ReplaceInvalidChars runs.
                control.ID = ReplaceInvalidChars(connection.Name + "Connector");
                // The connection ID is cast to int for the control.
                control.DatabaseIdValue = (int)connection.ID;
                // EnsureControls runs after the initializer values, ID and DatabaseIdValue are
                // set, but before the CSS class and dialog texts below are assigned.
                control.EnsureControls();
                control.TextBoxCssClass = this.TextBoxCssClass;

                control.DeleteDialogText = this.DeleteDialogText;
                control.DeleteDialogTitle = this.DeleteDialogTitle;
                control.DeleteDialogConfirmButtonText = this.DeleteDialogConfirmButtonText;
                control.DeleteDialogCancelButtonText = this.DeleteDialogCancelButtonText;
                // Every edit control receives the same placeholder this control puts into its own
                // config in GetConfig.
                control.ScriptContentPlaceHolder = this.ScriptContentPlaceHolder;

            }

            return control;
        }

        /// <summary>
        /// Set on this control and copied onto each edit control in GetControl; nothing else in
        /// this class reads them.
        /// </summary>
        public string TextBoxCssClass { get; set; }
        public string DeleteDialogText { get; set; }
        public string DeleteDialogTitle { get; set; }
        public string DeleteDialogConfirmButtonText { get; set; }
        public string DeleteDialogCancelButtonText { get; set; }
    }

    /// <summary>
    /// Edit control with Name, Data Source, User ID and Password fields. It does not override
    /// GetControlTypeSpan.
    /// </summary>
    [ToolboxData("<{0}:OracleConnectionControl runat=server></{0}:OracleConnectionControl>")]
    public class OracleConnectionControl : DatabaseConnectionControlBase
    {
        /// <summary>
        /// The shared DatabaseConnectionControlBase script is added before the class's own script.
        /// The other connection controls register their scripts in the same order.
        /// </summary>
        public OracleConnectionControl()
            : base()
        {
            this.ControlClass = "Talbenor.UI.Admin.ManageDatabaseConnections.OracleConnectionControl";

            this.ControlScriptCollection.Add("DatabaseConnectionControlBase.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.DatabaseConnectionControlBase.js");
            this.ControlScriptCollection.Add("OracleConnectionControl.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.OracleConnectionControl.js");
        }

        

        /// <summary>
        /// The base builds first, then each field is added to the edit view in display order.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Each field's text box ID (nameTextBox, dsTextBox, userIDTextBox, pwTextBox) is the
            // same across the connection controls here. Each label's text comes from
            // GetTextFromResources, given a label property, a resource key and a fallback text.
            TextBox nameText = new TextBox()
            {
                ID = "nameTextBox",
                CssClass = TextBoxCssClass,
                Text = this.NameValue
            };
            this.AddControlToEditView(nameText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_OracleConnectionControl_Name", "Name") });

            TextBox dsText = new TextBox()
            {
                ID = "dsTextBox",
                CssClass = TextBoxCssClass,
                Text = this.DataSourceValue
            };

            this.AddControlToEditView(dsText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_OracleConnectionControl_DataSource", "Data Source") });

            TextBox userIDText = new TextBox()
            {
                ID = "userIDTextBox",
                CssClass = TextBoxCssClass,
                Text = this.UserIDValue
            };

            this.AddControlToEditView(userIDText, new Label() { Text = GetTextFromResources(this.UserIDLabel, "LayersAdmin_OracleConnectionControl_UserID", "User ID") });

            // Password mode renders the input masked in the browser.
            TextBox userPWText = new TextBox()
            {
                ID = "pwTextBox",
                CssClass = TextBoxCssClass,
                TextMode = TextBoxMode.Password,
                Text = this.PasswordValue
            };

            this.AddControlToEditView(userPWText, new Label() { Text = GetTextFromResources(this.PasswordLabel, "LayersAdmin_OracleConnectionControl_Password", "Password") });

        }


        /// <summary>
        /// The Label properties go to GetTextFromResources. The Value properties are filled by
        /// GetControl and become the text box contents.
        /// </summary>
        public string UserIDLabel { get; set; }
        public string UserIDValue { get; set; }

        public string DataSourceLabel { get; set; }
        public string DataSourceValue { get; set; }

        public string PasswordLabel { get; set; }
        public string PasswordValue { get; set; }
    }

    /// <summary>
    /// Edit control with Name, Data Source, Port, Database, User ID and Password fields. It does
    /// not override GetControlTypeSpan.
    /// </summary>
    [ToolboxData("<{0}:PostGisConnectionControl runat=server></{0}:PostGisConnectionControl>")]
    public class PostGisConnectionControl : DatabaseConnectionControlBase
    {
        public PostGisConnectionControl()
            : base()
        {
            this.ControlClass = "Talbenor.UI.Admin.ManageDatabaseConnections.PostGisConnectionControl";

            this.ControlScriptCollection.Add("DatabaseConnectionControlBase.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.DatabaseConnectionControlBase.js");
            this.ControlScriptCollection.Add("PostGisConnectionControl.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.PostGisConnectionControl.js");

            // Default port text, used when nothing else sets PortValue. GetControl overwrites it
            // with the connection's Port.
            this.PortValue = "5432";
        }

        /// <summary>
        /// Fields are added in display order: Name, Data Source, Port, Database, User ID, Password.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            TextBox nameText = new TextBox()
            {
                ID = "nameTextBox",
                CssClass = TextBoxCssClass,
                Text = this.NameValue
            };
            this.AddControlToEditView(nameText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_PostGisConnectionControl_Name", "Name") });

            TextBox dsText = new TextBox()
            {
                ID = "dsTextBox",
                CssClass = TextBoxCssClass,
                Text = this.DataSourceValue
            };

            this.AddControlToEditView(dsText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_PostGisConnectionControl_DataSource", "Data Source") });

            // The port is kept and shown as plain text; nothing here checks that it is numeric.
            TextBox portText = new TextBox()
            {
                ID = "portTextBox",
                CssClass = TextBoxCssClass,
                Text = this.PortValue
            };
            this.AddControlToEditView(portText, new Label() { Text = GetTextFromResources(this.PortLabel, "LayersAdmin_PostGisConnectionControl_Port", "Port") });

            TextBox databaseText = new TextBox()
            {
                ID = "databaseTextBox",
                CssClass = TextBoxCssClass,
                Text = this.DatabaseValue
            };
            this.AddControlToEditView(databaseText, new Label() { Text = GetTextFromResources(this.DatabaseLabel, "LayersAdmin_PostGisConnectionControl_Database", "Database") });

            TextBox userIDText = new TextBox()
            {
                ID = "userIDTextBox",
                CssClass = TextBoxCssClass,
                Text = this.UserIDValue
            };

            this.AddControlToEditView(userIDText, new Label() { Text = GetTextFromResources(this.UserIDLabel, "LayersAdmin_PostGisConnectionControl_UserID", "User ID") });

            TextBox userPWText = new TextBox()
            {
                ID = "pwTextBox",
                CssClass = TextBoxCssClass,
                TextMode = TextBoxMode.Password,
                Text = this.PasswordValue
            };

            this.AddControlToEditView(userPWText, new Label() { Text = GetTextFromResources(this.PasswordLabel, "LayersAdmin_PostGisConnectionControl_Password", "Password") });

        }

        /// <summary>
        /// Value properties are filled by GetControl; Label properties are handed to
        /// GetTextFromResources when the labels are built.
        /// </summary>
        public string UserIDLabel { get; set; }
        public string UserIDValue { get; set; }

        public string DataSourceLabel { get; set; }
        public string DataSourceValue { get; set; }

        public string PasswordLabel { get; set; }
        public string PasswordValue { get; set; }

        public string PortLabel { get; set; }
        public string PortValue { get; set; }

        public string DatabaseLabel { get; set; }
        public string DatabaseValue { get; set; }
    }

    /// <summary>
    /// Edit control with only Name, Data Source and Password fields. It has no user ID.
    /// </summary>
    [ToolboxData("<{0}:SQLiteConnectionControl runat=server></{0}:SQLiteConnectionControl>")]
    public class SQLiteConnectionControl : DatabaseConnectionControlBase
    {
        public SQLiteConnectionControl()
            : base()
        {
            this.ControlClass = "Talbenor.UI.Admin.ManageDatabaseConnections.SQLiteConnectionControl";

            this.ControlScriptCollection.Add("DatabaseConnectionControlBase.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.DatabaseConnectionControlBase.js");
            this.ControlScriptCollection.Add("SQLiteConnectionControl.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.SQLiteConnectionControl.js");
        }

        /// <summary>
        /// Three fields are added, in the order Name, Data Source, Password.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            TextBox nameText = new TextBox()
            {
                ID = "nameTextBox",
                CssClass = TextBoxCssClass,
                Text = this.NameValue
            };
            this.AddControlToEditView(nameText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_SQLiteConnectionControl_Name", "Name") });

            TextBox dsText = new TextBox()
            {
                ID = "dsTextBox",
                CssClass = TextBoxCssClass,
                Text = this.DataSourceValue
            };

            this.AddControlToEditView(dsText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_SQLiteConnectionControl_DataSource", "Data Source") });

            TextBox userPWText = new TextBox()
            {
                ID = "pwTextBox",
                CssClass = TextBoxCssClass,
                TextMode = TextBoxMode.Password,
                Text = this.PasswordValue
            };

            this.AddControlToEditView(userPWText, new Label() { Text = GetTextFromResources(this.PasswordLabel, "LayersAdmin_SQLiteConnectionControl_Password", "Password") });
        }

        /// <summary>
        /// Adds a localized type name after a dash. With the fallback text this gives "&lt;span
        /// class=\"adminLayerType\"&gt; - SQLite&lt;/span&gt;".
        /// </summary>
        protected override string GetControlTypeSpan()
        {
            return string.Format("<span class=\"adminLayerType\"> - {0}</span>", GetTextFromResources("", "LayersAdmin_Database_Type_SQLite", "SQLite"));
        }

        /// <summary>
        /// DataSource and Password are the only connection values this control holds beyond
        /// NameValue.
        /// </summary>
        public string DataSourceLabel { get; set; }
        public string DataSourceValue { get; set; }

        public string PasswordLabel { get; set; }
        public string PasswordValue { get; set; }
    }

    /// <summary>
    /// Edit control for SQL client connections. It adds an Initial Catalog field to the common set.
    /// </summary>
    [ToolboxData("<{0}:SQLServerConnectionControl runat=server></{0}:SQLServerConnectionControl>")]
    public class SQLServerConnectionControl : DatabaseConnectionControlBase
    {
        public SQLServerConnectionControl()
            : base()
        {
            this.ControlClass = "Talbenor.UI.Admin.ManageDatabaseConnections.SQLServerConnectionControl";

            this.ControlScriptCollection.Add("DatabaseConnectionControlBase.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.DatabaseConnectionControlBase.js");
            this.ControlScriptCollection.Add("SQLServerConnectionControl.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.SQLServerConnectionControl.js");
        }

        /// <summary>
        /// Fields are added in order: Name, Data Source, Initial Catalog, User ID, Password.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            TextBox nameText = new TextBox()
            {
                ID = "nameTextBox",
                CssClass = TextBoxCssClass,
                Text = this.NameValue
            };
            this.AddControlToEditView(nameText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_SQLServerConnectionControl_Name", "Name") });

            TextBox dsText = new TextBox()
            {
                ID = "dsTextBox",
                CssClass = TextBoxCssClass,
                Text = this.DataSourceValue
            };

            this.AddControlToEditView(dsText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_SQLServerConnectionControl_DataSource", "Data Source") });

            // Initial Catalog sits between Data Source and User ID in the edit view.
            TextBox initialCatalogText = new TextBox()
            {
                ID = "initialCatalogTextBox",
                CssClass = TextBoxCssClass,
                Text = this.InitialCatalogValue
            };

            this.AddControlToEditView(initialCatalogText, new Label() { Text = GetTextFromResources(this.InitialCatalogLabel, "LayersAdmin_SQLServerConnectionControl_InitialCatalog", "Initial Catalog") });

            TextBox userIDText = new TextBox()
            {
                ID = "userIDTextBox",
                CssClass = TextBoxCssClass,
                Text = this.UserIDValue
            };

            this.AddControlToEditView(userIDText, new Label() { Text = GetTextFromResources(this.UserIDLabel, "LayersAdmin_SQLServerConnectionControl_UserID", "User ID") });

            TextBox userPWText = new TextBox()
            {
                ID = "pwTextBox",
                CssClass = TextBoxCssClass,
                TextMode = TextBoxMode.Password,
                Text = this.PasswordValue
            };

            this.AddControlToEditView(userPWText, new Label() { Text = GetTextFromResources(this.PasswordLabel, "LayersAdmin_SQLServerConnectionControl_Password", "Password") });
        }

        /// <summary>
        /// Same pattern as the SQLite span, with the fallback text "SQL Server".
        /// </summary>
        protected override string GetControlTypeSpan()
        {
            return string.Format("<span class=\"adminLayerType\"> - {0}</span>", GetTextFromResources("", "LayersAdmin_Database_Type_SQLServer", "SQL Server"));
        }

        /// <summary>
        /// InitialCatalogValue is copied from the connection's InitialCatalog in GetControl.
        /// </summary>
        public string InitialCatalogLabel { get; set; }
        public string InitialCatalogValue { get; set; }

        public string UserIDLabel { get; set; }
        public string UserIDValue { get; set; }

        public string DataSourceLabel { get; set; }
        public string DataSourceValue { get; set; }

        public string PasswordLabel { get; set; }
        public string PasswordValue { get; set; }
    }

    /// <summary>
    /// Edit control for "web service" connections. The data source field is presented as a URL.
    /// </summary>
    [ToolboxData("<{0}:WebServiceConnectionControl runat=server></{0}:WebServiceConnectionControl>")]
    public class WebServiceConnectionControl : DatabaseConnectionControlBase
    {
        public WebServiceConnectionControl()
            : base()
        {
            this.ControlClass = "Talbenor.UI.Admin.ManageDatabaseConnections.WebServiceConnectionControl";

            this.ControlScriptCollection.Add("DatabaseConnectionControlBase.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.DatabaseConnectionControlBase.js");
            this.ControlScriptCollection.Add("WebServiceConnectionControl.js", "Talbenor.Web.UI.Controls.Admin.DatabaseConnections.Resources.WebServiceConnectionControl.js");
        }



        /// <summary>
        /// Fields are added in order: Name, URL, User ID, Password.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            TextBox nameText = new TextBox()
            {
                ID = "nameTextBox",
                CssClass = TextBoxCssClass,
                Text = this.NameValue
            };
            this.AddControlToEditView(nameText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_WebServiceConnectionControl_Name", "Name") });

            TextBox dsText = new TextBox()
            {
                ID = "dsTextBox",
                CssClass = TextBoxCssClass,
                Text = this.DataSourceValue
            };

            // The dsTextBox is reused for the URL, so this class shares the data source text box
            // ID with the other connection controls.
            this.AddControlToEditView(dsText, new Label() { Text = GetTextFromResources(this.DataSourceLabel, "LayersAdmin_WebServiceConnectionControl_URL", "URL") });

            TextBox userIDText = new TextBox()
            {
                ID = "userIDTextBox",
                CssClass = TextBoxCssClass,
                Text = this.UserIDValue
            };

            this.AddControlToEditView(userIDText, new Label() { Text = GetTextFromResources(this.UserIDLabel, "LayersAdmin_WebServiceConnectionControl_UserID", "User ID") });

            TextBox userPWText = new TextBox()
            {
                ID = "pwTextBox",
                CssClass = TextBoxCssClass,
                TextMode = TextBoxMode.Password,
                Text = this.PasswordValue
            };

            this.AddControlToEditView(userPWText, new Label() { Text = GetTextFromResources(this.PasswordLabel, "LayersAdmin_WebServiceConnectionControl_Password", "Password") });
        }

        /// <summary>
        /// Same pattern as the other type spans, with the fallback text "Web Service".
        /// </summary>
        protected override string GetControlTypeSpan()
        {
            return string.Format("<span class=\"adminLayerType\"> - {0}</span>", GetTextFromResources("", "LayersAdmin_Database_Type_WebService", "Web Service"));
        }

        /// <summary>
        /// These values are copied from the WebServiceConnection in GetControl.
        /// </summary>
        public string UserIDLabel { get; set; }
        public string UserIDValue { get; set; }

        public string DataSourceLabel { get; set; }
        public string DataSourceValue { get; set; }

        public string PasswordLabel { get; set; }
        public string PasswordValue { get; set; }
    }
}
