/*
 * Builds the admin edit form for a GeognoSIS tile-service layer and turns the layer's current
 * settings into a comma-delimited key:value string for a client-side JavaScript class. The
 * constructor registers that class name and its two script resources. CreateChildControls then
 * builds the text boxes, check boxes and three drop-down lists, the lists filled from the
 * configuration connector, and hands each one to the base edit view. GetConfig combines the base
 * configuration with the values held in the private fields, which callers set through the public
 * properties. String settings that are null or empty, and numeric settings equal to -1, are left
 * out of that string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;

namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
    /// <summary>
    /// Define the configuration control for GeognoSIS Tile Service layers 
    /// on the Web GIS Platform.
    /// </summary>
    [ToolboxData("<{0}:GeognoSISTileServiceLayerControl runat=server></{0}:GeognoSISTileServiceLayerControl>")]
    [ToolboxItem(true)]
    [ParseChildren(false)]
    [PersistChildren(false)]
    public sealed class GeognoSISTileServiceLayerControl : EditableControlBase, INamingContainer
    {
        #region member variables

        /// <summary>
        /// Child input controls are created in CreateChildControls, so they are null until that
        /// method has run.
        /// </summary>
        private TextBox m_nameTextBox;
        /// <summary>
        /// Backing value for the visibleValue key; it starts false, so a layer is written as hidden
        /// unless a caller sets VisibleValue.
        /// </summary>
        private bool m_visibleValue = false;
        private CheckBox m_visibleCheckBox;
        private TextBox m_urlTextBox;
        private TextBox m_copyrightTextBox;
        private TextBox m_layerTextBox;
        private CheckBox m_baseLayerCheckBox;
        private CheckBox m_includeInLayerTreeCheckBox;
        private DropDownList m_projectionDropDownList;
        private DropDownList m_imageFormatDropDownList;
        private TextBox m_factorTextBox;
        private TextBox m_incrementTextBox;
        private TextBox m_initialSizeTextBox;
        private TextBox m_originXTextBox;
        private TextBox m_originYTextBox;
        private TextBox m_tileWidthTextBox;
        private TextBox m_tileHeightTextBox;
        private DropDownList m_transitionEffectDropDownList;
        private TextBox m_bufferTextBox;
        private string m_url = null;
        private string m_copyright = null;
        private string m_layer = null;
        /// <summary>
        /// Base-layer flag starts true, while include-in-layer-tree starts false (default(bool)).
        /// </summary>
        private bool m_isBaseLayer = true;
        private bool m_includeInLayerTree = default(bool);
        private string m_projection = null;
        private string m_imageFormat = null;
        /// <summary>
        /// Numeric settings use -1 as a marker meaning "leave this key out" in GetFieldValues. None
        /// of these defaults is -1, so every numeric key is written until a caller sets -1. With
        /// the defaults the output includes factorValue:10, incrementValue:8, initialSizeValue:1,
        /// originXValue:0, originYValue:0, tileWidthValue:256 and tileHeightValue:256.
        /// </summary>
        private double m_factor = 10.0;
        private int m_increment = 8;
        private int m_initialSize = 1;
        private double m_originX = 0.0;
        private double m_originY = 0.0;
        private int m_tileWidth = 256;
        private int m_tileHeight = 256;
        private string m_transitionEffect = null;
        /// <summary>
        /// Buffer starts at 0, which is written as bufferValue:0; only -1 drops the key.
        /// </summary>
        private int m_buffer = 0;

        /// <summary>
        /// Label settings are all null by default. Each one is passed as the first argument to
        /// GetTextFromResources, together with a resource key and a fallback text, when the
        /// matching child control is built.
        /// </summary>
        private string m_nameLabel = null;
        private string m_visibleValueLabel = null;
        private string m_urlIDLabel = null;
        private string m_copyrightLabel = null;
        private string m_layerLabel = null;
        private string m_isBaseLayerLabel = null;
        private string m_includeInLayerTreeLabel = null;
        private string m_projectionIDLabel = null;
        private string m_imageFormatIDLabel = null;
        private string m_factorLabel = null;
        private string m_incrementLabel = null;
        private string m_initialSizeLabel = null;
        private string m_originXLabel = null;
        private string m_originYLabel = null;
        private string m_tileWidthLabel = null;
        private string m_tileHeightLabel = null;
        private string m_transitionEffectIDLabel = null;
        private string m_bufferLabel = null;
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="GeognoSISTileServiceLayerControl"/> class.
        /// </summary>
        public GeognoSISTileServiceLayerControl()
        {
            // The shared LayerControlBase.js is added to the script collection before the
            // type-specific script; the second argument of each call is a resource path.
            ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            // ControlClass names the client-side class that reads the string produced by
            // GetConfig.
            ControlClass = "Talbenor.UI.Admin.ManageLayers.GeognoSISTileServiceLayerControl";
            ControlScriptCollection.Add("GeognoSISTileServiceLayerControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.GeognoSISTileServiceLayerControl.js");
        }

        #endregion ctor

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
            // The field list always holds at least the six unconditional entries, so the join
            // never yields an empty tail after the separating comma.
            List<string> fieldValues = this.GetFieldValues();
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
            // The resource text, with a literal fallback, is placed after " - " inside a span
            // carrying the adminLayerType CSS class.
            return string.Format("<span class=\"adminLayerType\">" +
               " - {0}</span>", this.GetTextFromResources(string.Empty,
                   "LayersAdmin_Layer_Type_GeognoSIS_Tile_Service", "GeognoSIS Tile Service"));
        }
        #endregion public methods

        #region private methods

        /// <summary>
        /// Creates the underlying field values, to be included as part of the call to GetConfig()
        /// </summary>
        /// <returns>A List of hard coded string values, returned to the underlying
        /// function that populates the layer grid control</returns>
        private List<string> GetFieldValues()
        {
            // Builds the key:value pairs in a fixed order. The three booleans come first, then the
            // three always-present text values, then the optional fields.
            List<string> fieldValues = new List<string>();
            // bool.ToString gives "True" or "False"; ToLower turns these into the JavaScript
            // literals true and false.
            fieldValues.Add(string.Format("visibleValue:{0}", this.m_visibleValue.ToString().ToLower()));
            fieldValues.Add(string.Format("isBaseLayerValue:{0}", this.m_isBaseLayer.ToString().ToLower()));
            fieldValues.Add(string.Format("includeInLayerTreeValue:{0}", this.m_includeInLayerTree.ToString().ToLower()));            
            fieldValues.Add(string.Format("nameValue:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.NameValue))));
            fieldValues.Add(string.Format("urlValue:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.m_url))));
            fieldValues.Add(string.Format("copyrightValue:{0}", GetJsonString(this.EscapeInvalidJavascriptChars(this.m_copyright))));
            if (!string.IsNullOrEmpty(this.m_layer))
            {
                // Layer goes through JSON string encoding. Projection, image format and transition
                // effect are put inside single quotes without escaping. A value that contains a
                // quote or a comma would break the pair list, so those fields should only hold list
                // values or plain identifiers. When one is null or empty, its key is left out.
                fieldValues.Add(string.Format("layerValue:{0}", this.GetJsonString(this.EscapeInvalidJavascriptChars(this.m_layer))));
            }
            if (!string.IsNullOrEmpty(this.m_projection))
            {
                fieldValues.Add(string.Format("projectionValue:'{0}'", this.m_projection));
            }
            if (!string.IsNullOrEmpty(this.m_imageFormat))
            {
                fieldValues.Add(string.Format("imageFormatValue:'{0}'", this.m_imageFormat));
            }
            // Doubles are formatted with the invariant culture, so the decimal separator is always
            // a dot. Under a culture such as de-DE, 2.5 would otherwise print as "2,5", and the
            // comma would split the value into two list items. The comparison against -1 is exact,
            // so only a factor of exactly -1.0 drops the key.
            if (this.m_factor != -1) {
                fieldValues.Add(string.Format(CultureInfo.InvariantCulture.NumberFormat, "factorValue:{0}", this.m_factor));
            }
            // Increment is kept unless it is exactly -1; 0 and other negative values are written
            // as they are.
            if (this.m_increment != -1) {
                fieldValues.Add(string.Format("incrementValue:{0}", this.m_increment));
            }
            if (this.m_initialSize != -1)
            {
                fieldValues.Add(string.Format("initialSizeValue:{0}", this.m_initialSize));
            }
            // Origins share the -1 marker with the other numeric fields, so only an origin of
            // exactly -1.0 drops the key; 0.0 is written as originXValue:0.
            if (this.m_originX != -1)
            {
                // Invariant formatting keeps a coordinate such as 1234.5 from being printed with a
                // comma as the decimal separator.
                fieldValues.Add(string.Format(CultureInfo.InvariantCulture.NumberFormat, "originXValue:{0}", this.m_originX));
            }
            if (this.m_originY != -1)
            {
                fieldValues.Add(string.Format(CultureInfo.InvariantCulture.NumberFormat, "originYValue:{0}", this.m_originY));
            }
            // Tile sizes default to 256 and are written as plain integers, e.g.
            // tileWidthValue:256.
            if (this.m_tileWidth != -1)
            {
                fieldValues.Add(string.Format("tileWidthValue:{0}", this.m_tileWidth));
            }
            if (this.m_tileHeight != -1)
            {
                fieldValues.Add(string.Format("tileHeightValue:{0}", this.m_tileHeight));
            }
            if (!string.IsNullOrEmpty(this.m_transitionEffect))
            {
                fieldValues.Add(string.Format("transitionEffectValue:'{0}'", this.m_transitionEffect));
            }
            //buffer can be set to 0, or negative
            if (this.m_buffer != -1)
            {
                // For example, Buffer = -2 writes bufferValue:-2, while Buffer = -1 leaves the key
                // out.
                fieldValues.Add(string.Format("bufferValue:{0}", this.m_buffer));
            }
            // The caller joins this list with commas. The client reads keys by name, so adding a
            // field means adding a pair here and a matching key on the client side.
            return fieldValues;
        }

        #endregion private methods

        /// <summary>
        /// Called by the base class to create the child controls of the edit view.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base setup runs before any AddControlToEditView call in this method.
            base.CreateChildControls();
            // A single connector instance supplies the item lists for the projection, image format
            // and transition effect drop-downs.
            IDBConfigReader myDB = Utilities.GetConfigConnector();

            #region control children
            // Child IDs are fixed strings. Because this control is an INamingContainer, the
            // rendered client IDs are prefixed with this control's own ID, so several instances
            // can sit on one page without clashing.
            m_nameTextBox = new TextBox
            {
                ID = "NameTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GeognoSISTileLayer_Name_ToolTip", "Name"),
            };
            // Text boxes and drop-downs are added together with a separate Label whose text comes
            // from the matching label field, a resource key or a fallback.
            this.AddControlToEditView(this.m_nameTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_nameLabel, "LayersAdmin_GeognoSISTileLayer_Name", "Name")
            });

            // Check boxes carry their caption in their own Text with TextAlign.Left, and are added
            // without a separate Label.
            m_visibleCheckBox = new CheckBox()
            {
                ID = "VisibleCheckBox",
                Text = this.GetTextFromResources(this.m_visibleValueLabel, 
                    "LayersAdmin_GeognoSISTileLayer_Visible", "Is Visible"),
                TextAlign = TextAlign.Left
            };
            // InputAttributes puts the title on the inner input element rather than on the wrapper
            // that CheckBox renders around it.
            m_visibleCheckBox.InputAttributes.Add("title", GetTextFromResources(string.Empty,
                "LayersAdmin_GeognoSISTileLayer_Visible_ToolTip", "Visible"));
            this.AddControlToEditView(this.m_visibleCheckBox);

            // Only the tooltip uses string.Empty as the first argument; the visible label below
            // uses m_urlIDLabel.
            m_urlTextBox = new TextBox
            {
                ID = "URLTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GeognoSISTileLayer_URL_ToolTip", "URL")
            };
            this.AddControlToEditView(this.m_urlTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_urlIDLabel,
                    "LayersAdmin_GeognoSISTileLayer_URL", "URL")
            });

            m_copyrightTextBox = new TextBox
            {
                ID = "CopyrightTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GeognoSISTileLayer_CopyrightText_ToolTip", "Copyright")
            };
            this.AddControlToEditView(this.m_copyrightTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_copyrightLabel,
                    "LayersAdmin_GeognoSISTileLayer_CopyrightText", "Copyright Text")
            });

            // Whatever ends up in the Layer property is written as layerValue only when it is
            // non-empty.
            m_layerTextBox = new TextBox
            {
                ID = "LayerTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                   "LayersAdmin_GeognoSISTileLayer_Layer_ToolTip", "Layer")
            };
            this.AddControlToEditView(this.m_layerTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_layerLabel, "LayersAdmin_GeognoSISTileLayer_Layer", "Layer")
            });

            // Same check-box pattern as the visible check box; its setting corresponds to
            // isBaseLayerValue in the config string.
            m_baseLayerCheckBox = new CheckBox()
            {
                ID = "IsBaseLayerCheckBox",
                Text = this.GetTextFromResources(this.m_isBaseLayerLabel,
                    "LayersAdmin_GeognoSISTileLayer_IsBaseLayer", "Is Base Layer?"),
                TextAlign = TextAlign.Left
            };
            m_baseLayerCheckBox.InputAttributes.Add("title", this.GetTextFromResources(
                string.Empty, "LayersAdmin_GeognoSISTileLayer_IsBaseLayer_ToolTip", "Is Base Layer"));
            this.AddControlToEditView(this.m_baseLayerCheckBox);

            // Its setting corresponds to includeInLayerTreeValue in the config string.
            m_includeInLayerTreeCheckBox = new CheckBox()
            {
                ID = "IncludeInLayerTreeCheckBox",
                Text = this.GetTextFromResources(this.m_includeInLayerTreeLabel,
                    "LayersAdmin_GeognoSISTileLayer_IncludeInLayerTree", "Include in Layer Tree?"),
                TextAlign = TextAlign.Left
            };
            m_includeInLayerTreeCheckBox.InputAttributes.Add("title", GetTextFromResources(string.Empty,
                            "LayersAdmin_GeognoSISTileLayer_IncludeInLayerTree_ToolTip", "Include In Layer Tree"));
            this.AddControlToEditView(this.m_includeInLayerTreeCheckBox);

            // Projection choices come from the configuration store rather than from free text.
            m_projectionDropDownList = new DropDownList
            {
                ID = "ProjectionDropDownList",
                CssClass = this.ComboBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty, 
                    "LayersAdmin_GeognoSISTileLayer_Projection_ToolTip", "EPSG Code")
            };
            // The items are expected to expose Key and Value members: Key becomes the displayed
            // text and Value becomes the option value.
            this.m_projectionDropDownList.DataSource = myDB.GetAllProjections();
            this.m_projectionDropDownList.DataTextField = "Key";
            this.m_projectionDropDownList.DataValueField = "Value";
            // DataBind runs immediately, so the list already holds its items when it is added to
            // the edit view.
            this.m_projectionDropDownList.DataBind();
            this.AddControlToEditView(this.m_projectionDropDownList, new Label()
            {
                Text = this.GetTextFromResources(this.m_projectionIDLabel, 
                    "LayersAdmin_GeognoSISTileLayer_Projection", "EPSG Code")
            });

            // Image formats are loaded the same way as projections.
            m_imageFormatDropDownList = new DropDownList
            {
                ID = "ImageFormatDropDownList",
                CssClass = this.ComboBoxCssClass,
                ToolTip = this.GetTextFromResources(this.m_imageFormatIDLabel, 
                   "LayersAdmin_GeognoSISTileLayer_ImageFormat_ToolTip", "ImageFormat")
            };
            // Key is shown to the user and Value becomes the option value, as with the projection
            // list.
            this.m_imageFormatDropDownList.DataSource = myDB.GetAllImageFormats();
            this.m_imageFormatDropDownList.DataTextField = "Key";
            this.m_imageFormatDropDownList.DataValueField = "Value";
            this.m_imageFormatDropDownList.DataBind();
            // The label text comes from m_imageFormatIDLabel, the field exposed through
            // ImageFormatLabel.
            this.AddControlToEditView(this.m_imageFormatDropDownList, new Label()
            {
                Text = this.GetTextFromResources(this.m_imageFormatIDLabel,
                    "LayersAdmin_GeognoSISTileLayer_ImageFormat", "ImageFormat")
            });

            // The numeric settings below (factor, increment, initial size, origin, tile size,
            // buffer) are each entered in a plain text box with no validator attached.
            m_factorTextBox = new TextBox
            {
                ID = "FactorTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                   "LayersAdmin_GeognoSISTileLayer_Factor_ToolTip", "Factor")
            };
            this.AddControlToEditView(this.m_factorTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_factorLabel,
                    "LayersAdmin_GeognoSISTileLayer_Factor", "Factor")
            });

            // Increment and initial size are integers on the property side, unlike factor, which
            // is a double.
            m_incrementTextBox = new TextBox
            {
                ID = "IncrementTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GeognoSISTileLayer_Increment_ToolTip", "Increment"),
            };
            this.AddControlToEditView(this.m_incrementTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_incrementLabel,
                    "LayersAdmin_GeognoSISTileLayer_Increment", "Increment")
            });

            m_initialSizeTextBox = new TextBox
            {
                ID = "InitialSizeTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GeognoSISTileLayer_InitialSize_ToolTip", "Initial Size"),
            };
            this.AddControlToEditView(this.m_initialSizeTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_initialSizeLabel,
                    "LayersAdmin_GeognoSISTileLayer_InitialSize", "Initial Size")
            });

            // The two origin boxes correspond to the originXValue and originYValue keys.
            m_originXTextBox = new TextBox
            {
                ID = "OriginXTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GeognoSISTileLayer_OriginX_ToolTip", "Origin X"),
            };
            this.AddControlToEditView(this.m_originXTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_originXLabel,
                    "LayersAdmin_GeognoSISTileLayer_OriginX", "Origin X")
            });

            m_originYTextBox = new TextBox
            {
                ID = "OriginYTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GeognoSISTileLayer_OriginY_ToolTip", "Origin Y"),
            };
            this.AddControlToEditView(this.m_originYTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_originYLabel,
                    "LayersAdmin_GeognoSISTileLayer_OriginY", "Origin Y")
            });

            // The tile width and height boxes correspond to the tileWidthValue and tileHeightValue
            // keys.
            m_tileWidthTextBox = new TextBox
            {
                ID = "TileWidthTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                "LayersAdmin_GeognoSISTileLayer_TileWidth_ToolTip", "Tile Width"),
            }; 
            this.AddControlToEditView(this.m_tileWidthTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_tileWidthLabel,
                     "LayersAdmin_GeognoSISTileLayer_TileWidth", "Tile Width")
            });

            m_tileHeightTextBox = new TextBox
            {
                ID = "TileHeightTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                    "LayersAdmin_GeognoSISTileLayer_TileHeight_ToolTip", "Tile Height"),
            };
            this.AddControlToEditView(this.m_tileHeightTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_tileHeightLabel,
                    "LayersAdmin_GeognoSISTileLayer_TileHeight", "Tile Height" )
            });

            // Transition effects are loaded from the configuration store like the other two lists.
            m_transitionEffectDropDownList = new DropDownList
            {
                ID = "TransitionEffectDropDownList",
                CssClass = this.ComboBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                   "LayersAdmin_GeognoSISTileLayer_TransitionEffect_ToolTip", "Transition Effect")
            };
            // A selected value reaches the config string only through the TransitionEffect
            // property, quoted as transitionEffectValue.
            this.m_transitionEffectDropDownList.DataSource = myDB.GetAllTransitionEffects();
            this.m_transitionEffectDropDownList.DataTextField = "Key";
            this.m_transitionEffectDropDownList.DataValueField = "Value";
            this.m_transitionEffectDropDownList.DataBind();
            this.AddControlToEditView(this.m_transitionEffectDropDownList, new Label()
            {
                Text = this.GetTextFromResources(this.m_transitionEffectIDLabel,
                    "LayersAdmin_GeognoSISTileLayer_TransitionEffect", "Transition Effect")
            });

            // The buffer box is the last control added to the edit view, so it appears after the
            // transition effect list.
            m_bufferTextBox = new TextBox
            {
                ID = "BufferTextBox",
                CssClass = this.TextBoxCssClass,
                ToolTip = this.GetTextFromResources(string.Empty,
                   "LayersAdmin_GeognoSISTileLayer_Buffer_ToolTip", "Buffer"),
            };
            this.AddControlToEditView(this.m_bufferTextBox, new Label()
            {
                Text = this.GetTextFromResources(this.m_bufferLabel,
                     "LayersAdmin_GeognoSISTileLayer_Buffer", "Buffer")
            });
            #endregion
        }

        /// <summary>
        /// Overrides the base member with a fixed layer-type key for this control.
        /// </summary>
        protected override string GetLayerType()
        {
            return "TileServiceOverlays";
        }

        #region properties

        /// <summary>
        /// Gets or sets a value indicating if the underlying layer is visible in the client map.
        /// </summary>
        public bool VisibleValue
        {
            // Feeds the visibleValue key written by GetFieldValues.
            get { return this.m_visibleValue; }
            set { this.m_visibleValue = value; }
        }

        /// <summary>
        /// Gets or sets the url for the underlying geognosis tile service
        /// </summary>
        public string Url
        {
            // Always emitted as urlValue; null is passed on to the escaping helpers.
            get { return this.m_url; }
            set { this.m_url = value; }
        }

        /// <summary>
        /// Gets or sets the copyright for the underlying geognosis tile service
        /// </summary>
        public string Copyright
        {
            get { return this.m_copyright; }
            set { this.m_copyright = value; }
        }

        /// <summary>
        /// Gets or sets the layer for the underlying geognosis tile service
        /// </summary>
        public string Layer
        {
            // Setting null or an empty string removes layerValue from the config string.
            get { return this.m_layer; }
            set { this.m_layer = value; }
        }

        /// <summary>
        /// Gets or sets the boolean indicating if the layer is a base layer.
        /// </summary>
        public bool IsBaseLayer
        {
            // Defaults to true, unlike IncludeInLayerTree and VisibleValue.
            get { return this.m_isBaseLayer; }
            set { this.m_isBaseLayer = value; }
        }

        /// <summary>
        /// Gets or sets the boolean indicating if the layter is in the layer tree
        /// </summary>
        public bool IncludeInLayerTree
        {
            // Feeds the includeInLayerTreeValue key, written as true or false.
            get { return this.m_includeInLayerTree; }
            set { this.m_includeInLayerTree = value; }
        }

        /// <summary>
        /// Gets or sets the projection for the underlying geognosis tile service
        /// </summary>
        public string Projection
        {
            // Written inside single quotes without escaping; null or empty leaves projectionValue
            // out.
            get { return this.m_projection; }
            set { this.m_projection = value; }
        }

        /// <summary>
        /// Gets or sets the image format for the underlying geognosis tile service
        /// </summary>
        public string ImageFormat
        {
            // Same single-quote handling as Projection; null or empty leaves imageFormatValue out.
            get { return this.m_imageFormat; }
            set { this.m_imageFormat = value; }
        }

        /// <summary>
        /// Gets or sets the zoom factor for the underlying geognosis tile service
        /// </summary>
        public double Factor
        {
            // Setting -1 removes factorValue; any other value is printed with a dot as the decimal
            // separator.
            get { return this.m_factor; }
            set { this.m_factor = value; }
        }

        /// <summary>
        /// Gets or sets the zoom increment for the underlying geognosis tile service
        /// </summary>
        public int Increment
        {
            // Setting -1 removes incrementValue.
            get { return this.m_increment; }
            set { this.m_increment = value; }
        }

        /// <summary>
        /// Gets or sets the zoom initial size for the underlying geognosis tile service
        /// </summary>
        public int InitialSize
        {
            // Setting -1 removes initialSizeValue.
            get { return this.m_initialSize; }
            set { this.m_initialSize = value; }
        }

        /// <summary>
        /// Gets or sets the origin x value for the underlying geognosis tile service
        /// </summary>
        public double OriginX
        {
            // Setting -1 removes originXValue; 0 is written as a real value.
            get { return this.m_originX; }
            set { this.m_originX = value; }
        }

        /// <summary>
        /// Gets or sets the origin y value for the underlying geognosis tile service
        /// </summary>
        public double OriginY
        {
            // Setting -1 removes originYValue; 0 is written as a real value.
            get { return this.m_originY; }
            set { this.m_originY = value; }
        }

        /// <summary>
        /// Gets or sets the tile width for the underlying geognosis tile service
        /// </summary>
        public int TileWidth
        {
            // Setting -1 removes tileWidthValue.
            get { return this.m_tileWidth; }
            set { this.m_tileWidth = value; }
        }

        /// <summary>
        /// Gets or sets the tile height for the underlying geognosis tile service
        /// </summary>
        public int TileHeight
        {
            // Setting -1 removes tileHeightValue.
            get { return this.m_tileHeight; }
            set { this.m_tileHeight = value; }
        }

        /// <summary>
        /// Gets or sets the transition effect for the underlying geognosis tile service
        /// </summary>
        public string TransitionEffect
        {
            // Same single-quote handling as Projection; null or empty leaves transitionEffectValue
            // out.
            get { return this.m_transitionEffect; }
            set { this.m_transitionEffect = value; }
        }

        /// <summary>
        /// Gets or sets the buffered amount for the underlying geognosis tile service
        /// </summary>
        public int Buffer
        {
            // Zero and negative values are written as they are; only -1 removes bufferValue.
            get { return this.m_buffer; }
            set { this.m_buffer = value; }
        }

        /// <summary>
        /// The label properties are read only while CreateChildControls builds the form, so a value
        /// takes effect only if it is set before the child controls are created, for example in
        /// markup.
        /// </summary>
        public string NameLabel
        {
            get { return this.m_nameLabel; }
            set { this.m_nameLabel = value; }
        }

        /// <summary>
        /// Used as the first argument when building the visible check box caption.
        /// </summary>
        public string VisibleValueLabel
        {
            get { return this.m_visibleValueLabel; }
            set { this.m_visibleValueLabel = value; }
        }

        /// <summary>
        /// Backs m_urlIDLabel, which the URL label uses; the URL tooltip does not use it.
        /// </summary>
        public string UrlIDLabel
        {
            get { return this.m_urlIDLabel; }
            set { this.m_urlIDLabel = value; }
        }

        public string CopyrightLabel
        {
            get { return this.m_copyrightLabel; }
            set { this.m_copyrightLabel = value; }
        }

        public string LayerLabel
        {
            get { return this.m_layerLabel; }
            set { this.m_layerLabel = value; }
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

        /// <summary>
        /// Backs m_projectionIDLabel, used for the projection list's label.
        /// </summary>
        public string ProjectionIDLabel
        {
            get { return this.m_projectionIDLabel; }
            set { this.m_projectionIDLabel = value; }
        }

        /// <summary>
        /// Backs m_imageFormatIDLabel, which both the image format label and its tooltip pass as
        /// their first argument.
        /// </summary>
        public string ImageFormatLabel
        {
            get { return this.m_imageFormatIDLabel; }
            set { this.m_imageFormatIDLabel = value; }
        }

        public string FactorLabel
        {
            get { return this.m_factorLabel; }
            set { this.m_factorLabel = value; }
        }

        public string IncrementLabel
        {
            get { return this.m_incrementLabel; }
            set { this.m_incrementLabel = value; }
        }

        public string InitialSizeLabel
        {
            get { return this.m_initialSizeLabel; }
            set { this.m_initialSizeLabel = value; }
        }

        public string OriginXLabel
        {
            get { return this.m_originXLabel; }
            set { this.m_originXLabel = value; }
        }

        public string OriginYLabel
        {
            get { return this.m_originYLabel; }
            set { this.m_originYLabel = value; }
        }

        public string TileWidthLabel
        {
            get { return this.m_tileWidthLabel; }
            set { this.m_tileWidthLabel = value; }
        }

        public string TileHeightLabel
        {
            get { return this.m_tileHeightLabel; }
            set { this.m_tileHeightLabel = value; }
        }

        /// <summary>
        /// Backs m_transitionEffectIDLabel, used for the transition effect list's label.
        /// </summary>
        public string TransitionEffectLabel
        {
            get { return this.m_transitionEffectIDLabel; }
            set { this.m_transitionEffectIDLabel = value; }
        }

        /// <summary>
        /// Used as the first argument for the buffer box label, the last label built in
        /// CreateChildControls.
        /// </summary>
        public string BufferLabel
        {
            get { return this.m_bufferLabel; }
            set { this.m_bufferLabel = value; }
        }



        #endregion properties

        #endregion methods
    }
}
