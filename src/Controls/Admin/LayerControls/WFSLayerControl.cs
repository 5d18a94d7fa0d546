/*
 * Builds the admin edit form for a WFS map layer and turns its settings into a comma-separated
 * config fragment for client script. The constructor registers two embedded scripts and the client
 * class name. CreateChildControls builds the text boxes, check boxes, a details button and three
 * drop-downs filled from the configuration connector, taking captions from the label properties.
 * GetConfig appends the fragments from GetFieldValues to the base config, and GetFieldValues reads
 * only the backing fields behind the value properties. Label properties are read only while the
 * child controls are built, so they must be set before that happens.
 */
using Talbenor.Web.UI.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Utils = Talbenor.Configuration.Util.Utilities;

namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
    /// <summary>
    /// These attributes make nested markup parse as child controls rather than as property values
    /// and keep child controls out of persisted markup. ToolboxData gives the tag the designer
    /// inserts. INamingContainer prefixes the child IDs below, such as NameTextBox, with this
    /// control's ID, so two instances on one page do not clash.
    /// </summary>
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    [ToolboxData("<{0}:WFSLayerControl runat=server></{0}:WFSLayerControl>")]
    [ToolboxItem(true)]
    public sealed class WFSLayerControl : EditableControlBase, INamingContainer
    {
        /// <summary>
        /// Built in CreateChildControls; they stay null until the control tree is created.
        /// </summary>
        private TextBox m_nameTextBox;
        private HtmlGenericControl m_getDetailsButton;

        /// <summary>
        /// Editor controls created in CreateChildControls, one for each setting; nothing in this
        /// class reads their posted values back.
        /// </summary>
        private TextBox m_copyrightTextBox;
        private TextBox m_versionTextBox;
        private CheckBox m_isBaseLayerCheckBox;
        private CheckBox m_includeInLayerTreeCheckBox;
        private CheckBox m_visibleCheckBox;
        private DropDownList m_projectionDropDownList;
        private DropDownList m_transitionEffectDropDownList;
        private CheckBox m_imageCheckbox;
        private TextBox m_geometryNameTextBox;
        private TextBox m_featurePrefixTextBox;
        private TextBox m_featureNamespaceTextBox;
        private TextBox m_maxFeaturesTextBox;
        private CheckBox m_getSchemaDataCheckBox;
        private DropDownList m_mapStyleIDDropDownList;
        private TextBox m_layerNameTextBox;
        private CheckBox m_isServerCheckBox;
        /// <summary>
        /// Service URLs written as the urls array; when null or empty the urls entry is left out of
        /// the config entirely.
        /// </summary>
        private string[] m_urlValue;
        private string m_copyrightValue;
        private string m_versionValue;
        private bool m_isBaseLayerValue;
        private bool m_includeInLayerTreeValue;
        private bool m_visibleValue;
        private string m_projectionValue;
        private string m_transitionEffectValue;
        private bool m_imageCheckboxValue;
        private string m_geometryNameValue;
        private string m_featurePrefixValue;
        private string m_featureNamespaceValue;
        /// <summary>
        /// Written as maxFeatures only when greater than zero, so the default of 0 or any negative
        /// value drops the entry.
        /// </summary>
        private int m_maxFeaturesValue;
        private bool m_getSchemaDataValue;
        /// <summary>
        /// Backs the MapStyleValue property; written as mapStyleID only when greater than zero.
        /// </summary>
        private int m_mapStyleIDValue;
        private string m_layerNameValue;
        private bool m_isServerValue;

        /// <summary>
        /// Caption overrides passed as the first argument to GetTextFromResources when the matching
        /// control is built; later changes have no effect once the controls exist.
        /// </summary>
        private string m_nameLabel;
        private string m_urlLabel;
        private string m_copyrightLabel;
        private string m_versionLabel;
        private string m_isBaseLayerLabel;
        private string m_includeInLayerTreeLabel;
        private string m_visibleLabel;
        private string m_projectionLabel;
        private string m_transitionEffectLabel;
        private string m_imageCheckboxLabel;
        private string m_geometryNameLabel;
        private string m_featurePrefixLabel;
        private string m_featureNamespaceLabel;
        private string m_maxFeaturesLabel;
        private string m_getSchemaDataLabel;
        private string m_mapStyleIDLabel;
        private string m_layerNameLabel;
        private string m_isServerLabel;

        //constructor for an editable control
        public WFSLayerControl() : base()
        {
            // The base-layer script is added before the WFS-specific one, each keyed by a short
            // file name and mapped to an embedded resource path.
            this.ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            // Client-side class name for this control, set between the two script registrations.
            this.ControlClass = "Talbenor.UI.Admin.ManageLayers.WFSLayerControl";
            this.ControlScriptCollection.Add("WFSLayerControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.WFSLayerControl.js");
        }

        /// <summary>
        /// Result is the base config, a comma, then every field fragment joined by commas, for
        /// example
        /// "&lt;base&gt;,isBaseLayer:false,includeInLayerTree:true,…,layerName:&lt;json&gt;".
        /// </summary>
        public override string GetConfig()
        {
            List<string> fields = this.GetFieldValues();
            // The fragments use unquoted keys, so the result is JavaScript object-literal text
            // rather than strict JSON.
            return string.Format("{0},{1}", base.GetConfig(), string.Join(",", fields.ToArray()));
        }

        protected override string GetControlTypeSpan()
        {
            // Caption shown next to the layer in the admin list; the resource key is looked up
            // with "WFS" as the fallback text.
            return string.Format("<span class=\"adminLayerType\"> - {0}</span>",
                this.GetTextFromResources("", "LayersAdmin_Layer_Type_WFS", "WFS"));
        }

        /// <summary>
        /// Builds one "key:value" fragment per setting in a fixed order: six booleans, escaped
        /// strings, the urls array, then the optional drop-down and numeric entries, and finally
        /// layerName. Optional entries are omitted rather than written as empty values.
        /// </summary>
        private List<string> GetFieldValues()
        {
            List<string> fields = new List<string>();

            //include booleans
            fields.Add(string.Format("isBaseLayer:{0}", this.m_isBaseLayerValue.ToString().ToLower()));
            // bool.ToString yields "True" or "False"; lowering it gives the JavaScript literals
            // true and false.
            fields.Add(string.Format("includeInLayerTree:{0}", this.m_includeInLayerTreeValue.ToString().ToLower()));
            fields.Add(string.Format("imageCheckbox:{0}", this.m_imageCheckboxValue.ToString().ToLower()));
            fields.Add(string.Format("getSchemaData: {0}", this.m_getSchemaDataValue.ToString().ToLower()));
            fields.Add(string.Format("visible:{0}", this.m_visibleValue.ToString().ToLower()));
            fields.Add(string.Format("isServer:{0}", this.m_isServerValue.ToString().ToLower()));

            // Free-text values pass through EscapeInvalidJavascriptChars first and then
            // GetJsonString, so each is written in the form GetJsonString produces.
            fields.Add(string.Format("geometryName:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.m_geometryNameValue))));
            fields.Add(string.Format("featurePrefix:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.m_featurePrefixValue))));
            fields.Add(string.Format("featureNamespace:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.m_featureNamespaceValue))));
            // NameValue comes from the base class rather than from a field declared here.
            fields.Add(string.Format("nameValue:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.NameValue))));
            // A null or zero-length array skips the whole block, so no urls key appears at all.
            if(this.m_urlValue != null && this.m_urlValue.Length> 0)
            {
                string urls = "urls: [";
                foreach(string url in this.m_urlValue)
                {
                    // Each URL gets the same escape-then-GetJsonString treatment as the other text
                    // fields, followed by a comma.
                    urls += this.GetJsonString(this.EscapeInvalidJavascriptChars(url)) + ",";
                }
                // Removes the comma after the last entry; with two URLs a and b the text becomes
                // "urls: [" + A + "," + B + "]", where A and B are the converted strings.
                urls = urls.TrimEnd(',');
                urls += "]";
                fields.Add(urls);
            }
            fields.Add(string.Format("copyright:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.m_copyrightValue))));
            fields.Add(string.Format("version:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.m_versionValue))));

            //add drop down values
            if(!string.IsNullOrEmpty(this.m_projectionValue))
            {
                // Projection is written inside single quotes exactly as stored, and only when it
                // is neither null nor empty.
                fields.Add(string.Format("projection: '{0}'", this.m_projectionValue));
            }
            if(!string.IsNullOrEmpty(this.m_transitionEffectValue))
            {
                // Same rule as projection: the transition effect value is quoted with single
                // quotes and left out when null or empty.
                fields.Add(string.Format("transitionEffectID:'{0}'", this.m_transitionEffectValue));
            }

            // A maximum of 50 gives "maxFeatures: 50"; 0 adds nothing.
            if(this.m_maxFeaturesValue > 0)
            {
                fields.Add(string.Format("maxFeatures: {0}", this.m_maxFeaturesValue));
            }

            // A style ID of 3 gives "mapStyleID: 3"; 0 adds nothing.
            if(this.m_mapStyleIDValue > 0)
            {
                fields.Add(string.Format("mapStyleID: {0}", this.m_mapStyleIDValue));
            }


            // Layer name is added after all the optional entries, so it is always the last
            // fragment.
            fields.Add(string.Format("layerName: {0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.m_layerNameValue))));

            return fields;

        }

        /// <summary>
        /// Builds the edit view in a fixed top-to-bottom order; the order of the
        /// AddControlToEditView calls is the order the fields are added to the view.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base controls are created first, so the fields below are added after whatever
            // the base places in the edit view.
            base.CreateChildControls();

            // One connector supplies the projection, transition effect and map style lists bound
            // below.
            Talbenor.Configuration.Connectors.IDBConfigReader configConnector = Talbenor.Configuration.Util.Utilities.GetConfigConnector();

            // Each text box gets a fixed ID under this naming container, so the client script can
            // locate it.
            this.m_nameTextBox = new TextBox
            {
                ID = "NameTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WFSLayer_Name_ToolTip", "Name")
            };
            // Fields with a caption are added with a separate Label; check boxes below carry their
            // caption in Text and are added without one.
            this.AddControlToEditView(m_nameTextBox, new Label
            {
                Text = GetTextFromResources(this.m_nameLabel, "LayersAdmin_WFSLayer_Name", "Name")
            });


            // Empty div with its own ID and CSS class, added with a null label; nothing in this
            // class fills it.
            HtmlGenericControl addUrlsContainer = new HtmlGenericControl("div")
            {
                ID = "AddUrlsContainer"
            };
            addUrlsContainer.Attributes.Add("class", "adminFormField");

            Label urlLabel = new Label
            {
                Text = GetTextFromResources(this.m_urlLabel, "LayersAdmin_WFSLayer_URL", "URL")
            };

            this.AddControlToEditView(addUrlsContainer, null);

            //add a button that will go and fetch data based on WFS URL
            this.m_getDetailsButton = new HtmlGenericControl("button")
            {
                ID = "GetDetailsButton",
                InnerText = GetTextFromResources("", "LayersAdmin_WFSLayer_GetDetailsButtonText", "Get details from URL")
            };
            // The button is an HtmlGenericControl, so it has no server-side click handler in this
            // class.
            this.m_getDetailsButton.Attributes.Add("class", "adminFloatRight");
            // The button is wrapped by AddFormButtons, and the result is added through the
            // single-argument overload.
            this.AddControlToEditView(AddFormButtons(m_getDetailsButton));

            this.m_copyrightTextBox = new TextBox
            {
                ID = "CopyrightTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WFSLayer_Copyright_ToolTip", "Copyright")
            };
            this.AddControlToEditView(m_copyrightTextBox, new Label
            {
                Text = GetTextFromResources(this.m_copyrightLabel, "LayersAdmin_WFSLayer_Copyright", "Copyright")
            });


            this.m_versionTextBox = new TextBox
            {
                ID = "VersionTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WFSLayer_Version_ToolTip", "Version")
            };
            this.AddControlToEditView(m_versionTextBox, new Label
            {
                Text = GetTextFromResources(this.m_versionLabel, "LayersAdmin_WFSLayer_Version", "Version")
            });

            // TextAlign.Left puts the caption before the box, which matches the layout of the
            // labelled text fields.
            this.m_isBaseLayerCheckBox = new CheckBox
            {
                ID = "IsBaseLayerCheckBox",
                Text = GetTextFromResources(this.m_isBaseLayerLabel, "LayersAdmin_WFSLayer_IsBaseLayer", "Is Base Layer"),
                TextAlign = TextAlign.Left
            };
            // InputAttributes puts the title on the input element itself; CheckBox.Attributes
            // would go on the wrapping span instead.
            this.m_isBaseLayerCheckBox.InputAttributes.Add("title",
                GetTextFromResources("", "LayersAdmin_WFSLayer_IsBaseLayer_ToolTip", "Is Base Layer"));

            this.AddControlToEditView(this.m_isBaseLayerCheckBox);

            this.m_includeInLayerTreeCheckBox = new CheckBox
            {
                ID = "IncludeInLayerTreeCheckBox",
                Text = GetTextFromResources(this.m_includeInLayerTreeLabel, "LayersAdmin_WFSLayer_IncludeInLayerTree", "Include in Layer Tree"),
                TextAlign = TextAlign.Left
            };
            this.m_includeInLayerTreeCheckBox.InputAttributes.Add("title",
                GetTextFromResources("", "LayersAdmin_WFSLayer_IncludeInLayerTree_ToolTip", "Include in Layer Tree"));
            this.AddControlToEditView(m_includeInLayerTreeCheckBox);

            this.m_visibleCheckBox = new CheckBox
            {
                ID = "VisibleCheckBox",
                Text = GetTextFromResources(this.m_visibleLabel, "LayersAdmin_WFSLayer_Visible", "Visible"),
                TextAlign = TextAlign.Left
            };
            this.m_visibleCheckBox.InputAttributes.Add("title",
                GetTextFromResources("", "LayersAdmin_WFSLayer_Visible_ToolTip", "Visible"));
            this.AddControlToEditView(m_visibleCheckBox);

            // The projection label property feeds both the tooltip and the caption Label, unlike
            // the other fields, whose tooltips pass an empty string.
            this.m_projectionDropDownList = new DropDownList
            {
                ID = "ProjectionIDDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources(this.m_projectionLabel, "LayersAdmin_WFSLayer_Projection_ToolTip", "Projection")
            };
            // Lists are fetched and bound each time child controls are created, so the options
            // always reflect the connector's current data.
            this.m_projectionDropDownList.DataSource = configConnector.GetAllProjections();
            // Each item must expose Key and Value: Key is the text shown, and Value is the
            // submitted value.
            this.m_projectionDropDownList.DataTextField = "Key";
            this.m_projectionDropDownList.DataValueField = "Value";
            // DataBind runs immediately, so the items exist before the list is added to the view.
            this.m_projectionDropDownList.DataBind();
            this.AddControlToEditView(m_projectionDropDownList, new Label
            {
                Text = GetTextFromResources(this.m_projectionLabel, "LayersAdmin_WFSLayer_Projection", "Projection")
            });

            this.m_transitionEffectDropDownList = new DropDownList
            {
                ID = "TransitionEffectIDDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WFSLayer_TransitionEffect_ToolTip", "Transition Effect")
            };
            this.m_transitionEffectDropDownList.DataSource = configConnector.GetAllTransitionEffects();
            this.m_transitionEffectDropDownList.DataTextField = "Key";
            this.m_transitionEffectDropDownList.DataValueField = "Value";
            this.m_transitionEffectDropDownList.DataBind();
            this.AddControlToEditView(m_transitionEffectDropDownList, new Label
            {
                Text = GetTextFromResources(this.m_transitionEffectLabel, "LayersAdmin_WFSLayer_TransitionEffect", "Transition Effect")
            });

            // Captioned "Show Image Checkbox"; its state is held in m_imageCheckboxValue and
            // written as imageCheckbox.
            this.m_imageCheckbox = new CheckBox
            {
                ID = "ImageCheckBox",
                Text = GetTextFromResources(this.m_imageCheckboxLabel, "LayersAdmin_WFSLayer_ImageCheckBox", "Show Image Checkbox"),
                TextAlign = TextAlign.Left
            };
            this.m_imageCheckbox.InputAttributes.Add("title",
                GetTextFromResources("", "LayersAdmin_WFSLayer_ImageCheckBox_ToolTip", "Show Image Checkbox"));
            this.AddControlToEditView(m_imageCheckbox);

            this.m_geometryNameTextBox = new TextBox
            {
                ID = "GeometryNameTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WFSLayer_GeometryName_ToolTip", "Geometry Name")
            };
            this.AddControlToEditView(m_geometryNameTextBox, new Label
            {
                Text = GetTextFromResources(this.m_geometryNameLabel, "LayersAdmin_WFSLayer_GeometryName", "Geometry Name")
            });

            this.m_featurePrefixTextBox = new TextBox
            {
                ID = "FeaturePrefixTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WFSLayer_FeaturePrefix_ToolTip", "Feature Prefix")
            };
            this.AddControlToEditView(m_featurePrefixTextBox, new Label
            {
                Text = GetTextFromResources(this.m_featurePrefixLabel, "LayersAdmin_WFSLayer_FeaturePrefix", "Feature Prefix")
            });

            this.m_featureNamespaceTextBox = new TextBox
            {
                ID = "FeatureNamespaceTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WFSLayer_FeatureNamespace_ToolTip", "Feature Namespace")
            };
            this.AddControlToEditView(m_featureNamespaceTextBox, new Label
            {
                Text = GetTextFromResources(this.m_featureNamespaceLabel, "LayersAdmin_WFSLayer_FeatureNamespace", "Feature Namespace")
            });

            // A plain text box; nothing in this class parses its content into m_maxFeaturesValue.
            this.m_maxFeaturesTextBox = new TextBox
            {
                ID = "MaxFeaturesTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WFSLayer_MaxFeatures_ToolTip", "Max Features")
            };
            this.AddControlToEditView(m_maxFeaturesTextBox, new Label
            {
                Text = GetTextFromResources(this.m_maxFeaturesLabel, "LayersAdmin_WFSLayer_MaxFeatures", "Max Features")
            });

            this.m_getSchemaDataCheckBox = new CheckBox
            {
                ID = "GetSchemaDataCheckBox",
                Text = GetTextFromResources(this.m_getSchemaDataLabel, "LayersAdmin_WFSLayer_GetSchemaData", "Get Schema Data"),
                TextAlign = TextAlign.Left
            };
            this.m_getSchemaDataCheckBox.InputAttributes.Add("title",
                GetTextFromResources("", "LayersAdmin_WFSLayer_GetSchemaData_ToolTip", "Get Schema Data"));
            this.AddControlToEditView(m_getSchemaDataCheckBox);


            // The map style label property is used for both the tooltip and the caption, as with
            // projection.
            this.m_mapStyleIDDropDownList = new DropDownList
            {
                ID = "MapStyleIDDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources(this.m_mapStyleIDLabel, "LayersAdmin_WFSLayer_MapStyle_ToolTip", "Map Style")
            };
            // Bound from GetAllStyleMapNames with the same Key/Value layout as the other lists.
            this.m_mapStyleIDDropDownList.DataSource = configConnector.GetAllStyleMapNames();
            this.m_mapStyleIDDropDownList.DataTextField = "Key";
            this.m_mapStyleIDDropDownList.DataValueField = "Value";
            this.m_mapStyleIDDropDownList.DataBind();
            this.AddControlToEditView(m_mapStyleIDDropDownList, new Label()
            {
                Text = GetTextFromResources(this.m_mapStyleIDLabel, "LayersAdmin_WFSLayer_MapStyle", "Map Style")
            });

            this.m_layerNameTextBox = new TextBox
            {
                ID = "LayerNameTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WFSLayer_LayerName_ToolTip", "Layer Name")
            };
            this.AddControlToEditView(m_layerNameTextBox, new Label()
            {
                Text = GetTextFromResources(this.m_layerNameLabel, "LayersAdmin_WFSLayer_LayerName", "Layer Name")
            });

            // Last field in the view, after the layer name text box.
            this.m_isServerCheckBox = new CheckBox
            {
                ID = "IsServerCheckBox",
                Text = GetTextFromResources(this.m_isServerLabel, "LayersAdmin_WFSLayer_IsServer", "Is Server Overlay"),
                TextAlign = TextAlign.Left
            };
            this.m_isServerCheckBox.InputAttributes.Add("title",
                GetTextFromResources("", "LayersAdmin_WFSLayer_IsServer_ToolTip", "Is Server Overlay"));
            this.AddControlToEditView(m_isServerCheckBox);
        }

        /// <summary>
        /// Layer type key for the base class; it is the same for every instance.
        /// </summary>
        protected override string GetLayerType()
        {
            return "WFSOverlays";
        }

        #region properties

        /// <summary>
        /// Value properties are plain pass-throughs with no validation, and GetFieldValues reads
        /// them when GetConfig is called.
        /// </summary>
        public string[] UrlValue
        {
            get
            {
                return this.m_urlValue;
            }
            set
            {
                this.m_urlValue = value;
            }
        }

        public string CopyrightValue
        {
            get
            {
                return this.m_copyrightValue;
            }
            set
            {
                this.m_copyrightValue = value;
            }
        }
        public string VersionValue
        {
            get
            {
                return this.m_versionValue;
            }
            set
            {
                this.m_versionValue = value;
            }
        }
        public bool IsBaseLayerValue
        {
            get
            {
                return this.m_isBaseLayerValue;
            }
            set
            {
                this.m_isBaseLayerValue = value;
            }
        }
        public bool IncludeInLayerTreeValue
        {
            get
            {
                return this.m_includeInLayerTreeValue;
            }
            set
            {
                this.m_includeInLayerTreeValue = value;
            }
        }
        public bool VisibleValue
        {
            get
            {
                return this.m_visibleValue;
            }
            set
            {
                this.m_visibleValue = value;
            }
        }
        public string ProjectionValue
        {
            get
            {
                return this.m_projectionValue;
            }
            set
            {
                this.m_projectionValue = value;
            }
        }
        public string TransitionEffectValue
        {
            get
            {
                return this.m_transitionEffectValue;
            }
            set
            {
                this.m_transitionEffectValue = value;
            }
        }
        public bool ImageCheckboxValue
        {
            get
            {
                return this.m_imageCheckboxValue;
            }
            set
            {
                this.m_imageCheckboxValue = value;
            }
        }
        public string GeometryNameValue
        {
            get
            {
                return this.m_geometryNameValue;
            }
            set
            {
                this.m_geometryNameValue = value;
            }
        }

        public string FeaturePrefixValue
        {
            get
            {
                return this.m_featurePrefixValue;
            }
            set
            {
                this.m_featurePrefixValue = value;
            }
        }
        public string FeatureNamespaceValue
        {
            get
            {
                return this.m_featureNamespaceValue;
            }
            set
            {
                this.m_featureNamespaceValue = value;
            }
        }

        public int MaxFeaturesValue
        {
            get
            {
                return this.m_maxFeaturesValue;
            }
            set
            {
                this.m_maxFeaturesValue = value;
            }
        }

        public bool GetSchemaDataValue
        {
            get
            {
                return this.m_getSchemaDataValue;
            }
            set
            {
                this.m_getSchemaDataValue = value;
            }
        }

        /// <summary>
        /// The property name drops "ID" but reads and writes m_mapStyleIDValue, so mapStyleID in
        /// the config comes from here.
        /// </summary>
        public int MapStyleValue
        {
            get
            {
                return this.m_mapStyleIDValue;
            }
            set
            {
                this.m_mapStyleIDValue = value;
            }
        }

        public string LayerNameValue
        {
            get
            {
                return this.m_layerNameValue;
            }
            set
            {
                this.m_layerNameValue = value;
            }
        }

        public bool IsServerValue
        {
            get
            {
                return this.m_isServerValue;
            }
            set
            {
                this.m_isServerValue = value;
            }
        }

        /// <summary>
        /// Caption properties; setting one after CreateChildControls has run leaves the existing
        /// control text unchanged.
        /// </summary>
        public string NameLabel
        {
            get
            {
                return this.m_nameLabel;
            }
            set
            {
                this.m_nameLabel = value;
            }
        }
        public string UrlLabel
        {
            get
            {
                return this.m_urlLabel;
            }
            set
            {
                this.m_urlLabel = value;
            }
        }
        public string CopyrightLabel
        {
            get
            {
                return this.m_copyrightLabel;
            }
            set
            {
                this.m_copyrightLabel = value;
            }
        }
        public string VersionLabel
        {
            get
            {
                return this.m_versionLabel;
            }
            set
            {
                this.m_versionLabel = value;
            }
        }
        public string IsBaseLayerLabel
        {
            get
            {
                return this.m_isBaseLayerLabel;
            }
            set
            {
                this.m_isBaseLayerLabel = value;
            }
        }
        public string IncludeInLayerTreeLabel
        {
            get
            {
                return this.m_includeInLayerTreeLabel;
            }
            set
            {
                this.m_includeInLayerTreeLabel = value;
            }
        }
        public string VisibleLabel
        {
            get
            {
                return this.m_visibleLabel;
            }
            set
            {
                this.m_visibleLabel = value;
            }
        }
        public string ProjectionLabel
        {
            get
            {
                return this.m_projectionLabel;
            }
            set
            {
                this.m_projectionLabel = value;
            }
        }
        public string TransitionEffectLabel
        {
            get
            {
                return this.m_transitionEffectLabel;
            }
            set
            {
                this.m_transitionEffectLabel = value;
            }
        }
        public string ImageCheckboxLabel
        {
            get
            {
                return this.m_imageCheckboxLabel;
            }
            set
            {
                this.m_imageCheckboxLabel = value;
            }
        }
        public string GeometryNameLabel
        {
            get
            {
                return this.m_geometryNameLabel;
            }
            set
            {
                this.m_geometryNameLabel = value;
            }
        }

        public string FeaturePrefixLabel
        {
            get
            {
                return this.m_featurePrefixLabel;
            }
            set
            {
                this.m_featurePrefixLabel = value;
            }
        }
        public string FeatureNamespaceLabel
        {
            get
            {
                return this.m_featureNamespaceLabel;
            }
            set
            {
                this.m_featureNamespaceLabel = value;
            }
        }
        public string MaxFeaturesLabel
        {
            get
            {
                return this.m_maxFeaturesLabel;
            }
            set
            {
                this.m_maxFeaturesLabel = value;
            }
        }
        public string GetSchemaDataLabel
        {
            get
            {
                return this.m_getSchemaDataLabel;
            }
            set
            {
                this.m_getSchemaDataLabel = value;
            }
        }
        /// <summary>
        /// Feeds both the tooltip and the caption of the map style list.
        /// </summary>
        public string MapStyleLabel
        {
            get
            {
                return this.m_mapStyleIDLabel;
            }
            set
            {
                this.m_mapStyleIDLabel = value;
            }
        }
        public string LayerNameLabel
        {
            get
            {
                return this.m_layerNameLabel;
            }
            set
            {
                this.m_layerNameLabel = value;
            }
        }
        /// <summary>
        /// Caption for the last check box in the view, used with the "Is Server Overlay" fallback.
        /// </summary>
        public string IsServerLabel
        {
            get
            {
                return this.m_isServerLabel;
            }
            set
            {
                this.m_isServerLabel = value;
            }
        }


        #endregion
    }
}
