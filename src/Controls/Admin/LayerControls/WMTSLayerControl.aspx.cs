/*
 * Builds the admin editor for one WMTS map layer and sends the layer's stored settings to browser
 * script. Callers set the public properties, which only store values in private fields. GetConfig
 * calls GetFieldValues, which turns each field into a script literal and appends the resulting
 * "name: value" pieces after the base class's config. CreateChildControls builds the form's text
 * boxes, check boxes and drop-down lists; three of the lists are bound to data read from the
 * configuration connector, and each control is passed with its label to AddControlToEditView. The
 * constructor registers two script resources and sets ControlClass to a client-side class name.
 */
using System;
using System.ComponentModel;

namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
    using Talbenor.Configuration.Connectors;
    using Talbenor.Configuration.Util;
    using System.Collections.Generic;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// WMTS layer edit control.
    /// </summary>
    [ToolboxData("<{0}:WMTSLayerControl runat=server></{0}:WMTSLayerControl>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public sealed class WMTSLayerControl : EditableControlBase, INamingContainer
    {
        #region private vars

        private string m_copyrightValue;

        /// <summary>
        /// Tile URLs. When this is null or has no elements, GetFieldValues leaves the urls entry
        /// out entirely rather than sending an empty array.
        /// </summary>
        private string[] m_urlValue;
        /// <summary>
        /// Kept as an int, so a control that never had BufferValue set still emits buffer with the
        /// default 0.
        /// </summary>
        private int m_bufferValue;
        private string m_layerNameValue;
        private string m_requestEncodingValue;
        private string m_matrixSetValue;
        private string m_styleValue;
        private bool m_visibleValue;
        /// <summary>
        /// The image format, transition effect and projection fields hold numbers, not names, and
        /// are emitted as numeric values.
        /// </summary>
        private int m_imageFormatIDValue;
        private string m_formatSuffixValue;
        private int m_transitionEffectIDValue;
        private bool m_imageCheckBoxValue;
        private bool m_includeInLayerTreeValue;
        private int m_projectionIDValue;
        private bool m_isBaseLayerValue;

        /// <summary>
        /// Capabilities data as text. GetFieldValues inserts it verbatim as
        /// returnedCapabilitiesData with no quoting, so it must already be a valid script literal;
        /// a null or empty value becomes the literal null.
        /// </summary>
        private string m_serialisedCapabilities;

        //labels
        private string m_nameLabel;
        /// <summary>
        /// Each label field is passed as the first argument of GetTextFromResources, together with
        /// a resource key and default text, when CreateChildControls builds the matching label or
        /// check box text.
        /// </summary>
        private string m_urlLabel;
        private string m_copyrightLabel;
        private string m_bufferLabel;
        private string m_layerNameLabel;
        private string m_requestEncodingLabel;
        private string m_matrixSetLabel;
        private string m_styleLabel;
        private string m_visibleLabel;
        private string m_imageFormatLabel;
        private string m_formatSuffixLabel;
        private string m_transitionEffectLabel;
        private string m_imageCheckBoxLabel;
        private string m_includeInLayerTreeLabel;
        private string m_projectionLabel;
        private string m_isBaseLayerLabel;

        /// <summary>
        /// API key and the name of its request parameter; both are escaped with
        /// EscapeInvalidJavascriptChars before GetJsonString when emitted.
        /// </summary>
        private string m_apiKeyValue;
        private string m_apiKeyParamValue;

        private string m_getFromCapabilitiesButtonText;

        /// <summary>
        /// No property sets these two label fields, nor the proxy label fields below, so they keep
        /// their default null when passed to GetTextFromResources.
        /// </summary>
        private string m_apiKeyLabel;
        private string m_apiKeyParamLabel;

        //controls
        private TextBox m_nameTextBox;
        /// <summary>
        /// Child control references are assigned only in CreateChildControls, so they are null
        /// until that method has run.
        /// </summary>
        private TextBox m_copyrightTextBox;

        private TextBox m_urlTextBox;
        private TextBox m_bufferTextBox;
        private DropDownList m_layerNameDropDownList;
        private DropDownList m_requestEncodingDropDownList;
        private DropDownList m_matrixSetDropDownList;
        private DropDownList m_styleVDropDownList;
        private CheckBox m_visibleCheckBox;
        private DropDownList m_imageFormatDropDownList;
        private TextBox m_formatSuffixTextBox;
        private DropDownList m_transitionEffectDropDownList;
        private CheckBox m_imageCheckBoxCheckBox;
        private CheckBox m_includeInLayerTreeCheckBox;
        private DropDownList m_projectionDropDownList;
        private CheckBox m_isBaseLayerCheckBox;
        private TextBox m_apiKeyTextBox;
        private TextBox m_apiKeyParamTextBox;

        private string m_useProxyLabel;
        private CheckBox m_useProxyCheckBox;
        private string m_proxyUrlLabel;
        private TextBox m_proxyUrlTextBox;
        private string m_proxyUserNameLabel;
        private TextBox m_proxyUserNameTextBox;
        private string m_proxyPasswordLabel;
        private TextBox m_proxyPasswordTextBox;

        /// <summary>
        /// Proxy settings set through the UseProxy, ProxyUrl, ProxyUserName and ProxyPassword
        /// properties.
        /// </summary>
        private bool m_useProxy;
        private string m_proxyUrl;
        private string m_proxyUserName;
        private string m_proxyPassword;

        #endregion

        #region constructors

        /// <summary>
        /// Creation instance of WMTSLayerControl.
        /// </summary>
        public WMTSLayerControl()
        {
            // LayerControlBase.js is registered before WMTSLayerControl.js; the second argument of
            // each pair is a dotted resource name under the layer controls' Resources namespace.
            ControlScriptCollection.Add("LayerControlBase.js",
                "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");

            // ControlClass names a script class in the Talbenor.UI.Admin.ManageLayers namespace;
            // it is set between the two script registrations.
            ControlClass = "Talbenor.UI.Admin.ManageLayers.WMTSLayerControl";
            ControlScriptCollection.Add("WMTSLayerControl.js",
                "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.WMTSLayerControl.js");
        }

        #endregion

        #region public methods

        /// <summary>
        /// Get config for ManageLayers.
        /// </summary>
        /// <returns>Layer config string.</returns>
        public override string GetConfig()
        {
            // GetFieldValues always returns many entries, so the result always has the base
            // config, then a comma, then the WMTS pieces. If the base returns X, the output is X
            // followed by ",selectLayerDropDownText: ..." and the remaining pieces joined with
            // commas.
            List<string> configurationList = GetFieldValues();

            return string.Format("{0},{1}", base.GetConfig(), string.Join(",", configurationList.ToArray()));
        }

        #endregion
        #region overridden properties

        /// <summary>
        /// Gets the control type span.
        /// </summary>
        /// <returns>Control type span string.</returns>
        protected override string GetControlTypeSpan()
        {
            // The type name is looked up under LayersAdmin_Layer_Type_WMTS, with WMTS as the
            // default text. With the default it renders as <span class="adminLayerType"> -
            // WMTS</span>.
            return string.Format("<span class=\"adminLayerType\"> - {0}</span>",
                GetTextFromResources("", "LayersAdmin_Layer_Type_WMTS", "WMTS"));
        }

        /// <summary>
        /// Gets the type of the layer.
        /// </summary>
        /// <returns>Layer type.</returns>
        protected override string GetLayerType()
        {
            // Constant type identifier for this layer kind. Unlike the span text above, it is not
            // localized.
            return "WMTSOverlays";
        }

        #endregion
        #region private methods

        /// <summary>
        /// Gets the field values.
        /// </summary>
        /// <returns>List of fields.</returns>
        private List<string> GetFieldValues()
        {
            // Each entry is a bare "name: value" fragment with no braces. GetConfig joins the
            // entries with commas, so the order of the Add calls is the order of the output.
            List<string> fieldList = new List<string>();
            // The prompt texts for the layer, matrix set and style drop-down lists come first.
            // Each comes from resources with an English default and is quoted by GetJsonString.
            fieldList.Add(string.Format("selectLayerDropDownText: {0}",
                                        GetJsonString(GetTextFromResources(
                                            "", "LayersAdmin_WMTS_SelectLayer", "Select a Layer"))));
            fieldList.Add(string.Format("selectMatrixDropDownText: {0}",
                                        GetJsonString(GetTextFromResources(
                                            "", "LayersAdmin_WMTS_SelectMatrix", "Select a Matrix"))));
            fieldList.Add(string.Format("selectStyleDropDownText: {0}",
                                        GetJsonString(GetTextFromResources(
                                            "", "LayersAdmin_WMTS_SelectStyle", "Select a Style"))));
            // Not passed through GetJsonString. The capabilities text is inserted as is, and a
            // missing value is written as the bare literal null rather than a quoted string.
            fieldList.Add(string.Format("returnedCapabilitiesData: {0}",
                                        (!string.IsNullOrEmpty(m_serialisedCapabilities) ? m_serialisedCapabilities : "null")));

            // NameValue is read from the base class. Its text box is built below, but the value
            // itself is stored there.
            fieldList.Add(string.Format("name: {0}", GetJsonString(NameValue)));
            fieldList.Add(string.Format("copyright: {0}", GetJsonString(m_copyrightValue)));
            // Integers go through ToString and then GetJsonInt; for example, a buffer of 2 passes
            // the string "2".
            fieldList.Add(string.Format("buffer: {0}", GetJsonInt(m_bufferValue.ToString())));
            fieldList.Add(string.Format("layerName: {0}", GetJsonString(m_layerNameValue)));
            fieldList.Add(string.Format("requestEncoding: {0}", GetJsonString(m_requestEncodingValue)));
            fieldList.Add(string.Format("matrixSet: {0}", GetJsonString(m_matrixSetValue)));
            fieldList.Add(string.Format("style: {0}", GetJsonString(m_styleValue)));
            // bool.ToString gives "True" or "False"; ToLower turns these into the script literals
            // true and false. The same pattern is used for each boolean below.
            fieldList.Add(string.Format("visible: {0}", m_visibleValue.ToString().ToLower()));
            fieldList.Add(string.Format("imageFormatID: {0}", GetJsonInt(m_imageFormatIDValue.ToString())));
            fieldList.Add(string.Format("formatSuffix: {0}", GetJsonString(m_formatSuffixValue)));
            fieldList.Add(string.Format("transitionEffectID: {0}", GetJsonInt(m_transitionEffectIDValue.ToString())));
            fieldList.Add(string.Format("imageCheckBox: {0}", m_imageCheckBoxValue.ToString().ToLower()));
            fieldList.Add(string.Format("includeInLayerTree: {0}", m_includeInLayerTreeValue.ToString().ToLower()));
            fieldList.Add(string.Format("projectionID: {0}", GetJsonInt(m_projectionIDValue.ToString())));
            fieldList.Add(string.Format("isBaseLayer:  {0}", m_isBaseLayerValue.ToString().ToLower()));

            // This is the only entry that can be missing. A null or empty URL array skips it, so
            // the browser side gets no urls key at all in that case.
            if (m_urlValue != null && m_urlValue.Length > 0)
            {
                // Example: for {"u1","u2"}, the loop builds "urls: [" plus the quoted form of u1
                // and a comma, then the quoted form of u2 and a comma. Trimming and closing then
                // give "urls: [Q1,Q2]".
                string joinedUrls = "urls: [";
                foreach (string url in m_urlValue)
                {
                    // Each URL is escaped with EscapeInvalidJavascriptChars first and then quoted
                    // by GetJsonString.
                    joinedUrls += GetJsonString(EscapeInvalidJavascriptChars(url)) + ",";
                }
                // The loop always runs at least once here, so there is always one trailing comma
                // to remove before the closing bracket.
                joinedUrls = joinedUrls.TrimEnd(',');
                joinedUrls += "]";
                fieldList.Add(joinedUrls);
            }

            // Same two-step order as the URLs: escape first, then quote. Both keys are emitted
            // even when null, using whatever GetJsonString produces for a null input.
            fieldList.Add(string.Format("apiKey:  {0}", GetJsonString(EscapeInvalidJavascriptChars(m_apiKeyValue))));
            fieldList.Add(string.Format("apiKeyParam:  {0}",
                                        GetJsonString(EscapeInvalidJavascriptChars(m_apiKeyParamValue))));

            // The proxy entries are always emitted, whatever the value of useProxy, so the browser
            // side receives the URL and user name even when the proxy is off.
            fieldList.Add(string.Format("useProxy:{0}", m_useProxy.ToString().ToLower()));
            // The proxy URL and user name are escaped the same way as the API key before quoting.
            fieldList.Add(string.Format("proxyUrl:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_proxyUrl))));
            fieldList.Add(string.Format("proxyUserName:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_proxyUserName))));
            // The stored proxy password never goes to the browser: the editor sends an empty one
            // back, which keeps the stored password.
            fieldList.Add(string.Format("proxyPassword:{0}", GetJsonString(string.Empty)));
            return fieldList;
        }

        /// <summary>
        /// Create child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base controls are created first, then this control adds its own fields after
            // them.
            base.CreateChildControls();

            // One connector instance supplies all three data-bound lists: image formats,
            // transition effects and projections.
            IDBConfigReader configReader = Utilities.GetConfigConnector();

            // Each field follows the same pattern: create the control with an ID, CSS class and
            // tooltip, then pass it with a Label to AddControlToEditView. Tooltips pass an empty
            // first argument to GetTextFromResources, while labels pass the matching label field.
            m_nameTextBox = new TextBox
                                  {
                                      ID = "NameTextBox",
                                      CssClass = TextBoxCssClass,
                                      ToolTip = GetTextFromResources("", "LayersAdmin_WMTS_Name", "Name")
                                  };
            AddControlToEditView(m_nameTextBox, new Label
            {
                Text = GetTextFromResources(m_nameLabel, "LayersAdmin_WMTS_Name", "Name")
            });

            m_copyrightTextBox = new TextBox
                                  {
                                      ID = "CopyrightTextBox",
                                      CssClass = TextBoxCssClass,
                                      ToolTip = GetTextFromResources("", "LayersAdmin_WMTS_Copyright", "Copyright")
                                  };
            AddControlToEditView(m_copyrightTextBox, new Label
            {
                Text = GetTextFromResources(m_copyrightLabel, "LayersAdmin_WMTS_Copyright", "Copyright")
            });

            // The tooltip and label for the API key use separate resource keys
            // (LayersAdmin_WMTS_APIKey_ToolTip and LayersAdmin_WMTS_APIKey), both defaulting to
            // "API Key".
            m_apiKeyTextBox = new TextBox
                                  {
                                      ID = "APIKeyTextBox",
                                      CssClass = TextBoxCssClass,
                                      ToolTip = GetTextFromResources("", "LayersAdmin_WMTS_APIKey_ToolTip", "API Key")
                                  };
            AddControlToEditView(m_apiKeyTextBox, new Label
            {
                Text = GetTextFromResources(m_apiKeyLabel, "LayersAdmin_WMTS_APIKey", "API Key")
            });

            m_apiKeyParamTextBox = new TextBox
                                       {
                                           ID = "APIKeyParamTextBox",
                                           CssClass = TextBoxCssClass,
                                           ToolTip = GetTextFromResources("", "LayersAdmin_WMTS_APIKeyParam_ToolTip",
                                                                          "API Key Parameter")
                                       };
            AddControlToEditView(m_apiKeyParamTextBox, new Label
            {
                Text = GetTextFromResources(m_apiKeyParamLabel, "LayersAdmin_WMTS_APIKeyParam", "API Key Parameter")
            });

            // The URLs get no server-side text box. Only an empty div with ID AddUrlsContainer and
            // class adminFormField is added, and it is added with a null label.
            HtmlGenericControl urlsContainer = new HtmlGenericControl("div") { ID = "AddUrlsContainer" };
            urlsContainer.Attributes.Add("class", "adminFormField");
            Label urlLabel = new Label
            {
                Text = GetTextFromResources(m_urlLabel, "LayersAdmin_WMTS_URL", "URL")
            };

            AddControlToEditView(urlsContainer, null);

            // An HtmlGenericControl rendering a plain HTML button element, not a server Button. It
            // floats right and is wrapped by AddFormButtons before being added to the edit view.
            HtmlGenericControl getCapabilitiesFormButton = new HtmlGenericControl("button")
                                                               {
                                                                   ID = "GetFromCapabilitiesButton",
                                                                   InnerText = GetTextFromResources(m_getFromCapabilitiesButtonText, "LayersAdmin_WMTS_GetFromCapabilities",
                                                                                                    "Get info from capabilities")
                                                               };
            getCapabilitiesFormButton.Attributes.Add("class", "adminFloatRight");

            AddControlToEditView(AddFormButtons(getCapabilitiesFormButton));

            // The layer name, matrix set and style lists get no items here, unlike the request
            // encoding list below.
            m_layerNameDropDownList = new DropDownList
                                           {
                                               ID = "LayerNameDropDownList",
                                               CssClass = ComboBoxCssClass,
                                               ToolTip = GetTextFromResources("", "LayersAdmin_WMTS_LayerName_ToolTip", "Layer Name")
                                           };
            AddControlToEditView(m_layerNameDropDownList, new Label
            {
                Text = GetTextFromResources(m_layerNameLabel, "LayersAdmin_WMTS_LayerName", "Layer Name")
            });

            m_bufferTextBox = new TextBox
                                   {
                                       ID = "BufferTextBox",
                                       CssClass = TextBoxCssClass,
                                       ToolTip = GetTextFromResources("", "LayersAdmin_WMTS_Buffer_ToolTip", "Buffer")
                                   };
            AddControlToEditView(m_bufferTextBox, new Label
            {
                Text = GetTextFromResources(m_bufferLabel, "LayersAdmin_WMTS_Buffer", "Buffer")
            });

            // The request encoding list is filled in code with a fixed set of choices rather than
            // bound to a data source.
            m_requestEncodingDropDownList = new DropDownList
                                         {
                                             ID = "RequestEncodingDropDownList",
                                             CssClass = ComboBoxCssClass,
                                             ToolTip = GetTextFromResources("", "LayersAdmin_WMTS_RequestEncoding_ToolTip", "Request Encoding")
                                         };
            // Only two encodings are offered, and each item's display text equals its value.
            // RequestEncodingValue is not checked against this set.
            m_requestEncodingDropDownList.Items.Add(new ListItem("KVP", "KVP"));
            m_requestEncodingDropDownList.Items.Add(new ListItem("REST", "REST"));
            AddControlToEditView(m_requestEncodingDropDownList, new Label
            {
                Text = GetTextFromResources(m_requestEncodingLabel, "LayersAdmin_WMTS_RequestEncoding", "Request Encoding")
            });

            m_matrixSetDropDownList = new DropDownList
                                           {
                                               ID = "MatrixSetDropDownList",
                                               CssClass = ComboBoxCssClass,
                                               ToolTip =
                                                   GetTextFromResources("", "LayersAdmin_WMTS_MatrixSet_ToolTip", "MatrixSet")
                                           };
            AddControlToEditView(m_matrixSetDropDownList, new Label
            {
                Text = GetTextFromResources(m_matrixSetLabel, "LayersAdmin_WMTS_MatrixSet", "MatrixSet")
            });

            m_styleVDropDownList = new DropDownList
                                         {
                                             ID = "StyleVDropDownList",
                                             CssClass = ComboBoxCssClass,
                                             ToolTip = GetTextFromResources("", "LayersAdmin_WMTS_Style_ToolTip", "Style")
                                         };
            AddControlToEditView(m_styleVDropDownList, new Label
            {
                Text = GetTextFromResources(m_styleLabel, "LayersAdmin_WMTS_Style", "Style")
            });

            // The check box's Text comes from the label field, so no separate Label is passed. The
            // tooltip goes through InputAttributes so the title sits on the input element itself
            // rather than on any wrapping element.
            m_visibleCheckBox = new CheckBox
                                     {
                                         ID = "VisibleCheckBox",
                                         Text = GetTextFromResources(m_visibleLabel, "LayersAdmin_WMTS_Visible", "Visible"),
                                         TextAlign = TextAlign.Left
                                     };
            m_visibleCheckBox.InputAttributes.Add("title",
                                                  GetTextFromResources("", "LayersAdmin_WMTS_Visible_ToolTip", "Visible"));
            AddControlToEditView(m_visibleCheckBox, null);

            // Unlike the other tooltips, this one passes m_imageFormatLabel as the first argument
            // of GetTextFromResources.
            m_imageFormatDropDownList = new DropDownList
                                             {
                                                 ID = "ImageFormatDropDownList",
                                                 CssClass = ComboBoxCssClass,
                                                 ToolTip =
                                                     GetTextFromResources(m_imageFormatLabel, "LayersAdmin_WMTS_ImageFormat_ToolTip", "Image Format")
                                             };

            // DataBind must run after DataSource and both field names are set. Each bound item
            // must expose Key and Value members: Key becomes the shown text and Value the
            // submitted value.
            m_imageFormatDropDownList.DataSource = configReader.GetAllImageFormats();
            m_imageFormatDropDownList.DataTextField = "Key";
            m_imageFormatDropDownList.DataValueField = "Value";
            m_imageFormatDropDownList.DataBind();

            AddControlToEditView(m_imageFormatDropDownList,
                                 new Label
                                 {
                                     Text = GetTextFromResources(
                                         m_imageFormatLabel, "LayersAdmin_WMTS_ImageFormat", "Image Format")
                                 });

            m_formatSuffixTextBox = new TextBox
                                         {
                                             ID = "FormatSuffixTextBox",
                                             CssClass = TextBoxCssClass,
                                             ToolTip =
                                                 GetTextFromResources("", "LayersAdmin_WMTS_FormatSuffix_ToolTip", "Format Suffix")
                                         };
            AddControlToEditView(m_formatSuffixTextBox, new Label
            {
                Text = GetTextFromResources(m_formatSuffixLabel, "LayersAdmin_WMTS_FormatSuffix", "Format Suffix")
            });

            m_transitionEffectDropDownList = new DropDownList
                                                  {
                                                      ID = "TransitionEffectDropDownList",
                                                      CssClass = ComboBoxCssClass,
                                                      ToolTip =
                                                          GetTextFromResources("", "LayersAdmin_WMTS_TransitionEffect_ToolTip",
                                                                               "Transition Effect")
                                                  };

            // Bound the same way as the image formats. Without the DataBind call, the list would
            // render with no items.
            m_transitionEffectDropDownList.DataSource = configReader.GetAllTransitionEffects();
            m_transitionEffectDropDownList.DataTextField = "Key";
            m_transitionEffectDropDownList.DataValueField = "Value";
            m_transitionEffectDropDownList.DataBind();

            AddControlToEditView(m_transitionEffectDropDownList,
                                 new Label
                                 {
                                     Text = GetTextFromResources(
                                         m_transitionEffectLabel, "LayersAdmin_WMTS_TransitionEffect", "Transition Effect")
                                 });

            // The IDs "ImageCheckBox" and "IncludeInLayerTreeCheckBox" are unique only within this
            // control, because INamingContainer prefixes the child IDs with this control's ID.
            m_imageCheckBoxCheckBox = new CheckBox
                                       {
                                           ID = "ImageCheckBox",
                                           Text = GetTextFromResources(m_imageCheckBoxLabel, "LayersAdmin_WMTS_ImageCheckBox", "Show Image Checkbox"),
                                           TextAlign = TextAlign.Left
                                       };

            m_imageCheckBoxCheckBox.InputAttributes.Add("title",
                                                  GetTextFromResources("", "LayersAdmin_WMTS_ImageCheckBox_ToolTip", "Show Image Checkbox"));
            AddControlToEditView(m_imageCheckBoxCheckBox);

            m_includeInLayerTreeCheckBox = new CheckBox
                                               {
                                                   ID = "IncludeInLayerTreeCheckBox",
                                                   Text =
                                                       GetTextFromResources(
                                                           m_includeInLayerTreeLabel, "LayersAdmin_WMTS_IncludeInLayerTree", "Include in Layer Tree"),
                                                   TextAlign = TextAlign.Left
                                               };
            m_includeInLayerTreeCheckBox.InputAttributes.Add(
                "title", GetTextFromResources("", "LayersAdmin_WMTS_IncludeInLayerTree_ToolTip", "Include in Layer Tree"));
            AddControlToEditView(m_includeInLayerTreeCheckBox, null);

            m_projectionDropDownList = new DropDownList
                                            {
                                                ID = "ProjectionDropDownList",
                                                ToolTip =
                                                    GetTextFromResources("", "LayersAdmin_WMTS_Projection_ToolTip", "Projection")
                                            };
            // The projection list is bound like the other two lists, with Key as text and Value as
            // value. It is the only list here created without ComboBoxCssClass.
            m_projectionDropDownList.DataSource = configReader.GetAllProjections();
            m_projectionDropDownList.DataTextField = "Key";
            m_projectionDropDownList.DataValueField = "Value";
            m_projectionDropDownList.DataBind();

            AddControlToEditView(
                m_projectionDropDownList,
                new Label { Text = GetTextFromResources(m_projectionLabel, "LayersAdmin_WMTS_Projection", "Projection") });

            m_isBaseLayerCheckBox = new CheckBox
                                         {
                                             ID = "IsBaseLayerCheckBox",
                                             Text = GetTextFromResources(m_isBaseLayerLabel, "LayersAdmin_WMTS_IsBaseLayer", "IsBaseLayer"),
                                             TextAlign = TextAlign.Left
                                         };
            m_isBaseLayerCheckBox.InputAttributes.Add("title",
                                                      GetTextFromResources(
                                                          "", "LayersAdmin_WMTS_IsBaseLayer_ToolTip", "IsBaseLayer"));
            AddControlToEditView(m_isBaseLayerCheckBox, null);

            // The proxy check box has no InputAttributes title, unlike the earlier check boxes;
            // its text uses the LayersAdmin_XYZLayer resource keys.
            m_useProxyCheckBox = new CheckBox
            {
                ID = "UseProxyCheckBox",
                Text = GetTextFromResources(m_useProxyLabel, "LayersAdmin_XYZLayer_UseProxy", "Use Authenticated Proxy?"),
                TextAlign = TextAlign.Left
            };
            AddControlToEditView(m_useProxyCheckBox);

            // The proxy URL and user name text boxes have no tooltip set.
            m_proxyUrlTextBox = new TextBox
            {
                ID = "ProxyUrlTextBox",
                CssClass = TextBoxCssClass
            };
            AddControlToEditView(m_proxyUrlTextBox, new Label
            {
                Text = GetTextFromResources(m_proxyUrlLabel, "LayersAdmin_XYZLayer_ProxyUrl", "Proxy Url")
            });

            m_proxyUserNameTextBox = new TextBox
            {
                ID = "ProxyUserNameTextBox",
                CssClass = TextBoxCssClass,
            };
            AddControlToEditView(m_proxyUserNameTextBox, new Label
            {
                Text = GetTextFromResources(m_proxyUserNameLabel, "LayersAdmin_XYZLayer_ProxyUserName", "Proxy User Name")
            });

            // In Password mode, ASP.NET does not write the box's Text back into the rendered page,
            // so the field shows empty on every render.
            m_proxyPasswordTextBox = new TextBox
            {
                ID = "ProxyPasswordTextBox",
                CssClass = TextBoxCssClass,
                TextMode = TextBoxMode.Password,
            };
            AddControlToEditView(m_proxyPasswordTextBox, new Label
            {
                Text = GetTextFromResources(m_proxyPasswordLabel, "LayersAdmin_XYZLayer_ProxyPassword", "Proxy Password")
            });
        }
        #endregion
        #region public properties

        /// <summary>
        /// Gets or sets a value indicating whether the user needs to use an authenticated proxy to access this resource.
        /// </summary>
        public bool UseProxy
        {
            // Emitted by GetFieldValues as the useProxy literal, true or false.
            get { return m_useProxy; }
            set { m_useProxy = value; }
        }

        /// <summary>
        /// Gets or sets the proxy Url.
        /// </summary>
        public string ProxyUrl
        {
            // Emitted escaped and quoted as proxyUrl, whether or not UseProxy is set.
            get { return m_proxyUrl; }
            set { m_proxyUrl = value; }
        }

        /// <summary>
        /// Gets or sets the proxy login username.
        /// </summary>
        public string ProxyUserName
        {
            // Emitted as proxyUserName in the same way as ProxyUrl.
            get { return m_proxyUserName; }
            set { m_proxyUserName = value; }
        }

        /// <summary>
        /// Gets or sets the proxy login password.
        /// </summary>
        public string ProxyPassword
        {
            // GetFieldValues does not read this field; the getter is the only way the stored value
            // leaves this control.
            get { return m_proxyPassword; }
            set { m_proxyPassword = value; }
        }

        
        /// <summary>
        /// Gets or sets the apiKey.
        /// </summary>
        public string APIKey
        {
            // Emitted as apiKey after escaping. The label for its text box has no setter on this
            // control.
            get { return m_apiKeyValue; }
            set { m_apiKeyValue = value; }
        }

        /// <summary>
        /// Gets or sets the apiKeyParam.
        /// </summary>
        public string APIKeyParam
        {
            // Emitted as apiKeyParam. It holds the request parameter name, kept separate from the
            // key value in APIKey.
            get { return m_apiKeyParamValue; }
            set { m_apiKeyParamValue = value; }
        }

        
        /// <summary>
        /// Gets or sets the url value.
        /// </summary>
        /// <value>The url value.</value>
        public string[] UrlValue
        {
            // The array reference is stored as given, not copied, so later changes to the caller's
            // array show up in the next GetConfig output.
            get { return m_urlValue; }
            set { m_urlValue = value; }
        }

        /// <summary>
        /// Gets or sets the copyright value.
        /// </summary>
        /// <value>The copyright value.</value>
        public string CopyrightValue
        {
            get { return m_copyrightValue; }
            set { m_copyrightValue = value; }
        }

        /// <summary>
        /// Gets or sets the buffer value.
        /// </summary>
        /// <value>The buffer value.</value>
        public int BufferValue
        {
            // Emitted through GetJsonInt, so only whole numbers can be stored.
            get { return m_bufferValue; }
            set { m_bufferValue = value; }
        }

        /// <summary>
        /// Gets or sets the layer name value.
        /// </summary>
        /// <value>The layer name value.</value>
        public string LayerNameValue
        {
            // Emitted as layerName. The LayerNameDropDownList that lets the user choose a layer
            // starts with no items.
            get { return m_layerNameValue; }
            set { m_layerNameValue = value; }
        }

        /// <summary>
        /// Gets or sets the request encoding value.
        /// </summary>
        /// <value>The request encoding value.</value>
        public string RequestEncodingValue
        {
            get
            {
                // Any string is accepted here, although the drop-down list only offers KVP and
                // REST.
                return m_requestEncodingValue;
            }
            set
            {
                m_requestEncodingValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the matrix set value.
        /// </summary>
        /// <value>The matrix set value.</value>
        public string MatrixSetValue
        {
            // Emitted as matrixSet. Like the layer name, its drop-down list is built empty.
            get { return m_matrixSetValue; }
            set { m_matrixSetValue = value; }
        }

        /// <summary>
        /// Gets or sets the style value.
        /// </summary>
        /// <value>The style value.</value>
        public string StyleValue
        {
            // Emitted as style. The matching drop-down list uses the ID StyleVDropDownList.
            get { return m_styleValue; }
            set { m_styleValue = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [visible value].
        /// </summary>
        /// <value><c>true</c> if [visible value]; otherwise, <c>false</c>.</value>
        public bool VisibleValue
        {
            // Emitted as the bare literal visible: true or visible: false.
            get { return m_visibleValue; }
            set { m_visibleValue = value; }
        }

        /// <summary>
        /// Gets or sets the image format value.
        /// </summary>
        /// <value>The image format value.</value>
        public int ImageFormatIDValue
        {
            // A numeric ID emitted through GetJsonInt. The image format list binds its item values
            // from the data source's Value member.
            get { return m_imageFormatIDValue; }
            set { m_imageFormatIDValue = value; }
        }

        /// <summary>
        /// Gets or sets the format suffix value.
        /// </summary>
        /// <value>The format suffix value.</value>
        public string FormatSuffixValue
        {
            // Emitted quoted as formatSuffix, without the extra script escaping used for URLs.
            get { return m_formatSuffixValue; }
            set { m_formatSuffixValue = value; }
        }

        /// <summary>
        /// Gets or sets the transition effect value.
        /// </summary>
        /// <value>The transition effect value.</value>
        public int TransitionEffectIDValue
        {
            // A numeric ID emitted as transitionEffectID. The default 0 is sent if it is never
            // set.
            get { return m_transitionEffectIDValue; }
            set { m_transitionEffectIDValue = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [image check box value].
        /// </summary>
        /// <value><c>true</c> if [image check box value]; otherwise, <c>false</c>.</value>
        public bool ImageCheckBoxValue
        {
            // Emitted as imageCheckBox, a lowercase boolean literal.
            get { return m_imageCheckBoxValue; }
            set { m_imageCheckBoxValue = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [include in layer tree value].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include in layer tree value]; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeInLayerTreeValue
        {
            // Emitted as includeInLayerTree, a lowercase boolean literal.
            get { return m_includeInLayerTreeValue; }
            set { m_includeInLayerTreeValue = value; }
        }

        /// <summary>
        /// Gets or sets the projection ID value.
        /// </summary>
        /// <value>The projection ID value.</value>
        public int ProjectionIDValue
        {
            // A numeric ID emitted as projectionID. The projection list is bound from
            // GetAllProjections.
            get { return m_projectionIDValue; }
            set { m_projectionIDValue = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is base layer value].
        /// </summary>
        /// <value><c>true</c> if [is base layer value]; otherwise, <c>false</c>.</value>
        public bool IsBaseLayerValue
        {
            // Emitted as isBaseLayer, a lowercase boolean literal.
            get { return m_isBaseLayerValue; }
            set { m_isBaseLayerValue = value; }
        }

        /// <summary>
        /// Gets or sets the capabilities data as Json.
        /// </summary>
        public string SerialisedCapabilities
        {
            // Must hold text that is already a valid script literal, because GetFieldValues
            // inserts it without quoting or escaping.
            get { return m_serialisedCapabilities; }
            set { m_serialisedCapabilities = value; }
        }

        /// <summary>
        /// Gets or sets the name label text.
        /// </summary>
        /// <value>The name label text.</value>
        public string NameLabelText
        {
            // Passed as the first argument of GetTextFromResources for the name label; the tooltip
            // ignores it.
            get { return m_nameLabel; }
            set { m_nameLabel = value; }
        }

        /// <summary>
        /// Gets or sets the getFromCapabilities button text.
        /// </summary>
        /// <value>The getFromCapabilities button text.</value>
        public string GetFromCapabilitiesButtonText
        {
            // Passed as the first argument of GetTextFromResources for the button's inner text,
            // with "Get info from capabilities" as the default.
            get { return m_getFromCapabilitiesButtonText; }
            set { m_getFromCapabilitiesButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the URL label text.
        /// </summary>
        /// <value>The URL label text.</value>
        public string UrlLabel
        {
            // Passed to GetTextFromResources for the URL label text. Unlike the other label
            // properties, its name has no Text suffix.
            get { return m_urlLabel; }
            set { m_urlLabel = value; }
        }

        /// <summary>
        /// Gets or sets the copyright label text.
        /// </summary>
        /// <value>The copyright label text.</value>
        public string CopyrightLabelText
        {
            get { return m_copyrightLabel; }
            set { m_copyrightLabel = value; }
        }

        /// <summary>
        /// Gets or sets the buffer label text.
        /// </summary>
        /// <value>The buffer label text.</value>
        public string BufferLabelText
        {
            get { return m_bufferLabel; }
            set { m_bufferLabel = value; }
        }

        /// <summary>
        /// Gets or sets the layer name label text.
        /// </summary>
        /// <value>The layer name label text.</value>
        public string LayerNameLabelText
        {
            get { return m_layerNameLabel; }
            set { m_layerNameLabel = value; }
        }

        /// <summary>
        /// Gets or sets the request encoding label text.
        /// </summary>
        /// <value>The request encoding label text.</value>
        public string RequestEncodingLabelText
        {
            // Used for the request encoding Label text.
            get { return m_requestEncodingLabel; }
            set { m_requestEncodingLabel = value; }
        }

        /// <summary>
        /// Gets or sets the matrix set label text.
        /// </summary>
        /// <value>The matrix set label text.</value>
        public string MatrixSetLabelText
        {
            get { return m_matrixSetLabel; }
            set { m_matrixSetLabel = value; }
        }

        /// <summary>
        /// Gets or sets the style label text.
        /// </summary>
        /// <value>The style label text.</value>
        public string StyleLabelText
        {
            get { return m_styleLabel; }
            set { m_styleLabel = value; }
        }

        /// <summary>
        /// Gets or sets the visible label text.
        /// </summary>
        /// <value>The visible label text.</value>
        public string VisibleLabelText
        {
            // Used as the Visible check box's Text, since check boxes carry their label text
            // themselves.
            get { return m_visibleLabel; }
            set { m_visibleLabel = value; }
        }

        /// <summary>
        /// Gets or sets the image format label text.
        /// </summary>
        /// <value>The image format label text.</value>
        public string ImageFormatLabelText
        {
            // Used for both the image format Label and that list's tooltip.
            get { return m_imageFormatLabel; }
            set { m_imageFormatLabel = value; }
        }

        /// <summary>
        /// Gets or sets the format suffix label text.
        /// </summary>
        /// <value>The format suffix label text.</value>
        public string FormatSuffixLabelText
        {
            get { return m_formatSuffixLabel; }
            set { m_formatSuffixLabel = value; }
        }

        /// <summary>
        /// Gets or sets the transition effect label text.
        /// </summary>
        /// <value>The transition effect label text.</value>
        public string TransitionEffectLabelText
        {
            get { return m_transitionEffectLabel; }
            set { m_transitionEffectLabel = value; }
        }

        /// <summary>
        /// Gets or sets the image check box label text.
        /// </summary>
        /// <value>The image check box label text.</value>
        public string ImageCheckBoxLabelText
        {
            // Used as the image check box's Text.
            get { return m_imageCheckBoxLabel; }
            set { m_imageCheckBoxLabel = value; }
        }

        /// <summary>
        /// Gets or sets the include in layer tree label text.
        /// </summary>
        /// <value>The include in layer tree label text.</value>
        public string IncludeInLayerTreeLabelText
        {
            get { return m_includeInLayerTreeLabel; }
            set { m_includeInLayerTreeLabel = value; }
        }

        /// <summary>
        /// Gets or sets the projection label text.
        /// </summary>
        /// <value>The projection label text.</value>
        public string ProjectionLabelText
        {
            get { return m_projectionLabel; }
            set { m_projectionLabel = value; }
        }

        /// <summary>
        /// Gets or sets the is base layer label text.
        /// </summary>
        /// <value>The is base layer label text.</value>
        public string IsBaseLayerLabelText
        {
            // Used as the base layer check box's Text, with "IsBaseLayer" as the default.
            get { return m_isBaseLayerLabel; }
            set { m_isBaseLayerLabel = value; }
        }
        #endregion
    }
}
