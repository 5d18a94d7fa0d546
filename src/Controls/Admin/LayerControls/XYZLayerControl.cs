/*
 * Builds the admin edit form for a regular tile cache (XYZ) map layer and serializes that layer's
 * settings for the browser. The constructor names the client-side class and registers its two
 * embedded scripts. CreateChildControls lays out the fields in display order through
 * AddControlToEditView, filling two drop-downs from the configuration connector. GetConfig appends
 * the key:value fragments built by GetFieldValues to the base configuration. Those fragments come
 * from the backing fields that the public properties set, not from the child controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;

namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
    /// <summary>
    /// A server control with no persisted child markup, usable from the designer toolbox; it is its
    /// own naming container, so child IDs such as NameTextBox are made unique on the page.
    /// </summary>
    [ToolboxData("<{0}:XYZLayerControl runat=server></{0}:XYZLayerControl>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public sealed class XYZLayerControl : EditableControlBase, INamingContainer
    {
        public XYZLayerControl()
        {
            // Name of the client-side class for this control.
            ControlClass = "Talbenor.UI.Admin.ManageLayers.XYZLayerControl";
            // LayerControlBase.js is registered before XYZLayerControl.js; each key maps to an
            // embedded resource name in this assembly.
            ControlScriptCollection.Add("LayerControlBase.js",
                "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            ControlScriptCollection.Add("XYZLayerControl.js",
                "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.XYZLayerControl.js");
        }

        #region control fields

        private TextBox m_nameTextBox;
        private CheckBox m_showImageCheckBox;
        private CheckBox m_visibleCheckBox;
        private DropDownList m_projectionDropDownList;
        private TextBox m_copyrightTextBox;
        private TextBox m_tileHeightTextBox;
        /// <summary>
        /// The 256 default passes the greater-than-zero test in GetFieldValues, so tileHeight:256
        /// is emitted unless a caller sets zero or less.
        /// </summary>
        private int m_tileHeightValue = 256;
        private TextBox m_tileWidthTextBox;
        private int m_tileWidthValue = 256;
        private DropDownList m_transitionEffectDropDownList;

        /// <summary>
        /// Left null or set to an empty array, no urls key is written to the configuration at all.
        /// </summary>
        private string[] m_urlValue;
        private bool m_showImageCheckBoxValue;
        private bool m_visibleValue;
        private string m_projectionValue;
        private string m_copyrightValue;
        private string m_transitionEffectValue;

        /// <summary>
        /// Each label string goes as the first argument to GetTextFromResources, together with a
        /// resource key and the default text for that field.
        /// </summary>
        private string m_nameLabel;
        private string m_urlLabel;
        private string m_showImageCheckBoxLabel;
        private string m_visibleLabel;
        private string m_projectionLabel;
        private string m_copyrightLabel;
        private string m_tileHeightLabel;
        private string m_tileWidthLabel;
        private string m_transitionEffectLabel;

        private string m_useProxyLabel;
        private CheckBox m_useProxyCheckBox;
        private string m_proxyUrlLabel;
        private TextBox m_proxyUrlTextBox;
        private string m_proxyUserNameLabel;
        private TextBox m_proxyUserNameTextBox;
        private string m_proxyPasswordLabel;
        private TextBox m_proxyPasswordTextBox;

        private bool m_useProxy;
        private string m_proxyUrl;
        private string m_proxyUserName;
        /// <summary>
        /// This password is kept on the server side of the control; GetFieldValues always writes an
        /// empty proxyPassword instead of it.
        /// </summary>
        private string m_proxyPassword;

        #endregion

        #region properties

        public bool UseProxy
        {
            get { return m_useProxy; }
            set { m_useProxy = value; }
        }

        public string ProxyUrl
        {
            get { return m_proxyUrl; }
            set { m_proxyUrl = value; }
        }

        public string ProxyUserName
        {
            get { return m_proxyUserName; }
            set { m_proxyUserName = value; }
        }

        public string ProxyPassword
        {
            get { return m_proxyPassword; }
            set { m_proxyPassword = value; }
        }

        public string[] UrlValue
        {
            get { return m_urlValue; }
            set { m_urlValue = value; }
        }

        public bool ShowImageCheckBoxValue
        {
            get { return m_showImageCheckBoxValue; }
            set { m_showImageCheckBoxValue = value; }
        }

        public bool VisibleValue
        {
            get { return m_visibleValue; }
            set { m_visibleValue = value; }
        }

        public string ProjectionValue
        {
            get { return m_projectionValue; }
            set { m_projectionValue = value; }
        }

        public string CopyrightValue
        {
            get { return m_copyrightValue; }
            set { m_copyrightValue = value; }
        }

        /// <summary>
        /// Zero or a negative value drops the tileHeight key from the configuration.
        /// </summary>
        public int TileHeightValue
        {
            get { return m_tileHeightValue; }
            set { m_tileHeightValue = value; }
        }

        /// <summary>
        /// Same rule as TileHeightValue: only values above zero produce a tileWidth key.
        /// </summary>
        public int TileWidthValue
        {
            get { return m_tileWidthValue; }
            set { m_tileWidthValue = value; }
        }

        public string TransitionEffectValue
        {
            get { return m_transitionEffectValue; }
            set { m_transitionEffectValue = value; }
        }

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

        public string TransitionEffectLabel
        {
            get { return m_transitionEffectLabel; }
            set { m_transitionEffectLabel = value; }
        }

        public string ShowImageCheckBoxLabel
        {
            get { return m_showImageCheckBoxLabel; }
            set { m_showImageCheckBoxLabel = value; }
        }

        public string VisibleLabel
        {
            get { return m_visibleLabel; }
            set { m_visibleLabel = value; }
        }

        public string CopyrightLabel
        {
            get { return m_copyrightLabel; }
            set { m_copyrightLabel = value; }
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

        public string ProjectionLabel
        {
            get { return m_projectionLabel; }
            set { m_projectionLabel = value; }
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

        #endregion

        #region public methods

        /// <summary>
        /// Joins the base configuration and this layer's fragments with commas, e.g. base text,
        /// then visible:true,showImageCheckBox:false,nameValue:... in the order GetFieldValues adds
        /// them.
        /// </summary>
        public override string GetConfig()
        {
            var fieldValues = GetFieldValues();

            return $"{base.GetConfig()},{string.Join(",", fieldValues.ToArray())}";
        }

        #endregion

        #region protected and private methods

        /// <summary>
        /// Builds the type caption shown beside the layer, an empty first argument to
        /// GetTextFromResources, the XYZ type resource key and "Regular Tile Cache" as the default
        /// text.
        /// </summary>
        protected override string GetControlTypeSpan()
        {
            return
                $@"<span class=""adminLayerType""> - {GetTextFromResources("", "LayersAdmin_Layer_Type_XYZ", "Regular Tile Cache")}</span>";
        }

        private List<string> GetFieldValues()
        {
            var fieldValues = new List<string>();
            // bool.ToString gives "True" or "False"; lowercasing turns it into the script literal
            // true or false.
            fieldValues.Add($"visible:{m_visibleValue.ToString().ToLower()}");
            fieldValues.Add($"showImageCheckBox:{m_showImageCheckBoxValue.ToString().ToLower()}");
            fieldValues.Add($"nameValue:{GetJsonString(EscapeInvalidJavascriptChars(NameValue))}");

            // Each URL is escaped, quoted and followed by a comma, then TrimEnd removes the last
            // comma. Two URLs a and b give urls: [a,b], each quoted, and a single URL gives a
            // one-element list.
            if (m_urlValue != null && m_urlValue.Length > 0)
            {
                var url = "urls: [";
                foreach (var value in m_urlValue)
                {
                    url += $"{GetJsonString(EscapeInvalidJavascriptChars(value))},";
                }
                url = url.TrimEnd(',');
                url += "]";
                fieldValues.Add(url);
            }

            // A null or empty projection omits the key. Otherwise the value is written inside
            // single quotes as it stands, without GetJsonString.
            if (!string.IsNullOrEmpty(m_projectionValue))
            {
                fieldValues.Add($"projection: '{m_projectionValue}'");
            }

            fieldValues.Add($"copyright:{GetJsonString(EscapeInvalidJavascriptChars(m_copyrightValue))}");

            // With the default of 256 this adds tileHeight:256, a bare number without quotes.
            if (m_tileHeightValue > 0)
            {
                fieldValues.Add($"tileHeight:{m_tileHeightValue}");
            }

            if (m_tileWidthValue > 0)
            {
                fieldValues.Add($"tileWidth:{m_tileWidthValue}");
            }

            // Like projection, a non-empty effect is written inside single quotes as it stands.
            if (!string.IsNullOrEmpty(m_transitionEffectValue))
            {
                fieldValues.Add($"transitionEffect: '{m_transitionEffectValue}'");
            }

            // proxy settings
            fieldValues.Add($"useProxy:{m_useProxy.ToString().ToLower()}");
            // The proxy URL and user name go through the same escaping and quoting as the other
            // free-text fields.
            fieldValues.Add($"proxyUrl:{GetJsonString(EscapeInvalidJavascriptChars(m_proxyUrl))}");
            fieldValues.Add($"proxyUserName:{GetJsonString(EscapeInvalidJavascriptChars(m_proxyUserName))}");
            // The stored password never goes to the browser; an empty one sent back keeps it.
            fieldValues.Add($"proxyPassword:{GetJsonString(string.Empty)}");

            return fieldValues;
        }

        /// <summary>
        /// The base controls are created first, then each field in the order it should appear on
        /// the form. The control fields are assigned here, so they are null until this method has
        /// run.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // One connector supplies the choices for both the projection and the transition effect
            // drop-downs.
            IDBConfigReader configConnector = Utilities.GetConfigConnector();

            //name
            m_nameTextBox = new TextBox { ID = "NameTextBox", CssClass = TextBoxCssClass };
            var nameTextLabel = new Label
            {
                Text = GetTextFromResources(m_nameLabel, "LayersAdmin_XYZLayer_Name", "Name")
            };
            // Each call adds the control together with its caption label to the edit view.
            AddControlToEditView(m_nameTextBox, nameTextLabel);

            //url
            var container = new HtmlGenericControl("div") { ID = "AddUrlsContainer" };
            // The container gets the same adminFormField class as a form row but holds no inputs
            // of its own here.
            container.Attributes.Add("class", "adminFormField");

            var urlLabel = new Label
            {
                Text = GetTextFromResources(m_urlLabel, "LayersAdmin_XYZLayer_URL", "URL")
            };
            // The URL container is added with no caption label.
            AddControlToEditView(container, null);

            //show image checkbox
            m_showImageCheckBox = new CheckBox
            {
                ID = "ShowImageCheckBox",
                Text =
                    GetTextFromResources(m_showImageCheckBoxLabel, "LayersAdmin_XYZLayer_ShowImageCheckBox",
                        "Show Image Checkbox"),
                TextAlign = TextAlign.Left
            };
            AddControlToEditView(m_showImageCheckBox);

            //visible
            m_visibleCheckBox = new CheckBox
            {
                ID = "VisibleCheckBox",
                Text = GetTextFromResources(m_visibleLabel, "LayersAdmin_XYZLayer_Visible", "Visible"),
                TextAlign = TextAlign.Left
            };
            AddControlToEditView(m_visibleCheckBox);

            //get projection
            m_projectionDropDownList = new DropDownList { ID = "ProjectionDropDownList", CssClass = ComboBoxCssClass };
            // The projection items are bound with Key as the shown text and Value as the submitted
            // value. DataBind comes after both field names are set, so each item uses them.
            m_projectionDropDownList.DataSource = configConnector.GetAllProjections();
            m_projectionDropDownList.DataTextField = "Key";
            m_projectionDropDownList.DataValueField = "Value";
            m_projectionDropDownList.DataBind();
            AddControlToEditView(m_projectionDropDownList, new Label
            {
                Text = GetTextFromResources(m_projectionLabel, "LayersAdmin_XYZLayer_Projection", "Projection")
            });

            //copyright
            m_copyrightTextBox = new TextBox
            {
                ID = "CopyrightTextBox",
                CssClass = TextBoxCssClass
            };
            AddControlToEditView(m_copyrightTextBox, new Label
            {
                Text = GetTextFromResources(m_copyrightLabel, "LayersAdmin_XYZLayer_Copyright", "Copyright")
            });

            //get tilewidth
            m_tileWidthTextBox = new TextBox
            {
                ID = "TileWidthTextBox",
                CssClass = TextBoxCssClass
            };
            // The form shows tile width before tile height, while the configuration emits
            // tileHeight before tileWidth.
            AddControlToEditView(m_tileWidthTextBox, new Label
            {
                Text = GetTextFromResources(m_tileWidthLabel, "LayersAdmin_XYZLayer_TileWidth", "Tile Width")
            });

            //get tilehieght
            m_tileHeightTextBox = new TextBox
            {
                ID = "TileHeightTextBox",
                CssClass = TextBoxCssClass
            };
            AddControlToEditView(m_tileHeightTextBox, new Label
            {
                Text = GetTextFromResources(m_tileHeightLabel, "LayersAdmin_XYZLayer_TileHeight",
                    "Tile Height")
            });

            //get TransitionEffect
            m_transitionEffectDropDownList = new DropDownList { ID = "TransitionEffectDropDownList", CssClass = ComboBoxCssClass};
            // Bound the same way as the projections, Key as text and Value as value, from the
            // connector's transition effect list.
            m_transitionEffectDropDownList.DataSource = configConnector.GetAllTransitionEffects();
            m_transitionEffectDropDownList.DataTextField = "Key";
            m_transitionEffectDropDownList.DataValueField = "Value";
            m_transitionEffectDropDownList.DataBind();
            AddControlToEditView(m_transitionEffectDropDownList, new Label
            {
                Text = GetTextFromResources(m_transitionEffectLabel, "LayersAdmin_XYZLayer_TransitionEffect",
                    "Transition Effect")
            });

            //use proxy checkbox
            m_useProxyCheckBox = new CheckBox
            {
                ID = "UseProxyCheckBox",
                Text = GetTextFromResources(m_useProxyLabel, "LayersAdmin_XYZLayer_UseProxy",
                    "Use Authenticated Proxy?"),
                TextAlign = TextAlign.Left
            };
            // Checkbox caption with the label text on its left, like the other checkboxes on this
            // form.
            AddControlToEditView(m_useProxyCheckBox);

            //proxy url
            m_proxyUrlTextBox = new TextBox
            {
                ID = "ProxyUrlTextBox",
                CssClass = TextBoxCssClass
            };
            // Free-text field for the proxy address, captioned from resources with "Proxy Url" as
            // the default.
            AddControlToEditView(m_proxyUrlTextBox, new Label
            {
                Text = GetTextFromResources(m_proxyUrlLabel, "LayersAdmin_XYZLayer_ProxyUrl", "Proxy Url")
            });

            //proxy user name
            m_proxyUserNameTextBox = new TextBox
            {
                ID = "ProxyUserNameTextBox",
                CssClass = TextBoxCssClass
            };
            AddControlToEditView(m_proxyUserNameTextBox, new Label
            {
                Text = GetTextFromResources(m_proxyUserNameLabel, "LayersAdmin_XYZLayer_ProxyUserName",
                    "Proxy User Name")
            });

            //proxy password
            m_proxyPasswordTextBox = new TextBox
            {
                ID = "ProxyPasswordTextBox",
                CssClass = TextBoxCssClass,
                TextMode = TextBoxMode.Password
            };
            // In password mode ASP.NET does not write the Text back into the rendered input, so
            // the box is shown empty each time the form is rendered.
            AddControlToEditView(m_proxyPasswordTextBox, new Label
            {
                Text = GetTextFromResources(m_proxyPasswordLabel, "LayersAdmin_XYZLayer_ProxyPassword",
                    "Proxy Password")
            });
        }

        #endregion

        /// <summary>
        /// Layer type identifier for this control, returned as the fixed string XYZOverlays.
        /// </summary>
        protected override string GetLayerType()
        {
            return "XYZOverlays";
        }
    }
}
