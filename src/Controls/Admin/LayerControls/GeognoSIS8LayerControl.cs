/*
 * Builds the admin editor for a GeognoSIS8 layer and turns its settings into a client-side
 * configuration string. The constructor registers the client class and scripts and sets defaults.
 * CreateChildControls builds one labelled input per setting, filling the two drop-downs from the
 * configuration connector. GetConfig appends the output of GetFieldValues to the base
 * configuration, in the form key: value. GetFieldValues reads only the private value fields, which
 * are set through the public properties. Optional settings are left out when they are empty, or -1
 * for tile sizes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;

namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
    /// <summary>
    /// An ASP.NET Web Server Control to expose the GeognoSIS8 layer to the layer management admin.
    /// </summary>
    [ToolboxData("<{0}:GeognoSIS8LayerControl runat=server></{0}:GeognoSIS8LayerControl>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public sealed class GeognoSIS8LayerControl : EditableControlBase, System.Web.UI.INamingContainer
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GeognoSIS8LayerControl"/> class.
        /// </summary>
        public GeognoSIS8LayerControl()
        {
            // Names the client-side class that the two embedded scripts below are expected to
            // provide; the base script is added before the control-specific one.
            ControlClass = "Talbenor.UI.Admin.ManageLayers.GeognoSIS8LayerControl";
            ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            ControlScriptCollection.Add("GeognoSIS8LayerControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.GeognoSIS8LayerControl.js");

            // A 256 by 256 tile is the default, so tileHeight and tileWidth are written to the
            // config unless a caller sets either one to -1.
            m_tileHeightValue = 256;
            m_tileWidthValue = 256;
            // Layers appear in the layer tree by default, and single-tile mode is off by default.
            m_includeInLayerTreeValue = true;
            m_singleTileValue = false;
        }

        #endregion Constructor

        #region Web Form Designer generated code

        /// <summary>
        /// Gets the control config.
        /// </summary>
        /// <returns>The config of the control as a string.</returns>
        public override string GetConfig()
        {
            // The fields come only from the stored values, not from the child input controls.
            List<string> fields = GetFieldValues();

            // Produces "<base>,<fields>", for example "…,nameValue:'A',url: 'B',…". The comma
            // assumes the base configuration is a non-empty list of entries to which these fields
            // are appended.
            return string.Format("{0},{1}",
                base.GetConfig(),
                string.Join(",", fields.ToArray()));
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Gets the control type span.
        /// </summary>
        /// <returns>The control type as a span.</returns>
        protected override string GetControlTypeSpan()
        {
            // Resource text is looked up with an empty override. If the resource key is missing,
            // "GeognoSIS 8" is shown after the dash.
            return string.Format("<span class=\"adminLayerType\"> - {0}</span>",
                GetTextFromResources("", "LayersAdmin_Layer_Type_GeognoSis_HTTP", "GeognoSIS 8")
            );
        }

        /// <summary>
        /// Gets the field values.
        /// </summary>
        /// <returns>A list of field values as strings.</returns>
        private List<string> GetFieldValues()
        {
            // Name, URL and SWD path are always emitted, even when null or empty. Each is passed
            // through EscapeInvalidJavascriptChars and then GetJsonString, so its quoting depends
            // on those helpers.
            List<string> fields = new List<string>
            {
                string.Format("nameValue:{0}", GetJsonString(EscapeInvalidJavascriptChars(NameValue))),
                string.Format("url: {0}", GetJsonString(EscapeInvalidJavascriptChars(m_urlValue))),
                string.Format("swdPath: {0}", GetJsonString(EscapeInvalidJavascriptChars(m_swdPathValue)))
            };

            // Projection is added only when it has text. It is wrapped in single quotes as it
            // stands, with no escaping, so a value containing a quote would change the emitted
            // script.
            if (!string.IsNullOrEmpty(m_projectionValue))
                fields.Add(string.Format("projection: '{0}'", m_projectionValue));

            // Booleans are lower-cased so that they become JavaScript literals. For example,
            // true.ToString() gives "True", which becomes "true".
            fields.Add(string.Format("expandDataLayerGroups: {0}", m_expandDataLayerGroupsValue.ToString().ToLower()));
            fields.Add(string.Format("copyright: {0}", GetJsonString(m_copyrightValue)));

            // -1 means leave tileHeight out. Any other number, including 0 or a negative, is
            // written as is. With the defaults, this adds "tileHeight: 256".
            if (m_tileHeightValue != -1)
                fields.Add(string.Format("tileHeight: {0}", m_tileHeightValue));

            // Same rule as for the height: only -1 suppresses tileWidth.
            if (m_tileWidthValue != -1)
                fields.Add(string.Format("tileWidth: {0}", m_tileWidthValue));

            // Photometric interpretation is added only when it is non-empty, quoted the same way
            // as the projection.
            if (!string.IsNullOrEmpty(m_photometricInterpretationValue))
                fields.Add(string.Format("photometricInterpretation: '{0}'", m_photometricInterpretationValue));
      
            // Both flags are always present, so the client always receives an explicit true or
            // false for each.
            fields.Add(string.Format("includeInLayerTree: {0}", m_includeInLayerTreeValue.ToString().ToLower()));
            fields.Add(string.Format("singleTile: {0}", m_singleTileValue.ToString().ToLower()));

            return fields;
        }

        /// <summary>
        /// Creates the child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base controls are created first, so these fields are added after whatever the
            // base puts in the edit view.
            base.CreateChildControls();
            // The connector is used only to fill the projection and photometric interpretation
            // drop-downs below.
            IDBConfigReader configConnector = Utilities.GetConfigConnector();

            // Name
            m_nameTextBox = new TextBox()
            {
                ID = "NameTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS8Layer_Name_ToolTip", "Name")
            };
            // The label text uses m_nameLabel as its override, then the resource key, then "Name".
            // The ID is scoped by this naming container, so several instances of the control on
            // one page do not clash.
            AddControlToEditView(m_nameTextBox, new Label(){ Text = GetTextFromResources(this.m_nameLabel,
                "LayersAdmin_GeognoSIS8Layer_Name", "Name") });

            // URL
            m_urlTextBox = new TextBox()
            {
                ID = "URLTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS8Layer_URL_ToolTip", "URL")
            };
            // The URL input follows the same pattern: a text box with a tooltip resource and a
            // label whose text can be overridden.
            AddControlToEditView(m_urlTextBox , new Label() { Text = GetTextFromResources(this.m_urlLabel,
                "LayersAdmin_GeognoSIS8Layer_URL", "URL") });

            // Projection
            m_projectionDropDownList = new DropDownList()
            {
                ID = "ProjectionDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS8Layer_Projection_ToolTip", "Projection")
            };
            // Projection entries come from the configuration store. Each entry's Key is the
            // displayed text and its Value is the option value.
            m_projectionDropDownList.DataSource = configConnector.GetAllProjections();
            m_projectionDropDownList.DataTextField = "Key";
            m_projectionDropDownList.DataValueField = "Value";
            // Binding happens before the list is added to the edit view, so its items exist from
            // the start. An empty source produces an empty list.
            m_projectionDropDownList.DataBind();
            AddControlToEditView(m_projectionDropDownList, new Label(){ Text = GetTextFromResources(this.m_projectionLabel,
                "LayersAdmin_GeognoSIS8Layer_Projection", "Projection") });
            
            // Expand Data Layer Groups
            m_expandDataLayerGroupsCheckBox = new CheckBox()
            {
                ID = "ExpandDataLayerGroupsCheckBox",
                Text = GetTextFromResources(this.m_expandDataLayerGroupsLabel,
                "LayersAdmin_GeognoSIS8Layer_ExpandDataLayerGroups", "Expand Data Layer Groups?"),
                TextAlign = TextAlign.Left
            };
            // Putting the tooltip in InputAttributes places the title on the checkbox input itself
            // rather than on the wrapper that ASP.NET renders around it.
            m_expandDataLayerGroupsCheckBox.InputAttributes.Add("title", GetTextFromResources("",
                "LayersAdmin_GeognoSIS8Layer_ExpandDataLayerGroups_ToolTip", "Expand Data Layer Groups?"));
            // Checkboxes are added without a separate Label because their own Text, aligned to the
            // left, serves as the caption.
            AddControlToEditView(m_expandDataLayerGroupsCheckBox);

            // Copyright
            m_copyrightTextBox = new TextBox()
            {
                ID = "CopyrightTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS8Layer_Copyright_ToolTip", "Copyright")
            };
            AddControlToEditView(m_copyrightTextBox , new Label(){ Text = GetTextFromResources(this.m_copyrightLabel,
                "LayersAdmin_GeognoSIS8Layer_Copyright", "Copyright") });

            // TileWidth
            m_tileWidthTextBox = new TextBox()
            {
                ID = "TileWidthTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS8Layer_TileWidth_ToolTip", "Tile Width")
            };
            // Tile width is a plain text box, so nothing here limits input to numbers. The stored
            // value stays an int and is set through TileWidthValue.
            AddControlToEditView(m_tileWidthTextBox , new Label() { Text = GetTextFromResources(this.m_tileWidthLabel,
                "LayersAdmin_GeognoSIS8Layer_TileWidth", "Tile Width") });

            // TileHeight
            m_tileHeightTextBox = new TextBox()
            {
                ID = "TileHeightTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS8Layer_TileHeight_ToolTip", "Tile Height")
            };
            // Tile height is added after the width, matching the order of the field declarations.
            AddControlToEditView(m_tileHeightTextBox, new Label() { Text = GetTextFromResources(this.m_tileHeightLabel,
                "LayersAdmin_GeognoSIS8Layer_TileHeight", "Tile Height") });

            // SWD path
            m_swdPathTextBox = new TextBox()
            {
                ID = "SWDPathTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS8Layer_SWDPath_ToolTip", "SWD Path")
            };
            // The SWD path is a text box whose value is always emitted as swdPath in the config.
            AddControlToEditView(m_swdPathTextBox, new Label() { Text = GetTextFromResources(this.m_swdPathLabel,
                "LayersAdmin_GeognoSIS8Layer_SWDPath", "SWD Path") });

            // PhotoMetricInterpretationDropDownList
            m_photometricInterpretationDropDownList = new DropDownList()
            {
                ID = "PhotoMetricInterpretationDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_GeognoSIS8Layer_PhotometricInterpretation_ToolTip", "Photometric Interpretation")
            };
            // Photometric interpretations are bound the same way as projections, from Key and
            // Value pairs returned by the connector.
            m_photometricInterpretationDropDownList.DataSource = configConnector.GetAllPhotometricInterpretations();
            m_photometricInterpretationDropDownList.DataTextField = "Key";
            m_photometricInterpretationDropDownList.DataValueField = "Value";
            m_photometricInterpretationDropDownList.DataBind();
            // This drop-down is added to the edit view only after data binding.
            AddControlToEditView(m_photometricInterpretationDropDownList, new Label() { Text = GetTextFromResources(this.m_photometricInterpretationLabel,
                "LayersAdmin_GeognoSIS8Layer_PhotometricInterpretation", "Photometric Interpretation") });

            // IncludeInLayerTree
            m_includeInLayerTreeCheckBox = new CheckBox()
            {
                ID = "IncludeInLayerTreeCheckBox",
                Text = GetTextFromResources(this.m_includeInLayerTreeLabel,
                "LayersAdmin_GeognoSIS8Layer_IncludeInLayerTree", "Include in Layer Tree"),
                TextAlign = TextAlign.Left
            };
            // The title for IncludeInLayerTree also goes on the input element itself.
            m_includeInLayerTreeCheckBox.InputAttributes.Add("title", GetTextFromResources("",
                "LayersAdmin_GeognoSIS8Layer_IncludeInLayerTree_ToolTip", "Include in Layer Tree"));
            // IncludeInLayerTree has no separate label; its caption is the checkbox text.
            AddControlToEditView(m_includeInLayerTreeCheckBox);

            // SingleTile
            m_singleTileCheckBox = new CheckBox()
            {
                ID = "SingleTileCheckBox",
                Text = GetTextFromResources(this.m_singleTileLabel,
                "LayersAdmin_GeognoSIS8Layer_SingleTile", "Single Tile"),
                TextAlign = TextAlign.Left
            };
            // The single-tile checkbox is built the same way, with its tooltip placed on the input
            // element.
            m_singleTileCheckBox.InputAttributes.Add("title", GetTextFromResources("",
                "LayersAdmin_GeognoSIS8Layer_SingleTile_ToolTip", "Single Tile"));
            // The single-tile checkbox is added to the edit view last, after the other fields.
            AddControlToEditView(m_singleTileCheckBox);
        }

        /// <summary>
        /// Gets the type of the layer as a string.
        /// </summary>
        /// <returns>The layer type.</returns>
        protected override string GetLayerType()
        {
            // This is the layer type identifier that the base class uses for this control; it
            // differs from the span text and from the client class name.
            return "GeognoSIS8Overlays";
        }

        #endregion

        #region Child Controls

        /// <summary>
        /// These child controls are created anew in every CreateChildControls call and are held for
        /// the life of the control instance.
        /// </summary>
        private TextBox m_nameTextBox;
        private TextBox m_urlTextBox;
        private DropDownList m_projectionDropDownList;
        private CheckBox m_expandDataLayerGroupsCheckBox;
        private TextBox m_copyrightTextBox;
        private TextBox m_tileHeightTextBox;
        private TextBox m_tileWidthTextBox;
        private TextBox m_swdPathTextBox;
        private DropDownList m_photometricInterpretationDropDownList;
        private CheckBox m_includeInLayerTreeCheckBox;
        private CheckBox m_singleTileCheckBox;

        #endregion

        #region Labels

        //The below labels are overwritable by translations

        private string m_nameLabel;
        /// <summary>
        /// The label override fields follow the same pattern as m_nameLabel. They are null unless
        /// assigned, and each is passed first to GetTextFromResources.
        /// </summary>
        private string m_urlLabel;
        private string m_projectionLabel;
        private string m_expandDataLayerGroupsLabel;
        private string m_copyrightLabel;
        private string m_tileHeightLabel;
        private string m_tileWidthLabel;
        private string m_swdPathLabel;
        private string m_photometricInterpretationLabel;
        private string m_includeInLayerTreeLabel;
        private string m_singleTileLabel;

        #endregion

        #region Values

        /// <summary>
        /// These value fields are what GetFieldValues serialises. Reference types start as null,
        /// and m_expandDataLayerGroupsValue starts as false because the constructor does not set
        /// it.
        /// </summary>
        private string m_urlValue;
        private string m_projectionValue;
        private bool m_expandDataLayerGroupsValue;
        private string m_copyrightValue;
        /// <summary>
        /// Tile sizes use -1 as the sentinel for not emitted, and the constructor starts both at
        /// 256.
        /// </summary>
        private int m_tileHeightValue;
        private int m_tileWidthValue;
        private string m_swdPathValue;
        private string m_photometricInterpretationValue;
        private bool m_includeInLayerTreeValue;
        private bool m_singleTileValue;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Url value.
        /// </summary>
        public string UrlValue
        {
            // The URL property stores the value directly, with no validation, and it is emitted as
            // url.
            get { return m_urlValue; }
            set { m_urlValue = value; }
        }

        /// <summary>
        /// Gets or sets the Projection value.
        /// </summary>
        public string ProjectionValue
        {
            // A null or empty projection leaves the projection key out of the config entirely.
            get { return m_projectionValue; }
            set { m_projectionValue = value; }
        }

        /// <summary>
        /// Gets or sets the ExpandDataLayerGroups value.
        /// </summary>
        public bool ExpandDataLayerGroupsValue
        {
            // The ExpandDataLayerGroups value is emitted as a lower-case JavaScript boolean.
            get { return m_expandDataLayerGroupsValue; }
            set { m_expandDataLayerGroupsValue = value; }
        }

        /// <summary>
        /// Gets or sets the Copyright value.
        /// </summary>
        public string CopyrightValue
        {
            get { return m_copyrightValue; }
            set { m_copyrightValue = value; }
        }

        /// <summary>
        /// Gets or sets the TileHeight value.
        /// </summary>
        public int TileHeightValue
        {
            // Setting the tile height to -1 removes tileHeight from the config. Any other value is
            // written unchanged.
            get { return m_tileHeightValue; }
            set { m_tileHeightValue = value; }
        }

        /// <summary>
        /// Gets or sets the TileWidth value.
        /// </summary>
        public int TileWidthValue
        {
            // Setting the tile width to -1 removes tileWidth from the config. Any other value is
            // written unchanged.
            get { return m_tileWidthValue; }
            set { m_tileWidthValue = value; }
        }

        /// <summary>
        /// Gets or sets the SwdPath value.
        /// </summary>
        public string SwdPathValue
        {
            // The SWD path is stored as given and is always emitted as swdPath.
            get { return m_swdPathValue; }
            set { m_swdPathValue = value; }
        }

        /// <summary>
        /// Gets or sets the PhotometricInterpretation value.
        /// </summary>
        public string PhotometricInterpretationValue
        {
            // The photometric interpretation is left out of the config when null or empty, and
            // otherwise emitted in single quotes.
            get { return m_photometricInterpretationValue; }
            set { m_photometricInterpretationValue = value; }
        }

        /// <summary>
        /// Gets or sets the IncludeInLayerTree value.
        /// </summary>
        public bool IncludeInLayerTreeValue
        {
            // IncludeInLayerTree defaults to true from the constructor.
            get { return m_includeInLayerTreeValue; }
            set { m_includeInLayerTreeValue = value; }
        }

        /// <summary>
        /// Gets or sets the SingleTile value.
        /// </summary>
        public bool SingleTileValue
        {
            // SingleTile defaults to false from the constructor and is always emitted.
            get { return m_singleTileValue; }
            set { m_singleTileValue = value; }
        }

        #endregion
    }
}
