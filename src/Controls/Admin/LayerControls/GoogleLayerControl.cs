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
    /// Define the configuration control for google layers 
    /// on the Web GIS Platform.
    /// </summary>
    [ToolboxData("<{0}:GoogleLayerControl runat=server></{0}:GoogleLayerControl>")]
    [ToolboxItem(true)]
    [ParseChildren(false)]
    [PersistChildren(false)]
    public sealed class GoogleLayerControl : EditableControlBase, INamingContainer
    {
        #region member variables

        private TextBox m_nameTextBox;
        private CheckBox m_isBaseLayerCheckBox;
        private CheckBox m_includeInLayerTreeCheckBox;
        private bool m_sphericalMercator = true;
        private CheckBox m_sphericalMercatorCheckBox;
        private DropDownList m_layerTypeDropDownList;
        private bool m_isBaseLayer = default(bool);
        private bool m_includeInLayerTree = default(bool);
        private string m_layerType = null;

        private string m_nameLabel = null;
        private string m_isBaseLayerLabel = null;
        private string m_includeInLayerTreeLabel = null;
        private string m_sphericalMercatorLabel = null;
        private string m_layerTypeLabel = null;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GoogleLayerControl"/> class.
        /// </summary>
        public GoogleLayerControl()
        {
            // The shared base script is registered first, and the Google script is registered
            // after it.
            ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            // This name must match the browser-side class that parses the output of GetConfig.
            ControlClass = "Talbenor.UI.Admin.ManageLayers.GoogleLayerControl";
            ControlScriptCollection.Add("GoogleLayerControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.GoogleLayerControl.js");
        }

        #region methods

        #region public methods

        /// <summary>
        /// Gets a comma delimited string that identifies the settings for the layer.
        /// This string implements a protocol that can be parsed and evaluated by the corresponding JavaScript class
        /// in order to display the control widgets.
        /// </summary>
        /// <returns>A comma delimited string containing the layer configuration settings</returns>
        public override string GetConfig()
        {
            List<string> fieldValues = this.GetFieldValues();
            // The result is the base settings, a comma, and then this control's own name:value
            // pairs.
            return string.Format("{0},{1}", base.GetConfig(), string.Join(",", fieldValues.ToArray()));
        }

        /// <summary>
        /// Returns hardcoded text describing what type of control this is.
        /// The text is highlighted using a predefined class.
        /// </summary>
        /// <returns>an html string of singleton type and highlighting span elements containing text 
        /// that identifies the type of control to the user</returns>
        protected override string GetControlTypeSpan()
        {
            return string.Format("<span class=\"adminLayerType\">" +
               " - {0}</span>", this.GetTextFromResources(string.Empty,
                   "LayersAdmin_Layer_Type_Google", "Google Maps"));
        }
        #endregion public methods

        /// <summary>
        /// Called by the base class to create the child controls of the edit view.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The existing InstructionText is passed as the first argument. By the same pattern as
            // the label overrides, a value set on the control comes before the resource text. The
            // fallback here is empty, so when there is no resource the instruction is blank.
            this.InstructionText = this.GetTextFromResources(this.InstructionText, "LayersAdmin_GoogleLayer_InstructionText", string.Empty);
            // Only the layer type list needs this reader. It is fetched once per creation of the
            // controls.
            IDBConfigReader myDB = Utilities.GetConfigConnector();
            #region control children
            m_nameTextBox = new TextBox
            {
                ID = "NameTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GoogleLayer_Name_ToolTip", "Name"),
            };
            this.AddControlToEditView(this.m_nameTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_nameLabel, "LayersAdmin_GoogleLayer_Name", "Name")
            });

            m_isBaseLayerCheckBox = new CheckBox()
            {
                ID = "IsBaseLayerCheckBox",
                Text = this.GetTextFromResources(this.m_isBaseLayerLabel,
                    "LayersAdmin_GoogleLayer_IsBaseLayer", "Is Base Layer?"),
                TextAlign = TextAlign.Left
            };
            m_isBaseLayerCheckBox.InputAttributes.Add("title", this.GetTextFromResources(
                string.Empty, "LayersAdmin_GoogleLayer_IsBaseLayer_ToolTip", "Is Base Layer"));
            this.AddControlToEditView(this.m_isBaseLayerCheckBox);

            m_includeInLayerTreeCheckBox = new CheckBox()
            {
                ID = "IncludeInLayerTreeCheckBox",
                Text = this.GetTextFromResources(this.m_includeInLayerTreeLabel, 
                "LayersAdmin_GoogleLayer_IncludeInLayerTree", "Include In Layer Tree?"),
                TextAlign = TextAlign.Left,
            };
            m_includeInLayerTreeCheckBox.InputAttributes.Add("title", GetTextFromResources(string.Empty, 
                "LayersAdmin_GoogleLayer_IncludeInLayerTree_ToolTip", "Include In Layer Tree"));
            this.AddControlToEditView(this.m_includeInLayerTreeCheckBox);

            m_sphericalMercatorCheckBox = new CheckBox()
            {
                ID = "SphericalMercatorCheckBox",
                Text = this.GetTextFromResources(this.m_sphericalMercatorLabel,
                "LayersAdmin_GoogleLayer_SphericalMercator", "Spherical Mercator"),
                TextAlign = TextAlign.Left,
            };
            m_sphericalMercatorCheckBox.InputAttributes.Add("title", GetTextFromResources(string.Empty,
                "LayersAdmin_GoogleLayer_SphericalMercator_ToolTip", "Spherical Mercator"));
            this.AddControlToEditView(this.m_sphericalMercatorCheckBox);

            m_layerTypeDropDownList = new DropDownList
            {
                ID = "LayerTypeDropDownList",
                CssClass = this.ComboBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GoogleLayer_LayerType_ToolTip", "Layer Type")
            };
            // Key is the shown text and Value is the submitted value. Binding takes place on every
            // creation of the controls.
            this.m_layerTypeDropDownList.DataSource = myDB.GetAllGoogleLayerTypes();
            this.m_layerTypeDropDownList.DataTextField = "Key";
            this.m_layerTypeDropDownList.DataValueField = "Value";
            this.m_layerTypeDropDownList.DataBind();
            this.AddControlToEditView(this.m_layerTypeDropDownList, new Label()
            {
                Text = this.GetTextFromResources(this.m_layerTypeLabel,
                    "LayersAdmin_GoogleLayer_LayerType", "Layer Type")
            });
            #endregion
        }

        #region private methods

        /// <summary>
        /// Creates the underlying field values, to be included as part of the call to GetConfig()
        /// </summary>
        /// <returns>A List of hard coded string values, returned to the underlying
        /// function that populates the layer grid control</returns>
        private List<string> GetFieldValues()
        {
            List<string> fieldValues = new List<string>();

            // bool.ToString gives "True" or "False", which is lower-cased to a JavaScript boolean
            // literal.
            fieldValues.Add(string.Format("isBaseLayerValue:{0}", this.m_isBaseLayer.ToString().ToLower()));
            fieldValues.Add(string.Format("includeInLayerTreeValue:{0}", this.m_includeInLayerTree.ToString().ToLower()));
            // Spherical mercator defaults to true, unlike the base-layer and layer-tree flags,
            // which default to false.
            fieldValues.Add(string.Format("sphericalMercatorValue:{0}", this.m_sphericalMercator.ToString().ToLower()));
            fieldValues.Add(string.Format("nameValue:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.NameValue))));
            // The layer type is JSON-quoted without the JavaScript-character escaping used for the
            // name. It is written even when it is null, in which case the result depends on
            // GetJsonString.
            fieldValues.Add(string.Format("layerTypeValue:{0}", this.GetJsonString(this.m_layerType)));
            return fieldValues;
        }

        protected override string GetLayerType()
        {
            // This returns the layer type name the base class uses for Google layers. It must stay
            // in step with the rest of the system, which expects this value.
            return "GoogleOverlays";
        }

        #endregion private methods

        #region properties

        public string NameLabel
        {
            get { return this.m_nameLabel; }
            set { this.m_nameLabel = value; }
        }

        public string IsBaseLayerLabel
        {
            get { return this.m_isBaseLayerLabel; }
            set { this.m_isBaseLayerLabel = value; }
        }

        public string IncludeInLayerTreeLabel
        {
            get { return this.m_includeInLayerTreeLabel; }
            set { this.m_includeInLayerTreeLabel = value; }
        }

        public string SphericalMercatorLabel
        {
            get { return this.m_sphericalMercatorLabel; }
            set { this.m_sphericalMercatorLabel = value; }
        }

        public string LayerTypeLabel
        {
            get { return this.m_layerTypeLabel; }
            set { this.m_layerTypeLabel = value ;}
        }

        /// <summary>
        /// Gets or sets the boolean indicating if the layer is a base layer.
        /// </summary>
        public bool IsBaseLayer
        {
            get { return this.m_isBaseLayer; }
            set { this.m_isBaseLayer = value; }
        }

        /// <summary>
        /// Gets or sets the boolean indicating if the layter is in the layer tree
        /// </summary>
        public bool IncludeInLayerTree
        {
            get { return this.m_includeInLayerTree; }
            set { this.m_includeInLayerTree = value; }
        }

        /// <summary>
        /// Gets or sets the boolean indicating if using spherical mercator
        /// </summary>
        public bool SphericalMercator
        {
            get { return this.m_sphericalMercator; }
            set { this.m_sphericalMercator = value; }
        }

        /// <summary>
        /// Gets or sets the layer type enum for the layer
        /// </summary>
        public string LayerType
        {
            get { return this.m_layerType; }
            set { this.m_layerType = value; }
        }

        #endregion properties

        #endregion methods
    }
}
