using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;


namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
    /// <summary>
    /// An ASP.NET Web Server Control to expose the Bing Overlay layer to the layer management admin.
    /// </summary>
    [ToolboxData("<{0}:BingLayerControl runat=server></{0}:BingLayerControl>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public sealed class BingLayerControl : EditableControlBase, System.Web.UI.INamingContainer
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BingLayerControl"/> class.
        /// </summary>
        public BingLayerControl()
        {
            ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            ControlScriptCollection.Add("BingMapControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.BingMapControl.js");
            ControlClass = "Talbenor.UI.Admin.ManageLayers.BingMapControl";
        }

        #endregion Constructor

        #region Web Form Designer generated code

        /// <summary>
        /// Gets the control config.
        /// </summary>
        /// <returns>The config of the control as a string.</returns>
        public override string GetConfig()
        {
            List<string> fields = GetFieldValues();

            return String.Format("{0},{1}",
                base.GetConfig(),
                String.Join(",", fields.ToArray()));
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Gets the type of the control.
        /// </summary>
        /// <returns>The control type as a string.</returns>
        protected override string GetControlTypeSpan()
        {
            return String.Format("<span class=\"adminLayerType\"> - {0}</span>",
                GetTextFromResources("", "LayersAdmin_Layer_Type_Bing", "Bing Maps")
            );
        }

        /// <summary>
        /// Gets the field values.
        /// </summary>
        /// <returns>A list of field values as strings.</returns>
        private List<string> GetFieldValues()
        {
            List<string> fields = new List<string>();
            // The boolean is lowercased because .NET gives "True" or "False", while script needs
            // true or false.
            fields.Add(String.Format("visibleValue:{0}", m_visibleValue.ToString().ToLower()));
            fields.Add(String.Format("nameValue:{0}", GetJsonString(EscapeInvalidJavascriptChars(NameValue))));
            // The API key is written into page script as plain text, so anyone who can view the
            // page source can read it.
            fields.Add(String.Format("apiKeyValue:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_apiKeyValue))));                

            // Type is added only when it is non-empty, so the browser script falls back to its own
            // default. Unlike the other fields it is neither escaped nor JSON-encoded, so it is
            // inserted as given between single quotes.
            if (!String.IsNullOrEmpty(m_typeValue))
                fields.Add(String.Format("typeValue:'{0}'", m_typeValue));            

            return fields;
        }

        /// <summary>
        /// Creates the child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            IDBConfigReader configConnector = Utilities.GetConfigConnector();

            // Name
            Label nameLabel = new Label() { Text = GetTextFromResources(this.m_layerNameLabelText,
                "LayersAdmin_Bing_Name", "Name") };
            m_nameTextBox = new TextBox()
            {
                ID = "NameTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_Bing_Name_ToolTip", "Name")
            };
            AddControlToEditView(m_nameTextBox, nameLabel);

            // Type
            Label typeLabel = new Label() { Text = GetTextFromResources(this.m_typeLabelText,
                "LayersAdmin_Bing_Type", "Type") };
            m_typeDropDownList = new DropDownList()
            {
                ID = "TypeComboBox",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_Bing_Type_ToolTip", "Type")
            };
            // The list is added to the edit view before it is data-bound. Binding happens in the
            // same call, so the options are filled before the page renders.
            AddControlToEditView(m_typeDropDownList, typeLabel);
            // The overlay types come from configuration. The KEY column is shown to the user and
            // the VALUE column is posted back.
            m_typeDropDownList.DataSource = configConnector.GetAllBingOverlayTypes();
            m_typeDropDownList.DataTextField = "KEY";
            m_typeDropDownList.DataValueField = "VALUE";
            m_typeDropDownList.DataBind();                       

            // Api Key
            Label apiKeyLabel = new Label() { Text = GetTextFromResources(this.m_apiKeyLabelText,
                "LayersAdmin_Bing_APIKey", "API Key") };
            m_apiKeyTextBox = new TextBox()
            {
                ID = "ApiKeyTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_Bing_APIKey_ToolTip", "API Key")
            };
            AddControlToEditView(m_apiKeyTextBox, apiKeyLabel);

            // Visible
            m_visibleCheckBox = new CheckBox()
            {
                ID = "LayerVisibleCheckBox",
                Text = GetTextFromResources(this.m_visibleLabelText, "LayersAdmin_Bing_Visible", "Visible"),
                TextAlign = TextAlign.Left
            };
            // The tooltip goes on the input itself through InputAttributes, because a CheckBox's
            // ToolTip property would land on the wrapping span.
            m_visibleCheckBox.InputAttributes.Add("title", GetTextFromResources(this.m_visibleLabelText, "LayersAdmin_Bing_Visible_ToolTip", "Visible"));
            AddControlToEditView(m_visibleCheckBox);
        }

        /// <summary>
        /// Gets the type of the layer as a string.
        /// </summary>
        /// <returns>The layer type.</returns>
        protected override string GetLayerType()
        {
            return "BingOverlay";
        }
        #endregion

        #region Child controls

        private TextBox m_nameTextBox;
        private DropDownList m_typeDropDownList;
        private TextBox m_apiKeyTextBox;
        private CheckBox m_visibleCheckBox;        

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the LayerName Label Text.
        /// </summary>
        public string LayerNameLabelText
        {
            get { return m_layerNameLabelText; }
            set { m_layerNameLabelText = value; }
        }

        /// <summary>
        /// Gets or sets the Type Label Text.
        /// </summary>
        public string TypeLabelText
        {
            get { return m_typeLabelText; }
            set { m_typeLabelText = value; }
        }

        /// <summary>
        /// Gets or sets the Api Key Label Text.
        /// </summary>
        public string ApiKeyLabelText
        {
            get { return m_apiKeyLabelText; }
            set { m_apiKeyLabelText = value; }
        }

        /// <summary>
        /// Gets or sets the Visible Label Text.
        /// </summary>
        public string VisibleLabelText
        {
            get { return m_visibleLabelText; }
            set { m_visibleLabelText = value; }
        }

        /// <summary>
        /// Returns a boolean for whether the control is licenced or not.
        /// </summary>
        /// <returns>A boolean for whether the control is licenced.</returns>
        public override bool IsLicenced()
        {
            // This always returns true, so a Bing layer is never hidden for lack of a licence.
            return true; // Maps are avaiable without configuration or information
        }

        /// <summary>
        /// Gets or sets the Type value.
        /// </summary>
        public string TypeValue
        {
            get { return m_typeValue; }
            set { m_typeValue = value; }
        }

        /// <summary>
        /// Gets or sets the Api Key value.
        /// </summary>
        public string ApiKeyValue
        {
            get { return m_apiKeyValue; }
            set { m_apiKeyValue = value; }
        }

        /// <summary>
        /// Gets or sets the Visible value.
        /// </summary>
        public bool VisibleValue
        {
            get { return m_visibleValue; }
            set { m_visibleValue = value; }
        }

        #endregion

        // Labels (overwrittable by translations of the above).
        private string m_layerNameLabelText;
        private string m_typeLabelText;
        private string m_apiKeyLabelText;
        private string m_visibleLabelText;

        // Values
        private string m_typeValue;
        /// <summary>
        /// The key defaults to an empty string, so an unset key still produces a valid JSON value.
        /// </summary>
        private string m_apiKeyValue = "";
        /// <summary>
        /// New Bing layers are visible until they are explicitly turned off.
        /// </summary>
        private bool m_visibleValue = true;
    }
}
