/*
 * Builds an admin edit form for one layer type and turns its settings into a comma-separated run
 * of key:value fragments for that layer's config. The constructor registers two client scripts and
 * a client class name. CreateChildControls then fills the edit view with a name box, an empty URL
 * container, option checkboxes, dropdowns filled from the config connector, text boxes and proxy
 * fields. The settings themselves live in plain fields behind the ...Value and proxy properties.
 * GetConfig reads those fields through GetFieldValues and appends them after the base class's own
 * config text. Label properties are read only while the child controls are being built, so they
 * must be set before that happens.
 */
using System;
using System.Web;
using System.Drawing.Design;
using System.Security.AccessControl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Collections.Generic;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;
using System.Resources;

namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
    /// <summary>
    /// ParseChildren with ChildrenAsProperties false makes nested markup parse as child controls
    /// rather than as properties. The ToolboxData template is the tag the designer inserts, with
    /// {0} replaced by the registered tag prefix. Because the class implements INamingContainer,
    /// the fixed IDs given to its children are prefixed with this control's own ID when rendered.
    /// </summary>
    [
        ToolboxData("<{0}:WMSFromCapabilitiesLayerControl runat=server></{0}:WMSFromCapabilitiesLayerControl>"),
        ToolboxItem(true),
        PersistChildren(false),
        ParseChildren(ChildrenAsProperties = false)
    ]
    public sealed class WMSFromCapabilitiesLayerControl : EditableControlBase, INamingContainer
    {
        //-------------------------------------------------
        // fields
        //-------------------------------------------------
        #region Field declarations

        private string[] m_urlValue;
        /// <summary>
        /// Plain option flags that GetFieldValues always writes, as true or false, whatever their
        /// value.
        /// </summary>
        private bool m_individualDataLayersValue;
        private bool m_individualBaseLayersValue;
        private bool m_sortGroupsValue;
        private string m_baseLayerImageFormatValue;
        private string m_dataLayerImageFormatValue;
        /// <summary>
        /// Explicit false is the same as the bool default; the flag is written to the config either
        /// way.
        /// </summary>
        private bool m_onlyAddLeafLayersValue = false;
        private bool m_dataLayersInitiallyVisibleValue;
        private string m_transitionEffectValue;
        private bool m_expandBaseLayerGroupValue;
        private bool m_expandDataLayerGroupValue;
        private bool m_singleTileValue = false;
        private string m_copyrightValue;
        /// <summary>
        /// Zero passes GetFieldValues' greater-than-minus-one test, so a fresh control emits
        /// buffer:0; only -1 or lower leaves buffer out of the config.
        /// </summary>
        private int m_bufferValue = 0;
        private string m_initialVisibleBaseLayerValue;
        private string m_SLDValue;
        private bool m_showLegendButtonValue;
        private bool m_imageCheckBoxValue;
        private bool m_compositeDataLayerValue;
        private string m_projectionValue;
        private string m_exceptionsValue;
        /// <summary>
        /// Both tile sizes start at 256 and, like the buffer, are written whenever they are zero or
        /// more, so a fresh control emits tileWidth:256 and tileHeight:256.
        /// </summary>
        private int m_tileWidthValue = 256;
        private int m_tileHeightValue = 256;

        /// <summary>
        /// Child inputs created in CreateChildControls. Nothing in this class copies their contents
        /// back into the matching value fields, so GetConfig reflects only what was assigned
        /// through the properties.
        /// </summary>
        private TextBox m_nameTextBox;
        private CheckBox m_individualDataLayersCheckBox;
        private CheckBox m_individualBaseLayersCheckBox;
        private CheckBox m_sortGroupsCheckBox;
        private DropDownList m_baseLayerImageFormatDropDownList;
        private DropDownList m_dataLayerImageFormatDropDownList;
        private CheckBox m_onlyAddLeafLayersCheckBox;
        private CheckBox m_dataLayersInitiallyVisibleCheckBox;
        private DropDownList m_transitionEffectDropDownList;
        private CheckBox m_expandBaseLayerGroupCheckBox;
        private CheckBox m_expandDataLayerGroupCheckBox;
        private CheckBox m_singleTileCheckBox;
        private TextBox m_copyrightTextBox;
        private TextBox m_bufferTextBox;
        private TextBox m_initialVisibleBaseLayerTextBox;
        private TextBox m_SLDTextBox;
        private CheckBox m_showLegendButtonCheckBox;
        private CheckBox m_imageCheckBox;
        private CheckBox m_compositeDataLayerCheckBox;
        private DropDownList m_projectionDropDownList;
        private TextBox m_exceptionsTextBox;
        private TextBox m_tileWidthTextBox;
        private TextBox m_tileHeightTextBox;
        
        /// <summary>
        /// Caption texts passed as the first argument to GetTextFromResources while the matching
        /// control is built. Because they are read only inside CreateChildControls, a change made
        /// after the child controls exist does not reach the rendered captions.
        /// </summary>
        private string m_nameLabel;
        private string m_urlLabel;
        private string m_individualDataLayersLabel;
        private string m_individualBaseLayersLabel;
        private string m_sortGroupsLabel;
        private string m_baseLayerImageFormatLabel;
        private string m_dataLayerImageFormatLabel;
        private string m_onlyAddLeafLayersLabel;
        private string m_dataLayersInitiallyVisibleLabel;
        private string m_transitionEffectLabel;
        private string m_expandBaseLayerGroupLabel;
        private string m_expandDataLayerGroupLabel;
        private string m_singleTileLabel;
        private string m_copyrightLabel;
        private string m_bufferLabel;
        private string m_initialVisibleBaseLayerLabel;
        private string m_SLDLabel;
        private string m_showLegendButtonLabel;
        private string m_imageLabelLabel;
        private string m_compositeDataLayerLabel;
        private string m_projectionLabel;
        private string m_exceptionsLabel;
        private string m_tileWidthLabel;
        private string m_tileHeightLabel;
	
        /// <summary>
        /// Proxy captions and inputs are built last in CreateChildControls. Their resource keys use
        /// the XYZLayer prefix rather than the WMSFromCapabilties one used by the other fields.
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
        /// Proxy settings serialised at the end of GetFieldValues. The password held here is kept
        /// out of the output, which always carries an empty password instead.
        /// </summary>
        private bool m_useProxy;
        private string m_proxyUrl;
        private string m_proxyUserName;
        private string m_proxyPassword;
	
        #endregion
        //-------------------------------------------------
        // constructor
        //-------------------------------------------------
        #region Constructor

        /// <summary>
        /// Constructor which adds scripts to the server control's collection of scripts
        /// </summary>
        public WMSFromCapabilitiesLayerControl()
            : base()
        {
            // The base script is registered before this control's own script; each entry pairs a
            // file name with a dotted resource name. ControlClass is set between the two calls to
            // the dotted client class name.
            this.ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            this.ControlClass = "Talbenor.UI.Admin.ManageLayers.WMSFromCapabilitiesLayerControl";
            this.ControlScriptCollection.Add("WMSFromCapabilitiesLayerControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.WMSFromCapabilitiesLayerControl.js");

        }
        
        #endregion
        //-------------------------------------------------
        // properties
        //-------------------------------------------------
        #region Public Properties
        public bool UseProxy
            {
            get
                {
                return m_useProxy;
                }
            set
                {
                m_useProxy = value;
                }
            }

        public string ProxyUrl
            {
            get
                {
                return m_proxyUrl;
                }
            set
                {
                m_proxyUrl = value;
                }
            }

        public string ProxyUserName
            {
            get
                {
                return m_proxyUserName;
                }
            set
                {
                m_proxyUserName = value;
                }
            }

        /// <summary>
        /// Kept on the server only: GetFieldValues never writes this value, so setting it has no
        /// effect on GetConfig's text.
        /// </summary>
        public string ProxyPassword
            {
            get
                {
                return m_proxyPassword;
                }
            set
                {
                m_proxyPassword = value;
                }
            }

        //Value Properties

        public string[] UrlValue
        {
            // A null or zero-length array leaves the urls fragment out of the config entirely.
            get
            {
                return m_urlValue;
            }
            set
            {
                m_urlValue = value;
            }
        }

        /// <summary>
        /// Each of these value properties is a bare wrapper with no checks. GetFieldValues reads
        /// the backing fields at the moment GetConfig runs, so assign them before calling it.
        /// </summary>
        public bool IndividualDataLayersValue
        {
            get
            {
                return m_individualDataLayersValue;
            }
            set
            {
                m_individualDataLayersValue = value;
            }
        }

        public bool IndividualBaseLayersValue
        {
            get
            {
                return m_individualBaseLayersValue;
            }
            set
            {
                m_individualBaseLayersValue = value;
            }
        }

        /// <summary>
        /// Null or empty leaves baseLayerImageFormat out of the config; any other value is escaped
        /// and passed through GetJsonString.
        /// </summary>
        public string BaseLayerImageFormatValue
        {
            get
            {
                return m_baseLayerImageFormatValue;
            }
            set
            {
                m_baseLayerImageFormatValue = value;
            }
        }

        public string DataLayerImageFormatValue
        {
            get
            {
                return m_dataLayerImageFormatValue;
            }
            set
            {
                m_dataLayerImageFormatValue = value;
            }
        }

        public bool OnlyAddLeafLayersValue
        {
            get
            {
                return m_onlyAddLeafLayersValue;
            }
            set
            {
                m_onlyAddLeafLayersValue = value;
            }
        }
        
        public bool DataLayersInitiallyVisibleValue
        {
            get
            {
                return m_dataLayersInitiallyVisibleValue;
            }
            set
            {
                m_dataLayersInitiallyVisibleValue = value;
            }
        }

        public bool SortGroupsValue
        {
            get
            {
                return m_sortGroupsValue;
            }
            set
            {
                m_sortGroupsValue = value;
            }
        }
        
        /// <summary>
        /// Like the image formats, an empty transition effect is omitted rather than written.
        /// </summary>
        public string TransitionEffectValue
        {
            get
            {
                return m_transitionEffectValue;
            }
            set
            {
                m_transitionEffectValue = value;
            }
        }

        public bool ExpandBaseLayerGroupValue
        {
            get
            {
                return m_expandBaseLayerGroupValue;
            }
            set
            {
                m_expandBaseLayerGroupValue = value;
            }
        }
        
        public bool ExpandDataLayerGroupValue
        {
            get
            {
                return m_expandDataLayerGroupValue;
            }
            set
            {
                m_expandDataLayerGroupValue = value;
            }
        }
        
        public bool SingleTileValue
        {
            get
            {
                return m_singleTileValue;
            }
            set
            {
                m_singleTileValue = value;
            }
        }

        /// <summary>
        /// Written on every GetConfig call, with no empty check, unlike the image formats and
        /// transition effect.
        /// </summary>
        public string CopyrightValue
        {
            get
            {
                return m_copyrightValue;
            }
            set
            {
                m_copyrightValue = value;
            }
        }

        /// <summary>
        /// No range check here; the sign decides whether the buffer appears in the config at all.
        /// </summary>
        public int BufferValue
        {
            get
            {
                return m_bufferValue;
            }
            set
            {
                m_bufferValue = value;
            }
        }

        public string InitialVisibleBaseLayerValue
        {
            get
            {
                return m_initialVisibleBaseLayerValue;
            }
            set
            {
                m_initialVisibleBaseLayerValue = value;
            }
        }

        public string SLDValue
        {
            get
            {
                return m_SLDValue;
            }
            set
            {
                m_SLDValue = value;
            }
        }

        public bool ShowLegendButtonValue
        {
            get
            {
                return m_showLegendButtonValue;
            }
            set
            {
                m_showLegendButtonValue = value;
            }
        }

        public bool ImageCheckBoxValue
        {
            get
            {
                return m_imageCheckBoxValue;
            }
            set
            {
                m_imageCheckBoxValue = value;
            }
        }

        public bool CompositeDataLayerValue
        {
            get
            {
                return m_compositeDataLayerValue;
            }
            set
            {
                m_compositeDataLayerValue = value;
            }
        }

        /// <summary>
        /// Emitted between single quotes as it stands when not empty, without the helpers used for
        /// the other strings.
        /// </summary>
        public string ProjectionValue
        {
            get
            {
                return m_projectionValue;
            }
            set
            {
                m_projectionValue = value;
            }
        }

        public string ExceptionsValue
        {
            get
            {
                return m_exceptionsValue;
            }
            set
            {
                m_exceptionsValue = value;
            }
        }

        /// <summary>
        /// A negative width omits tileWidth from the config; zero is still written as tileWidth:0.
        /// </summary>
        public int TileWidthValue
        {
            get
            {
                return m_tileWidthValue;
            }
            set
            {
                m_tileWidthValue = value;
            }
        }

        public int TileHeightValue
        {
            get
            {
                return m_tileHeightValue;
            }
            set
            {
                m_tileHeightValue = value;
            }
        }

        //Label Properties

        public string NameLabel
        {
            get
            {
                return m_nameLabel;
            }
            set
            {
                m_nameLabel = value;
            }
        }

        public string UrlLabel
        {
            get
            {
                return m_urlLabel;
            }
            set
            {
                m_urlLabel = value;
            }
        }

        /// <summary>
        /// Set label properties before the control builds its children; CreateChildControls is the
        /// only place they are read.
        /// </summary>
        public string IndividualDataLayersLabel
        {
            get
            {
                return m_individualDataLayersLabel;
            }
            set
            {
                m_individualDataLayersLabel = value;
            }
        }

        public string IndividualBaseLayersLabel
        {
            get
            {
                return m_individualBaseLayersLabel;
            }
            set
            {
                m_individualBaseLayersLabel = value;
            }
        }
        
        public string BaseLayerImageFormatLabel
        {
            get
            {
                return m_baseLayerImageFormatLabel;
            }
            set
            {
                m_baseLayerImageFormatLabel = value;
            }
        }

        public string DataLayerImageFormatLabel
        {
            get
            {
                return m_dataLayerImageFormatLabel;
            }
            set
            {
                m_dataLayerImageFormatLabel = value;
            }
        }

        public string OnlyAddLeafLayersLabel
        {
            get
            {
                return m_onlyAddLeafLayersLabel;
            }
            set
            {
                m_onlyAddLeafLayersLabel = value;
            }
        }
        
        public string DataLayersInitiallyVisibleLabel
        {
            get
            {
                return m_dataLayersInitiallyVisibleLabel;
            }
            set
            {
                m_dataLayersInitiallyVisibleLabel = value;
            }
        }

        public string TransitionEffectLabel
        {
            get
            {
                return m_transitionEffectLabel;
            }
            set
            {
                m_transitionEffectLabel = value;
            }
        }

        public string ExpandBaseLayerGroupLabel
        {
            get
            {
                return m_expandBaseLayerGroupLabel;
            }
            set
            {
                m_expandBaseLayerGroupLabel = value;
            }
        }
        
        public string ExpandDataLayerGroupLabel
        {
            get
            {
                return m_expandDataLayerGroupLabel;
            }
            set
            {
                m_expandDataLayerGroupLabel = value;
            }
        }
        
        public string SingleTileLabel
        {
            get
            {
                return m_singleTileLabel;
            }
            set
            {
                m_singleTileLabel = value;
            }
        }

        public string CopyrightLabel
        {
            get
            {
                return m_copyrightLabel;
            }
            set
            {
                m_copyrightLabel = value;
            }
        }

        public string BufferLabel
        {
            get
            {
                return m_bufferLabel;
            }
            set
            {
                m_bufferLabel = value;
            }
        }

        public string InitialVisibleBaseLayerLabel
        {
            get
            {
                return m_initialVisibleBaseLayerLabel;
            }
            set
            {
                m_initialVisibleBaseLayerLabel = value;
            }
        }

        public string SLDLabel
        {
            get
            {
                return m_SLDLabel;
            }
            set
            {
                m_SLDLabel = value;
            }
        }

        public string ShowLegendButtonLabel
        {
            get
            {
                return m_showLegendButtonLabel;
            }
            set
            {
                m_showLegendButtonLabel = value;
            }
        }

        /// <summary>
        /// Supplies the caption of the ImageCheckBox checkbox built in CreateChildControls.
        /// </summary>
        public string ImageLabelLabel
        {
            get
            {
                return m_imageLabelLabel;
            }
            set
            {
                m_imageLabelLabel = value;
            }
        }

        public string CompositeDataLayerLabel
        {
            get
            {
                return m_compositeDataLayerLabel;
            }
            set
            {
                m_compositeDataLayerLabel = value;
            }
        }

        public string ProjectionLabel
        {
            get
            {
                return m_projectionLabel;
            }
            set
            {
                m_projectionLabel = value;
            }
        }

        public string ExceptionsLabel
        {
            get
            {
                return m_exceptionsLabel;
            }
            set
            {
                m_exceptionsLabel = value;
            }
        }

        public string TileWidthLabel
        {
            get
            {
                return m_tileWidthLabel;
            }
            set
            {
                m_tileWidthLabel = value;
            }
        }

        public string TileHeightLabel
        {
            get
            {
                return m_tileHeightLabel;
            }
            set
            {
                m_tileHeightLabel = value;
            }
        }
        #endregion
        //-------------------------------------------------
        // methods
        //-------------------------------------------------
        #region Overrides
        public override string GetConfig()
        {
            // The list always holds at least the boolean fragments, so the joined text is never
            // empty and the separating comma always has something after it.
            List<string> fieldValues = this.GetFieldValues();
            // Example: if base.GetConfig() returns B and the fragments are sortGroups:true and
            // singleTile:false, the result is B,sortGroups:true,singleTile:false. No braces or
            // outer quoting are added here.
            return string.Format("{0},{1}", base.GetConfig(), string.Join(",", fieldValues.ToArray()));
        }

        protected override string GetControlTypeSpan()
        {
            // With the default text the result is a span of class adminLayerType reading " - WMS
            // From Capabilities", the dash and spaces coming from the format string.
            return string.Format("<span class=\"adminLayerType\"> - {0}</span>", GetTextFromResources("", "LayersAdmin_Layer_Type_WMSCap", "WMS From Capabilities"));
        }

        protected override void CreateChildControls()
        {
            // The base class builds its own children first; every control below is added to the
            // edit view after that call.
            base.CreateChildControls();
            // One connector instance supplies the image formats, transition effects and
            // projections bound to the dropdowns below.
            IDBConfigReader configConnector = Utilities.GetConfigConnector();

            // Each child gets a fixed ID. The naming container prefixes it, so two instances of
            // this control on one page do not produce clashing element IDs.
            this.m_nameTextBox = new TextBox
            {
                ID = "NameTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_Name_ToolTip", "Name")
            };
            // Each caption call passes the label property first, then a resource key, then the
            // default text, which here is the plain English field name.
            base.AddControlToEditView(this.m_nameTextBox, new Label
            {
                Text = GetTextFromResources(this.m_nameLabel, "LayersAdmin_WMSFromCapabilties_Name", "Name")
            });

            //Add textboxes
            HtmlGenericControl addUrlsContainer = new HtmlGenericControl("div")
            {
                ID = "AddUrlsContainer"
            };
            // The div is added to the edit view with a null caption and no children; nothing in
            // this method puts URL inputs into it.
            addUrlsContainer.Attributes.Add("class", "adminFormField");
            Label urlLabel = new Label
            {
                Text = GetTextFromResources(this.m_urlLabel, "LayersAdmin_WMSFromCapabilties_URL", "URL")
            };
            base.AddControlToEditView(addUrlsContainer, null);
            // Checkboxes use TextAlign.Left so the caption renders before the box rather than
            // after it.
            this.m_individualDataLayersCheckBox = new CheckBox
            {
                ID = "IndividualDataLayersCheckBox",
                Text = GetTextFromResources(this.m_individualDataLayersLabel, "LayersAdmin_WMSFromCapabilties_IndividualDataLayers", "Individual Data Layers"),
                TextAlign = TextAlign.Left
            };
            // The tooltip goes into InputAttributes so the title lands on the input element
            // itself; the plain Attributes collection would put it on the wrapping span instead.
            this.m_individualDataLayersCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_IndividualDataLayers_ToolTip", "Individual Data Layers"));
            base.AddControlToEditView(m_individualDataLayersCheckBox);

            this.m_individualBaseLayersCheckBox = new CheckBox
            {
                ID = "IndividualBaseLayersCheckBox",
                Text = GetTextFromResources(this.m_individualBaseLayersLabel, "LayersAdmin_WMSFromCapabilties_IndividualBaseLayers", "Individual Base Layers"),
                TextAlign = TextAlign.Left
            };
            this.m_individualBaseLayersCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_IndividualBaseLayers_ToolTip", "Individual Base Layers"));
            // Called without the base qualifier, but it reaches the same inherited
            // AddControlToEditView as the other calls.
            AddControlToEditView(m_individualBaseLayersCheckBox);

            this.m_sortGroupsCheckBox = new CheckBox
            {
                ID = "SortGroupsCheckBox",
                Text = GetTextFromResources(this.m_sortGroupsLabel, "LayersAdmin_WMSFromCapabilties_SortGroups", "Sort Groups"),
                TextAlign = TextAlign.Left
            };
            this.m_sortGroupsCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_SortGroups_ToolTip", "Sort Groups"));
            base.AddControlToEditView(m_sortGroupsCheckBox);

            this.m_baseLayerImageFormatDropDownList = new DropDownList
            {
                ID = "BaseLayerImageFormatDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_BaseLayerImageFormat_ToolTip", "Base Layer Image Format")
            };
            // The data source holds key/value entries: Key becomes each option's visible text and
            // Value its submitted value, so an entry (A, B) shows A and posts B.
            this.m_baseLayerImageFormatDropDownList.DataSource = configConnector.GetAllImageFormats();
            this.m_baseLayerImageFormatDropDownList.DataTextField = "Key";
            this.m_baseLayerImageFormatDropDownList.DataValueField = "Value";
            // DataBind must run after the source and field names are set; without it the list
            // renders with no options.
            this.m_baseLayerImageFormatDropDownList.DataBind();
            base.AddControlToEditView(m_baseLayerImageFormatDropDownList, new Label
            {
                Text = GetTextFromResources(this.m_baseLayerImageFormatLabel, "LayersAdmin_WMSFromCapabilties_BaseLayerImageFormat", "Base Layer Image Format")
            });

            this.m_dataLayerImageFormatDropDownList = new DropDownList
            {
                ID = "DataLayerImageFormatDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_DataLayerImageFormat_ToolTip", "Data Layer Image Format")
            };
            // The connector is queried again for this list, so the base and data format lists are
            // bound from separate results.
            this.m_dataLayerImageFormatDropDownList.DataSource = configConnector.GetAllImageFormats();
            this.m_dataLayerImageFormatDropDownList.DataTextField = "Key";
            this.m_dataLayerImageFormatDropDownList.DataValueField = "Value";
            this.m_dataLayerImageFormatDropDownList.DataBind();
            base.AddControlToEditView(m_dataLayerImageFormatDropDownList, new Label
            {
                Text = GetTextFromResources(this.m_dataLayerImageFormatLabel, "LayersAdmin_WMSFromCapabilties_DataLayerImageFormat", "Data Layer Image Format")
            });

            // Same checkbox pattern as above: fixed ID, caption from the label property or
            // resource, and a title on the inner input.
            this.m_onlyAddLeafLayersCheckBox = new CheckBox
            {
                ID = "OnlyAddLeafLayersCheckBox",
                Text = GetTextFromResources(this.m_onlyAddLeafLayersLabel, "LayersAdmin_WMSFromCapabilties_OnlyAddLeafLayers", "Only Add Leaf Layers"),
                TextAlign = TextAlign.Left
            };
            this.m_onlyAddLeafLayersCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_OnlyAddLeafLayers_ToolTip", "Only Add Leaf Layers"));
            base.AddControlToEditView(m_onlyAddLeafLayersCheckBox);
            
            this.m_dataLayersInitiallyVisibleCheckBox = new CheckBox
            {
                ID = "DataLayersInitiallyVisibleCheckBox",
                Text = GetTextFromResources(this.m_dataLayersInitiallyVisibleLabel, "LayersAdmin_WMSFromCapabilties_DataLayersInitiallyVisible", "Data Layers Initially Visible"),
                TextAlign = TextAlign.Left
            };
            this.m_dataLayersInitiallyVisibleCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_DataLayersInitiallyVisible_ToolTip", "Data Layers Initially Visible"));
            base.AddControlToEditView(m_dataLayersInitiallyVisibleCheckBox);

            this.m_transitionEffectDropDownList = new DropDownList
            {
                ID = "TransitionEffectDropDownList",
                CssClass = ComboBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_TransitionEffect_ToolTip", "Transition Effect")
            };
            // Transition effects follow the same Key-as-text, Value-as-value binding as the image
            // formats.
            this.m_transitionEffectDropDownList.DataSource = configConnector.GetAllTransitionEffects();
            this.m_transitionEffectDropDownList.DataTextField = "Key";
            this.m_transitionEffectDropDownList.DataValueField = "Value";
            this.m_transitionEffectDropDownList.DataBind();
            base.AddControlToEditView(m_transitionEffectDropDownList, new Label
            {
                Text = GetTextFromResources(this.m_transitionEffectLabel, "LayersAdmin_WMSFromCapabilties_TransitionEffect", "Transition Effect")
            });

            
            this.m_expandBaseLayerGroupCheckBox = new CheckBox
            {
                ID = "ExpandBaseLayerGroupCheckBox",
                Text = GetTextFromResources(this.m_expandBaseLayerGroupLabel, "LayersAdmin_WMSFromCapabilties_ExpandBaseLayerGroup", "Expand Base Layer Group"),
                TextAlign = TextAlign.Left
            };
            this.m_expandBaseLayerGroupCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_ExpandBaseLayerGroup_ToolTip", "Expand Base Layer Group"));
            base.AddControlToEditView(m_expandBaseLayerGroupCheckBox);
            
            this.m_expandDataLayerGroupCheckBox = new CheckBox
            {
                ID = "ExpandDataLayerGroupCheckBox",
                Text = GetTextFromResources(this.m_expandDataLayerGroupLabel, "LayersAdmin_WMSFromCapabilties_ExpandDataLayerGroup", "Expand Data Layer Group"),
                TextAlign = TextAlign.Left
            };
            this.m_expandDataLayerGroupCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_ExpandDataLayerGroup_ToolTip", "Expand Data Layer Group"));
            base.AddControlToEditView(m_expandDataLayerGroupCheckBox);

            this.m_singleTileCheckBox = new CheckBox
            {
                ID = "SingleTileCheckBox",
                Text = GetTextFromResources(this.m_singleTileLabel, "LayersAdmin_WMSFromCapabilties_SingleTile", "Single Tile"),
                TextAlign = TextAlign.Left
            };
            this.m_singleTileCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_SingleTile_ToolTip", "Single Tile"));
            base.AddControlToEditView(m_singleTileCheckBox);
            
            this.m_copyrightTextBox = new TextBox
            {
                ID = "CopyrightTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_Copyright_ToolTip", "Copyright")
            };
            base.AddControlToEditView(this.m_copyrightTextBox, new Label
            {
                Text = GetTextFromResources(this.m_copyrightLabel, "LayersAdmin_WMSFromCapabilties_Copyright", "Copyright")
            });

            // The buffer is entered as free text; the integer in m_bufferValue is what
            // GetFieldValues writes, not this box's contents.
            this.m_bufferTextBox = new TextBox
            {
                ID = "BufferTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_Buffer_ToolTip", "Buffer")
            };
            base.AddControlToEditView(this.m_bufferTextBox, new Label
            {
                Text = GetTextFromResources(this.m_bufferLabel, "LayersAdmin_WMSFromCapabilties_Buffer", "Buffer")
            });

            this.m_initialVisibleBaseLayerTextBox = new TextBox
            {
                ID = "InitiallyVisibleBaseLayerTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_InitiallyVisibleBaseLayer_ToolTip", "Initially Visible BaseLayer")
            };
            base.AddControlToEditView(this.m_initialVisibleBaseLayerTextBox, new Label
            {
                Text = GetTextFromResources(this.m_initialVisibleBaseLayerLabel, "LayersAdmin_WMSFromCapabilties_InitiallyVisibleBaseLayer", "Initially Visible BaseLayer")
            });

            // Here the tooltip call also receives m_SLDLabel rather than an empty string, so a set
            // SLD label feeds both the tooltip and the caption.
            this.m_SLDTextBox = new TextBox
            {
                ID = "SLDTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources(m_SLDLabel, "LayersAdmin_WMSFromCapabilties_SLD_ToolTip", "SLD")
            };
            base.AddControlToEditView(this.m_SLDTextBox, new Label
            {
                Text = GetTextFromResources(m_SLDLabel, "LayersAdmin_WMSFromCapabilties_SLD", "SLD")
            });

            this.m_showLegendButtonCheckBox = new CheckBox
            {
                ID = "ShowLegendButtonCheckBox",
                Text = GetTextFromResources(this.m_showLegendButtonLabel, "LayersAdmin_WMSFromCapabilties_ShowLegendButton", "Show Legend Button"),
                TextAlign = TextAlign.Left
            };
            this.m_showLegendButtonCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_ShowLegendButton_ToolTip", "Show Legend Button"));
            base.AddControlToEditView(m_showLegendButtonCheckBox);

            // Its caption comes from m_imageLabelLabel, the field behind ImageLabelLabel.
            this.m_imageCheckBox = new CheckBox
            {
                ID = "ImageCheckBox",
                Text = GetTextFromResources(this.m_imageLabelLabel, "LayersAdmin_WMSFromCapabilties_ImageCheckBox", "Image CheckBox"),
                TextAlign = TextAlign.Left
            };
            this.m_imageCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_ImageCheckBox_ToolTip", "Image CheckBox"));
            base.AddControlToEditView(m_imageCheckBox);

            this.m_compositeDataLayerCheckBox = new CheckBox
            {
                ID = "CompositeDataLayerCheckBox",
                Text = GetTextFromResources(this.m_compositeDataLayerLabel, "LayersAdmin_WMSFromCapabilties_CompositeDataLayer", "Composite Data Layer"),
                TextAlign = TextAlign.Left
            };
            this.m_compositeDataLayerCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_CompositeDataLayer_ToolTip", "Composite Data Layer"));
            base.AddControlToEditView(m_compositeDataLayerCheckBox);

            // The projection list and the exceptions and tile boxes below get no CssClass, unlike
            // the other inputs in this form.
            this.m_projectionDropDownList = new DropDownList
            {
                ID = "ProjectionDropDownList",
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_Projection_ToolTip", "Projection")
            };
            // Projections are bound the same way: Key as option text, Value as submitted value.
            this.m_projectionDropDownList.DataSource = configConnector.GetAllProjections();
            this.m_projectionDropDownList.DataTextField = "Key";
            this.m_projectionDropDownList.DataValueField = "Value";
            this.m_projectionDropDownList.DataBind();
            base.AddControlToEditView(m_projectionDropDownList, new Label
            {
                Text = GetTextFromResources(this.m_projectionLabel, "LayersAdmin_WMSFromCapabilties_Projection", "Projection")
            });

            this.m_exceptionsTextBox = new TextBox
            {
                ID = "ExceptionsTextBox",
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_Exceptions_ToolTip", "Exceptions")
            };
            base.AddControlToEditView(this.m_exceptionsTextBox, new Label
            {
                Text = GetTextFromResources(this.m_exceptionsLabel, "LayersAdmin_WMSFromCapabilties_Exceptions", "Exceptions")
            });

            // Tile sizes are typed as text; nothing here converts them into m_tileWidthValue or
            // m_tileHeightValue.
            this.m_tileWidthTextBox = new TextBox
            {
                ID = "TileWidthTextBox",
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_TileWidth_ToolTip", "Tile Width")
            };
            base.AddControlToEditView(this.m_tileWidthTextBox, new Label
            {
                Text = GetTextFromResources(this.m_tileWidthLabel, "LayersAdmin_WMSFromCapabilties_TileWidth", "Tile Width")
            });

            this.m_tileHeightTextBox = new TextBox
            {
                ID = "TileHeightTextBox",
                ToolTip = GetTextFromResources("", "LayersAdmin_WMSFromCapabilties_TileHeight_ToolTip", "Tile Height")
            };
            base.AddControlToEditView(this.m_tileHeightTextBox, new Label
            {
                Text = GetTextFromResources(this.m_tileHeightLabel, "LayersAdmin_WMSFromCapabilties_TileHeight", "Tile Height")
            });

            //Add proxy controls
            this.m_useProxyCheckBox = new CheckBox
            {
                ID = "UseProxyCheckBox",
                Text = GetTextFromResources(this.m_useProxyLabel, "LayersAdmin_XYZLayer_UseProxy", "Use Authenticated Proxy?"),
                TextAlign = TextAlign.Left
            };
            // The proxy checkbox gets no title tooltip, unlike the option checkboxes above.
            base.AddControlToEditView(m_useProxyCheckBox);

            this.m_proxyUrlTextBox = new TextBox
            {
                ID = "ProxyUrlTextBox",
                CssClass = TextBoxCssClass
            };
            base.AddControlToEditView(this.m_proxyUrlTextBox, new Label
            {
                Text = GetTextFromResources(m_proxyUrlLabel, "LayersAdmin_XYZLayer_ProxyUrl", "Proxy Url")
            });

            this.m_proxyUserNameTextBox = new TextBox
            {
                ID = "ProxyUserNameTextBox",
                CssClass = TextBoxCssClass
            };
            base.AddControlToEditView(this.m_proxyUserNameTextBox, new Label
            {
                Text = GetTextFromResources(m_proxyUserNameLabel, "LayersAdmin_XYZLayer_ProxyUserName", "Proxy User Name")
            });

            // Password mode renders an input of type password, and ASP.NET does not write a
            // password box's Text back into the page, so a typed password is not echoed in the
            // form.
            this.m_proxyPasswordTextBox = new TextBox
            {
                ID = "ProxyPasswordTextBox",
                CssClass = TextBoxCssClass,
                TextMode = TextBoxMode.Password
            };
            base.AddControlToEditView(this.m_proxyPasswordTextBox, new Label
            {
                Text = GetTextFromResources(m_proxyPasswordLabel, "LayersAdmin_XYZLayer_ProxyPassword", "Proxy Password")
            });

        }

        private List<string> GetFieldValues()
        {
            // Fragments are collected in output order. GetConfig joins them with commas, so the
            // order of the Add calls here is the order of keys in the config text.
            List<string> fieldValues = new List<string>();

            // Both checks are needed: reading Length on a null array would throw, and an empty
            // array would otherwise yield urls: [].
            if (this.m_urlValue != null)
            {
                if (this.m_urlValue.Length > 0)
                {
                    // Trace for two URLs a and b, with J(x) meaning
                    // GetJsonString(EscapeInvalidJavascriptChars(x)): the loop builds urls:
                    // [J(a),J(b), then TrimEnd drops the trailing comma and the closing bracket
                    // gives urls: [J(a),J(b)].
                    string arr = "urls: [";
                    foreach (string value in this.m_urlValue)
                    {
                        arr += GetJsonString(EscapeInvalidJavascriptChars(value)) + ",";
                    }
                    // TrimEnd removes every trailing comma, not just one; it runs after the loop
                    // so the last element does not leave a dangling separator.
                    arr = arr.TrimEnd(',');
                    arr += "]";
                    fieldValues.Add(arr);
                }

            }

            // bool.ToString gives True or False; ToLower turns these into the JavaScript literals
            // true and false, e.g. individualDataLayers:true.
            fieldValues.Add(string.Format("individualDataLayers:{0}", this.m_individualDataLayersValue.ToString().ToLower()));
            fieldValues.Add(string.Format("individualBaseLayers:{0}", this.m_individualBaseLayersValue.ToString().ToLower()));
            fieldValues.Add(string.Format("sortGroups:{0}", this.m_sortGroupsValue.ToString().ToLower()));

            // Null or empty formats are left out instead of being written as an empty string;
            // present ones are escaped and then passed through GetJsonString.
            if (!string.IsNullOrEmpty(this.m_baseLayerImageFormatValue))
            {
                fieldValues.Add(string.Format("baseLayerImageFormat:{0}", GetJsonString(EscapeInvalidJavascriptChars(this.m_baseLayerImageFormatValue))));
            }

            if (!string.IsNullOrEmpty(this.m_dataLayerImageFormatValue))
            {
                fieldValues.Add(string.Format("dataLayerImageFormat:{0}", GetJsonString(EscapeInvalidJavascriptChars(this.m_dataLayerImageFormatValue))));
            }
            // Booleans are never guarded, so these keys appear in every config.
            fieldValues.Add(string.Format("onlyAddLeafLayers:{0}", this.m_onlyAddLeafLayersValue.ToString().ToLower()));
            fieldValues.Add(string.Format("dataLayersInitiallyVisible:{0}", this.m_dataLayersInitiallyVisibleValue.ToString().ToLower()));

            if (!string.IsNullOrEmpty(this.m_transitionEffectValue))
            {
                fieldValues.Add(string.Format("transitionEffect:{0}", GetJsonString(EscapeInvalidJavascriptChars(this.m_transitionEffectValue))));
            }

            fieldValues.Add(string.Format("expandBaseLayerGroup:{0}", this.m_expandBaseLayerGroupValue.ToString().ToLower()));
            fieldValues.Add(string.Format("expandDataLayerGroup:{0}", this.m_expandDataLayerGroupValue.ToString().ToLower()));

            fieldValues.Add(string.Format("singleTile:{0}", this.m_singleTileValue.ToString().ToLower()));

            fieldValues.Add(string.Format("copyright:{0}", GetJsonString(EscapeInvalidJavascriptChars(this.m_copyrightValue))));

            // Zero passes this test, so the default buffer of 0 is emitted as buffer:0; -1 and
            // below omit the key.
            if (this.m_bufferValue > -1)
            {
                fieldValues.Add(string.Format("buffer:{0}", this.m_bufferValue));
            }

            fieldValues.Add(string.Format("initialVisibleBaseLayer:{0}", GetJsonString(EscapeInvalidJavascriptChars(this.m_initialVisibleBaseLayerValue))));
            fieldValues.Add(string.Format("sld:{0}", GetJsonString(EscapeInvalidJavascriptChars(this.m_SLDValue))));

            fieldValues.Add(string.Format("showLegendButton:{0}", this.m_showLegendButtonValue.ToString().ToLower()));
            fieldValues.Add(string.Format("imageCheckBox:{0}", this.m_imageCheckBoxValue.ToString().ToLower()));
            fieldValues.Add(string.Format("compositeDataLayer:{0}", this.m_compositeDataLayerValue.ToString().ToLower()));

            // When set, a projection value P becomes projection:'P'; null or empty omits the key
            // entirely.
            if (!string.IsNullOrEmpty(this.m_projectionValue))
            {
                fieldValues.Add(string.Format("projection:'{0}'", this.m_projectionValue));
            }
            fieldValues.Add(string.Format("exceptions:{0}", GetJsonString(EscapeInvalidJavascriptChars(this.m_exceptionsValue))));

            // Same rule as the buffer: zero is still written, and the default 256 gives
            // tileWidth:256.
            if (this.m_tileWidthValue > -1)
            {
                fieldValues.Add(string.Format("tileWidth:{0}", this.m_tileWidthValue));
            }

            if (this.m_tileHeightValue > -1)
            {
                fieldValues.Add(string.Format("tileHeight:{0}", this.m_tileHeightValue));
            }

            //Proxy controls

            fieldValues.Add(string.Format("nameValue:{0}", GetJsonString(EscapeInvalidJavascriptChars(NameValue))));
            // Proxy fragments follow the name value; useProxy uses the same lower-case boolean
            // form as the other flags.
            fieldValues.Add(string.Format("useProxy:{0}", this.m_useProxy.ToString().ToLower()));
            // URL and user name go through the same escape-then-GetJsonString path as the other
            // strings, even when no proxy is in use.
            fieldValues.Add(string.Format("proxyUrl:{0}", GetJsonString(EscapeInvalidJavascriptChars(this.m_proxyUrl))));
            fieldValues.Add(string.Format("proxyUserName:{0}", GetJsonString(EscapeInvalidJavascriptChars(this.m_proxyUserName))));
            // The stored password never goes to the browser; an empty one sent back keeps it.
            fieldValues.Add(string.Format("proxyPassword:{0}", GetJsonString(string.Empty)));

            return fieldValues;
   
        }

        protected override string GetLayerType()
        {
            // The same fixed string is returned on every call; it is this control's layer type as
            // reported to the base class.
            return "WMSFromCapabilitiesOverlays";
        }
        #endregion
    }
}
