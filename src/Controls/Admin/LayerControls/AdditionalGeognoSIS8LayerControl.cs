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
    /// An ASP.NET Web Server Control to expose an additional GeognoSIS8Overlay layer type to the layer management admin.
    /// </summary>
    [ToolboxData("<{0}:AdditionalGeognoSIS8LayerControl runat=server></{0}:AdditionalGeognoSIS8LayerControl>")]
    public class AdditionalGeognoSIS8LayerControl : EditableControlBase, System.Web.UI.INamingContainer
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AdditionalGeognoSIS8LayerControl"/> class.
        /// </summary>
        public AdditionalGeognoSIS8LayerControl()
        {
            ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            ControlScriptCollection.Add("AdditionalGeognoSIS8LayerControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.AdditionalGeognoSIS8LayerControl.js");
            ControlClass = "Talbenor.UI.Admin.ManageLayers.AdditionalGeognoSIS8LayerControl";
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

            // The result is the base config, a comma, then the field pairs, e.g.
            // "...,nameValue:'Roads',pathValue:'a/b'", so the base output must not end in a
            // trailing comma.
            return String.Format("{0},{1}",
                base.GetConfig(),
                String.Join(",", fields.ToArray()));
        }

        #endregion

        /// <summary>
        /// Gets the type of the layer as a string.
        /// </summary>
        /// <returns>The layer type.</returns>
        protected override string GetLayerType()
        {
            // This layer type string is what the base class uses to group this control's layers,
            // so changing it separates them from existing entries.
            return "MapAdditionalGeognoSISLayers";
        }


        /// <summary>
        /// Gets the control type span.
        /// </summary>
        /// <returns>The control type as a span.</returns>
        protected override string GetControlTypeSpan()
        {
            return String.Format("<span class=\"adminLayerType\"> - {0}</span>",
                GetTextFromResources("", "LayersAdmin_Layer_Type_AdditionalGeognoSIS8", "GeognoSIS8 Layer")
            );
        }

        /// <summary>
        /// Gets the field values.
        /// </summary>
        /// <returns>A list of field values as strings.</returns>
        private List<string> GetFieldValues()
        {
            List<string> fields = new List<string>();
            // Both values are escaped for script first and then wrapped as JSON strings, because
            // they are written straight into the browser object literal.
            fields.Add(String.Format("nameValue:{0}", GetJsonString(EscapeInvalidJavascriptChars(NameValue))));
            // Path starts as an empty string, so a path that was never set emits an empty string
            // rather than a null.
            fields.Add(String.Format("pathValue:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_pathValue))));
            
            return fields;
        }

        /// <summary>
        /// Creates the child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The connector is fetched but not used while building these children.
            IDBConfigReader configConnector = Utilities.GetConfigConnector();

            // Layer name
            Label nameLabel = new Label() { Text = GetTextFromResources(this.m_layerNameLabelText,
                "LayersAdmin_GeognoSIS8Layer_Name", "Name") };
            // The child IDs are unique only inside this naming container, which keeps several
            // layer controls on one page from clashing.
            m_nameTextBox = new TextBox()
            {
                ID = "NameTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS8Layer_Name_ToolTip", "Name")
            };
            AddControlToEditView(m_nameTextBox, nameLabel);

            // Path
            Label pathLabel = new Label()
            {
                Text = GetTextFromResources(this.m_pathLabelText, "LayersAdmin_GeognoSIS_Additional_Layer_Path", "Path")
            };
            m_pathTextBox = new TextBox()
            {
                ID = "PathTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS_Additional_Layer_Path_ToolTip", "Path")
            };
            AddControlToEditView(m_pathTextBox, pathLabel);
        }

        private TextBox m_nameTextBox;
        private TextBox m_pathTextBox;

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
        /// Gets or sets the Path Label Text.
        /// </summary>
        public string PathLabelText
        {
            get { return m_pathLabelText; }
            set { m_pathLabelText = value; }
        }

        /// <summary>
        /// Gets or sets the Path value.
        /// </summary>
        public string PathValue
        {
            get { return m_pathValue; }
            set { m_pathValue = value; }
        }

        #endregion

        // Labels (overwrittable by translations of the above).
        private string m_layerNameLabelText;
        private string m_pathLabelText;

        // Values
        private string m_pathValue = "";
    }
}
