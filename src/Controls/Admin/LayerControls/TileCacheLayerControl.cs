/*
 * Builds the admin form for a tile cache layer and writes its property values into the config
 * pairs that follow the base fragment. CreateChildControls creates text boxes, checkboxes and
 * three drop-down lists. The lists are filled from the configuration connector, and all the inputs
 * are added to the edit view in a fixed order. GetConfig relies on GetFieldValues, which reads the
 * backing fields set through the properties plus the inherited NameValue. Values must therefore be
 * assigned before the config is requested, and label overrides before the child controls are
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;
using System.Web.Services;

namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
    /// <summary>
    /// Admin edit control for a tile cache background layer. Besides the usual layer fields, it
    /// carries an optional authenticated proxy URL, user name and password, and writes all of them
    /// but the password into the settings fragment for the browser class.
    /// </summary>
    public sealed class TileCacheLayerControl : EditableControlBase, INamingContainer
    {
        #region Member Variables

        /// <summary>
        /// Input controls are created in CreateChildControls and stay null until it runs.
        /// </summary>
        private TextBox m_nameTextBox;
        private TextBox m_layerTextBox;
        private DropDownList m_imageFormatDropDownList;
        private CheckBox m_imageCheckBox;
        private DropDownList m_transitionEffectDropDownList;
        private CheckBox m_includeInLayerTreeCheckBox;
        private DropDownList m_projectionDropDownList;
        private CheckBox m_visibleCheckBox;
        private TextBox m_tileHeightTextBox;
        private TextBox m_tileWidthTextBox;
        private TextBox m_copyrightTextBox;

        private string m_nameValue;
        private string[] m_urlValue;
        private string m_layerValue;
        private string m_imageFormatValue;
        private bool m_imageCheckBoxValue;
        private string m_transitionEffectValue;
        private bool m_includeInLayerTreeValue;
        private string m_projectionValue;
        private bool m_visibleValue;
        /// <summary>
        /// Tile size starts at 256 by 256. Because both values are positive, tileHeight:256 and
        /// tileWidth:256 appear in the config unless a property sets them to zero or below.
        /// </summary>
        private int m_tileHeightValue = 256;
        private int m_tileWidthValue = 256;
        private string m_copyrightValue;

        private string m_nameLabel;
        private string m_urlLabel;
        private string m_layerLabel;
        private string m_imageFormatLabel;
        private string m_imageCheckBoxLabel;
        private string m_transitionEffectLabel;
        private string m_includeInLayerTreeLabel;
        private string m_projectionLabel;
        private string m_visibleLabel;
        private string m_tileHeightLabel;
        private string m_tileWidthLabel;
        private string m_copyrightLabel;
        /// <summary>
        /// Each proxy field pairs a label override with its input control. The overrides are read
        /// only while the controls are built.
        /// </summary>
        private string m_useProxyLabel;
        private CheckBox m_useProxyCheckBox;
        private string m_proxyUrlLabel;
        private TextBox m_proxyUrlTextBox;
        private string m_proxyUserNameLabel;
        private TextBox m_proxyUserNameTextBox;
        private string m_proxyPasswordLabel;
        private TextBox m_proxyPasswordTextBox;

        /// <summary>
        /// Proxy settings. The useProxy, proxyUrl and proxyUserName entries are written whether
        /// useProxy is true or false.
        /// </summary>
        private bool m_useProxy;
        private string m_proxyUrl;
        private string m_proxyUserName;
        private string m_proxyPassword;

        #endregion Member Variables

        #region Constructors

        /// <summary>
        /// The shared layer script and the tile cache script are each registered under a key with
        /// their embedded resource name. The client class name is set between the two calls.
        /// </summary>
        public TileCacheLayerControl()
        {
            ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            ControlClass = "Talbenor.UI.Admin.ManageLayers.TileCacheLayerControl";

            ControlScriptCollection.Add("TileCacheLayerControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.TileCacheLayerControl.js");
        }

        #endregion Constructors

        #region Methods

        public override string GetConfig()
        {
            List<string> fieldValues = GetFieldValues();
            return string.Format("{0},{1}", base.GetConfig(), string.Join(",", fieldValues.ToArray()));
        }

        /// <summary>
        /// Uses the resource text, or "Tile Cache" as the fallback, after a dash inside a span with
        /// class adminLayerType.
        /// </summary>
        protected override string GetControlTypeSpan()
        {
            string controlType = GetTextFromResources("", "LayersAdmin_Layer_Type_TileCache", "Tile Cache");
            return string.Format("<span class=\"adminLayerType\"> - {0}</span>", controlType);
        }

        private List<string> GetFieldValues()
        {
            List<string> fieldValues = new List<string>();

            // bool.ToString gives True or False, and ToLower makes this true or false in the
            // output.
            fieldValues.Add(string.Format("imageCheckBox:{0}", m_imageCheckBoxValue.ToString().ToLower()));
            fieldValues.Add(string.Format("includeInLayerTree:{0}", m_includeInLayerTreeValue.ToString().ToLower()));
            fieldValues.Add(string.Format("visible:{0}", m_visibleValue.ToString().ToLower()));
            // Free-text values pass through EscapeInvalidJavascriptChars and then GetJsonString,
            // and are emitted on every call.
            fieldValues.Add(string.Format("layer:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_layerValue))));
            fieldValues.Add(string.Format("nameValue:{0}", GetJsonString(EscapeInvalidJavascriptChars(NameValue))));
            
            // A null or empty array adds nothing. Otherwise each URL is escaped, quoted and
            // followed by a comma, so two URLs give "urls: [A,B," before the trailing comma is
            // trimmed and the bracket closed, giving "urls: [A,B]".
            if(m_urlValue != null && m_urlValue.Length != 0)
            {
                string urlstring = "urls: [";
                foreach(string url in m_urlValue)
                {
                    urlstring += GetJsonString(EscapeInvalidJavascriptChars(url)) + ",";
                }
                urlstring = urlstring.TrimEnd(new char[] { ',' });
                urlstring += "]";
                fieldValues.Add(urlstring);
            }
            
            fieldValues.Add(string.Format("copyright:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_copyrightValue))));

            // These three selections are written between single quotes as they stand and are left
            // out when null or empty. For example, a projection of EPSG:3857 gives projection:
            // 'EPSG:3857'.
            if (!string.IsNullOrEmpty(m_imageFormatValue))
            {
                fieldValues.Add(string.Format("imageFormat: '{0}'", m_imageFormatValue));
            }

            if (!string.IsNullOrEmpty(m_transitionEffectValue))
            {
                fieldValues.Add(string.Format("transitionEffect: '{0}'", m_transitionEffectValue));
            }

            if (!string.IsNullOrEmpty(m_projectionValue))
            {
                fieldValues.Add(string.Format("projection: '{0}'", m_projectionValue));
            }

            // A positive size is written as a bare number, so the 256 default yields
            // tileHeight:256. Zero or a negative value drops the key.
            if (m_tileHeightValue > 0)
            {
                fieldValues.Add(string.Format("tileHeight:{0}", m_tileHeightValue));
            }

            if (m_tileWidthValue > 0)
            {
                fieldValues.Add(string.Format("tileWidth:{0}", m_tileWidthValue));
            }

            // The proxy entries are added last and in a fixed order: flag, URL, user name, then
            // the password entry.
            fieldValues.Add(string.Format("useProxy:{0}", m_useProxy.ToString().ToLower()));
            fieldValues.Add(string.Format("proxyUrl:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_proxyUrl))));
            fieldValues.Add(string.Format("proxyUserName:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_proxyUserName))));
            // The stored password never goes to the browser; an empty one sent back keeps it.
            fieldValues.Add(string.Format("proxyPassword:{0}", GetJsonString(string.Empty)));

            return fieldValues;
        }


        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The connector is fetched once and supplies the image formats, transition effects and
            // projections for the three drop-down lists.
            Talbenor.Configuration.Connectors.IDBConfigReader configConnector = Configuration.Util.Utilities.GetConfigConnector();

            // The name tooltip, unlike most tooltips here, also takes the NameLabel override as
            // its first argument.
            m_nameTextBox = new TextBox() 
            { 
                ID = "NameTextBox", 
                CssClass = TextBoxCssClass, 
                ToolTip = GetTextFromResources(m_nameLabel, "LayersAdmin_TileCacheLayer_Name_ToolTip", "Name") 
            };
            AddControlToEditView(m_nameTextBox, new Label() { Text = GetTextFromResources(m_nameLabel, "LayersAdmin_TileCacheLayer_Name", "Name") });

            // An empty div with the ID AddUrlsContainer and class adminFormField is added to the
            // edit view with a null label.
            HtmlGenericControl addUrlsContainer = new HtmlGenericControl("div") { ID = "AddUrlsContainer" };
            addUrlsContainer.Attributes.Add("class", "adminFormField");
            Label addUrlsContainerLabel = new Label() { Text = GetTextFromResources(m_urlLabel, "LayersAdmin_TileCacheLayer_URL", "URL") };
            AddControlToEditView(addUrlsContainer, null);

            m_layerTextBox = new TextBox()
            {
                ID = "LayerTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources(m_layerLabel, "LayersAdmin_TileCacheLayer_Layer_ToolTip", "Layer")
            };
            AddControlToEditView(m_layerTextBox, new Label() { Text = GetTextFromResources(m_layerLabel, "LayersAdmin_TileCacheLayer_Layer", "Layer") });

            // Builds a display list with each format key cut at its first semicolon, keeping only
            // the first value seen for a repeated prefix.
            Dictionary<string, int> modifiedImageFormats = new Dictionary<string, int>();
            Dictionary<string, int> allImageFormats = configConnector.GetAllImageFormats();
            foreach (KeyValuePair<string, int> entry in allImageFormats)
            {
                // For example, keys "image/png;mode=8bit" with 3 and "image/png" with 5 both
                // reduce to "image/png". Whichever the enumeration meets first supplies the value,
                // so the other is dropped from the list.
                string key = entry.Key.Split(new char[] { ';' })[0];
                if(!modifiedImageFormats.ContainsKey(key))
                {
                    modifiedImageFormats.Add(key, entry.Value);
                }
            }

            m_imageFormatDropDownList = new DropDownList()
            {
                ID = "ImageFormatDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources(m_imageFormatLabel, "LayersAdmin_TileCacheLayer_ImageFormat_ToolTip", "Image Format")
            };
            // Binding to a dictionary enumerates KeyValuePair items. Key becomes the visible text
            // and Value becomes the submitted item value, here the integer stored for the format.
            m_imageFormatDropDownList.DataSource = modifiedImageFormats;
            m_imageFormatDropDownList.DataTextField = "Key";
            m_imageFormatDropDownList.DataValueField = "Value";
            m_imageFormatDropDownList.DataBind();
            AddControlToEditView(m_imageFormatDropDownList, new Label() { Text = GetTextFromResources(m_imageFormatLabel, "LayersAdmin_TileCacheLayer_ImageFormat", "Image Format")});

            m_imageCheckBox = new CheckBox()
            {
                ID = "ImageCheckBox",
                Text = GetTextFromResources(m_imageCheckBoxLabel, "LayersAdmin_TileCacheLayer_ImageCheckBox", "Image Checkbox"),
                TextAlign = TextAlign.Left
            };
            // InputAttributes places the title on the input element itself rather than on the
            // checkbox wrapper.
            m_imageCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_TileCacheLayer_ImageCheckBox_ToolTip", "Image Checkbox"));
            AddControlToEditView(m_imageCheckBox);
            
            m_transitionEffectDropDownList = new DropDownList()
            {
                ID = "TransitionEffectDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources(m_transitionEffectLabel, "LayersAdmin_TileCacheLayer_TransitionEffect_ToolTip", "Transition Effect")
            };
            // Bound the same way from the connector, with Key as the shown text and Value as the
            // item value; the projection list below follows the same pattern.
            m_transitionEffectDropDownList.DataSource = configConnector.GetAllTransitionEffects();
            m_transitionEffectDropDownList.DataTextField = "Key";
            m_transitionEffectDropDownList.DataValueField = "Value";
            m_transitionEffectDropDownList.DataBind();
            AddControlToEditView(m_transitionEffectDropDownList, new Label() { Text = GetTextFromResources(m_transitionEffectLabel, "LayersAdmin_TileCacheLayer_TransitionEffect", "Transition Effect") });

            m_includeInLayerTreeCheckBox = new CheckBox()
            {
                ID = "IncludeInLayerTreeCheckBox",
                Text = GetTextFromResources(m_includeInLayerTreeLabel, "LayersAdmin_TileCacheLayer_LayerTree", "Include in Layer Tree"),
                TextAlign = TextAlign.Left
            };
            m_includeInLayerTreeCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_TileCacheLayer_LayerTree_ToolTip", "Include in Layer Tree"));
            AddControlToEditView(m_includeInLayerTreeCheckBox);

            m_projectionDropDownList = new DropDownList()
            {
                ID = "ProjectionDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_TileCacheLayer_Projection_ToolTip", "Projection")
            };
            m_projectionDropDownList.DataSource = configConnector.GetAllProjections();
            m_projectionDropDownList.DataTextField = "Key";
            m_projectionDropDownList.DataValueField = "Value";
            m_projectionDropDownList.DataBind();
            AddControlToEditView(m_projectionDropDownList, new Label() { Text = GetTextFromResources(m_projectionLabel, "LayersAdmin_TileCacheLayer_Projection", "Projection") });

            m_visibleCheckBox = new CheckBox()
            {
                ID = "VisibleCheckBox",
                Text = GetTextFromResources(m_visibleLabel, "LayersAdmin_TileCacheLayer_Visible", "Visible"),
                TextAlign = TextAlign.Left
            };
            m_visibleCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_TileCacheLayer_Visible_ToolTip", "Visible"));
            AddControlToEditView(m_visibleCheckBox);

            m_copyrightTextBox = new TextBox()
            {
                ID = "CopyrightTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_TileCacheLayer_Copyright_ToolTip", "Copyright")
            };
            AddControlToEditView(m_copyrightTextBox, new Label() { Text = GetTextFromResources(m_copyrightLabel, "LayersAdmin_TileCacheLayer_Copyright", "Copyright") });

            // The width box is added before the height box, the reverse of the order in which the
            // config writes them.
            m_tileWidthTextBox = new TextBox()
            {
                ID = "TileWidthTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_TileCacheLayer_TileWidth_ToolTip", "Tile Width")
            };
            AddControlToEditView(m_tileWidthTextBox, new Label() { Text = GetTextFromResources(m_tileWidthLabel, "LayersAdmin_TileCacheLayer_TileWidth", "Tile Width") });

            m_tileHeightTextBox = new TextBox()
            {
                ID = "TileHeightTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_TileCacheLayer_TileHeight_ToolTip", "Tile Height")
            };
            AddControlToEditView(m_tileHeightTextBox, new Label() { Text = GetTextFromResources(m_tileHeightLabel, "LayersAdmin_TileCacheLayer_TileHeight", "Tile Height") });

            // The proxy checkbox and the three proxy fields that follow are laid out in sequence,
            // after the tile size fields.
            m_useProxyCheckBox = new CheckBox()
            {
                ID = "UseProxyCheckBox",
                Text = GetTextFromResources(m_useProxyLabel, "LayersAdmin_TileCache_UseProxy", "Use Authenticated Proxy?"),
                TextAlign = TextAlign.Left
            };
            m_useProxyCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_TileCache_UseProxy_ToolTip", "Use Authenticated Proxy?"));
            AddControlToEditView(m_useProxyCheckBox);

            m_proxyUrlTextBox = new TextBox()
            {
                ID = "ProxyUrlTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_TileCache_ProxyUrl_ToolTip", "Proxy Url")
            };

            AddControlToEditView(m_proxyUrlTextBox, new Label() { Text = GetTextFromResources(m_proxyUrlLabel, "LayersAdmin_TileCache_ProxyUrl", "Proxy Url") });

            m_proxyUserNameTextBox = new TextBox()
            {
                ID = "ProxyUserNameTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_TileCache_ProxyUserName_ToolTip", "Proxy User Name")
            };
            AddControlToEditView(m_proxyUserNameTextBox, new Label() { Text = GetTextFromResources(m_proxyUserNameLabel, "LayersAdmin_TileCache_ProxyUserName", "Proxy User Name") });

            // Password mode renders an input of type password, so typed text is masked. Both its
            // tooltip and its label take the ProxyPasswordLabel override.
            m_proxyPasswordTextBox = new TextBox()
            {
                ID = "ProxyPasswordTextBox",
                CssClass = TextBoxCssClass,
                TextMode = TextBoxMode.Password,
                ToolTip = GetTextFromResources(m_proxyPasswordLabel, "LayersAdmin_TileCache_ProxyPassword_ToolTip", "Proxy Password")
            };

            AddControlToEditView(m_proxyPasswordTextBox, new Label() { Text = GetTextFromResources(m_proxyPasswordLabel, "LayersAdmin_TileCache_ProxyPassword", "Proxy Password") });
        }

        /// <summary>
        /// A fixed layer type string, reported to the base class.
        /// </summary>
        protected override string GetLayerType()
        {
            return "TileCacheOverlays";
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Label overrides feed GetTextFromResources only while CreateChildControls runs; setting
        /// one afterwards changes no rendered text.
        /// </summary>
        public string NameLabel
        {
            get { return m_nameLabel; }
            set { m_nameLabel = value; }
        }

        public string UrlLabel
        {
            get { return m_urlLabel; }
            set { m_urlLabel = value; }
        }
        public string LayerLabel
        {
            get { return m_layerLabel; }
            set { m_layerLabel = value; }
        }
        public string ImageFormatLabel
        {
            get { return m_imageFormatLabel; }
            set { m_imageFormatLabel = value; }
        }
        public string ImageCheckBoxLabel
        {
            get { return m_imageCheckBoxLabel; }
            set { m_imageCheckBoxLabel = value; }
        }
        public string TransitionEffectLabel
        {
            get { return m_transitionEffectLabel; }
            set { m_transitionEffectLabel = value; }
        }
        public string IncludeInLayerTreeLabel
        {
            get { return m_includeInLayerTreeLabel; }
            set { m_includeInLayerTreeLabel = value; }
        }
        public string ProjectionLabel
        {
            get { return m_projectionLabel; }
            set { m_projectionLabel = value; }
        }
        public string VisibleLabel
        {
            get { return m_visibleLabel; }
            set { m_visibleLabel = value; }
        }

        public string TileHeightLabel
        {
            get { return m_tileHeightLabel; }
            set { m_tileHeightLabel = value; }
        }

        public string TileWidthLabel
        {
            get { return m_tileWidthLabel; }
            set { m_tileWidthLabel = value; }
        }

        public string CopyrightLabel
        {
            get { return m_copyrightLabel; }
            set { m_copyrightLabel = value; }
        }

        public string UseProxyLabel
        {
            get { return m_useProxyLabel; }
            set { m_useProxyLabel = value; }
        }

        public string ProxyUrlLabel
        {
            get { return m_proxyUrlLabel; }
            set { m_proxyUrlLabel = value; }
        }

        public string ProxyUserNameLabel
        {
            get { return m_proxyUserNameLabel; }
            set { m_proxyUserNameLabel = value; }
        }

        public string ProxyPasswordLabel
        {
            get { return m_proxyPasswordLabel; }
            set { m_proxyPasswordLabel = value; }
        }

        /// <summary>
        /// Value properties only store what GetFieldValues writes out; they do not fill the form
        /// controls.
        /// </summary>
        public string[] UrlValue
        { 
            get { return m_urlValue; } 
            set { m_urlValue = value; } 
        }

        public string LayerValue
        { 
            get { return m_layerValue; } 
            set { m_layerValue = value; } 
        }

        public string ImageFormatValue
        { 
            get { return m_imageFormatValue; } 
            set { m_imageFormatValue = value; } 
        }

        /// <summary>
        /// Backs the imageCheckBox entry in the config.
        /// </summary>
        public bool IImageCheckBoxValue
        { 
            get { return m_imageCheckBoxValue; } 
            set { m_imageCheckBoxValue = value; } 
        }

        public string TransitionEffectValue
        { 
            get { return m_transitionEffectValue; } 
            set { m_transitionEffectValue = value; } 
        }

        public bool IncludeInLayerTreeValue
        { 
            get { return m_includeInLayerTreeValue; } 
            set { m_includeInLayerTreeValue = value; } 
        }

        public string ProjectionValue
        { 
            get { return m_projectionValue; } 
            set { m_projectionValue = value; } 
        }

        public bool VisibleValue
        { 
            get { return m_visibleValue; } 
            set { m_visibleValue = value; } 
        }

        /// <summary>
        /// Defaults to 256. A value of zero or below removes tileHeight from the config.
        /// </summary>
        public int TileHeightValue
        { 
            get { return m_tileHeightValue; } 
            set { m_tileHeightValue = value; } 
        }

        /// <summary>
        /// Defaults to 256. A value of zero or below removes tileWidth from the config.
        /// </summary>
        public int TileWidthValue
        { 
            get { return m_tileWidthValue; } 
            set { m_tileWidthValue = value; } 
        }

        public string CopyrightValue
        { 
            get { return m_copyrightValue; } 
            set { m_copyrightValue = value; } 
        }

        /// <summary>
        /// Written as useProxy:true or useProxy:false. The URL and user name entries are sent
        /// either way.
        /// </summary>
        public bool UseProxy
        {
            get { return m_useProxy; }
            set { m_useProxy = value; }
        }

        /// <summary>
        /// Escaped, JSON-quoted and always emitted as proxyUrl, even when UseProxy is false.
        /// </summary>
        public string ProxyUrl
        {
            get { return m_proxyUrl; }
            set { m_proxyUrl = value; }
        }

        /// <summary>
        /// Escaped, JSON-quoted and always emitted as proxyUserName, even when UseProxy is false.
        /// </summary>
        public string ProxyUserName
        {
            get { return m_proxyUserName; }
            set { m_proxyUserName = value; }
        }

        /// <summary>
        /// The stored proxy password; it is not written to the settings, whose proxyPassword is
        /// always empty.
        /// </summary>
        public string ProxyPassword
        {
            get { return m_proxyPassword; }
            set { m_proxyPassword = value; }
        }

        #endregion Properties
    }
}
