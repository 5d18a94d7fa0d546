/*
 * Builds the admin form for adding or editing a WMS map layer, plus the configuration text that a
 * client-side script object receives to drive that form. The constructor registers the scripts and
 * the default script class. CreateChildControls builds the labelled text boxes, check boxes and
 * lookup-filled drop-down lists through the base class's edit-view helpers. GetConfig appends the
 * layer's current values, held in private fields set through the public properties, to the base
 * configuration as comma-separated key:value pairs. IsAdditionalLayer switches the script class
 * and leaves out two check boxes, so it has to be set before child controls are created and before
 * GetJSObject runs.
 */
using Talbenor.Configuration.Util;
using Talbenor.Web.UI.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
	/// <summary>
	/// A control to render the add/edit WMS layer form in the story admin area of CobraWeb.
	/// </summary>
	[
	ToolboxData("<{0}:WMSLayerControl runat=server></{0}:WMSLayerControl>"),
	ToolboxItem(true),
	PersistChildren(false),
	ParseChildren(ChildrenAsProperties = false)
	]
	public sealed class WMSLayerControl : EditableControlBase, INamingContainer
	{
		/// <summary>
		/// Any value of zero or above is written as buffer in GetFieldValues, so the default of 0
		/// is always sent unless a negative value is set to suppress the key.
		/// </summary>
		private int m_bufferValue = 0;
		/// <summary>
		/// Tile sizes start at 256 by 256, and GetFieldValues writes them whenever they are zero or
		/// above, so an unset layer still sends tileHeight:256 and tileWidth:256.
		/// </summary>
		private int m_tileHeightValue = 256;
		private int m_tileWidthValue = 256;
		/// <summary>
		/// With a default of 0 and a test of greater than -1, numOfZoomLevels:0 is sent unless a
		/// negative value is assigned.
		/// </summary>
		private int m_numZoomLevelsValue = 0;
		/// <summary>
		/// Read in two places: GetJSObject, to pick the script class, and CreateChildControls, to
		/// decide whether the base-layer and layer-tree check boxes exist. Both only see the value
		/// that is set before they run.
		/// </summary>
		private bool m_isAdditionalLayer = false;

		/// <summary>
		/// The default constructor.
		/// </summary>
		public WMSLayerControl()
		{
			// Default client script class for the form. GetJSObject may overwrite it for
			// additional layers just before the base class uses it.
			ControlClass = "Talbenor.UI.Admin.ManageLayers.WMSLayerControl";
			// Each entry pairs a short script name with the full embedded resource name it is
			// served from. The shared layer base script is added before the WMS script that builds
			// on it.
			ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
			ControlScriptCollection.Add("WMSLayerControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.WMSLayerControl.js");
			// Kept in a separate collection from the two control scripts above, so it is handled
			// apart from them.
			NonDebugScriptCollection.Add("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");

		}

		/// <summary>
		/// Gets the JavaScript object that is used to render this component.
		/// </summary>
		/// <returns>
		/// A string containing the JavaScript object.
		/// </returns>
		public override string GetJSObject()
		{
			// The swap has to happen before base.GetJSObject, which is what reads ControlClass.
			// Once set, the field keeps the additional-layer class for later calls on the same
			// instance.
			if (m_isAdditionalLayer)
			{
				ControlClass = "Talbenor.UI.Admin.ManageLayers.AdditionalWMSLayerControl";
			}

			return base.GetJSObject();
		}

		/// <summary>
		/// Gets the configuration for the control
		/// </summary>
		/// <returns></returns>
		public override string GetConfig()
		{
			List<string> configItems = GetFieldValues();

			return string.Format("{0},{1}", base.GetConfig(), string.Join(",", configItems.ToArray()));
		}

		protected override string GetControlTypeSpan()
		{
			// Adds a localised layer-type suffix after a dash in the admin heading. The resource
			// key falls back to the plain text WMS.
			return string.Format("<span class=\"adminLayerType\"> - {0}</span>", GetTextFromResources("", "LayersAdmin_Layer_Type_WMS", "WMS"));
		}

		/// <summary>
		/// Called by the ASP.NET framework to initialise child controls of this control.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Base controls are created first, so the WMS fields follow whatever the base edit
			// view already holds.
			base.CreateChildControls();

			// One config reader supplies the three drop-down lists below: projections, transition
			// effects and image formats. Each list is queried and bound every time child controls
			// are built.
			Configuration.Connectors.IDBConfigReader configReader = Configuration.Util.Utilities.GetConfigConnector();

			m_nameTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "NameTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_Name_ToolTip", "Name")
			};
			// The label text comes from GetTextFromResources, given the settable label property, a
			// resource key and a fallback string. This pattern repeats for every field below.
			AddControlToEditView(m_nameTextBox, new Label()
			{
				Text = GetTextFromResources(m_nameLabel, "LayersAdmin_WMS_Name", "Name")
			});

			// The URL and layer containers stay empty on the server. The lists of URLs and layers
			// reach the browser only through the urls and layers arrays that GetConfig writes.
			HtmlGenericControl urlsContainer = new HtmlGenericControl("div")
			{
				ID = "AddUrlsContainer"
			};
			urlsContainer.Attributes.Add("class", "adminFormField");
			Label addUrlsLabel = new Label()
			{
				Text = GetTextFromResources(m_urlLabel, "LayersAdmin_WMS_URL", "URL")
			};
			// A null label adds the bare container. The addUrlsLabel built just above is not
			// passed here.
			AddControlToEditView(urlsContainer, null);

			// A plain HTML button element rather than a server Button, so it has no server-side
			// click handler in this class. Its text can be overridden through
			// GetFromCapabilitiesButtonText.
			HtmlGenericControl getFromCapabilities = new HtmlGenericControl("button")
			{
				ID = "GetFromCapabilitiesButton",
				InnerText = GetTextFromResources(m_getFromCapabilitiesButtonText, "LayersAdmin_WMS_GetFromCapabilities", "Get info from capabilities")
			};
			getFromCapabilities.Attributes.Add("class", "adminFloatRight");
			// The button goes through AddFormButtons and then the single-argument
			// AddControlToEditView overload, so it is placed as a button row and not as a labelled
			// field.
			AddControlToEditView(AddFormButtons(getFromCapabilities));

			HtmlGenericControl layersContainer = new HtmlGenericControl("div")
			{
				ID = "AddLayersContainer"
			};
			
			layersContainer.Attributes.Add("class", "adminFormField");
			Label addLayersLabel = new Label()
			{
				Text = GetTextFromResources(m_layerLabel, "LayersAdmin_WMS_Layer", "Layers")
			};

			// Added with a null label, like the URL container. Its ID is what distinguishes it
			// from that container.
			AddControlToEditView(layersContainer, null);
			
			m_copyrightTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "CopyrightTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_Copyright_ToolTip", "Copyright")
			};
			AddControlToEditView(m_copyrightTextBox, new Label()
			{
				Text = GetTextFromResources(m_copyrightLabel, "LayersAdmin_WMS_Copyright", "Copyright")
			});

			m_bufferTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "BufferTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_Buffer_ToolTip", "Buffer")
			};
			AddControlToEditView(m_bufferTextBox, new Label()
			{
				Text = GetTextFromResources(m_bufferLabel, "LayersAdmin_WMS_Buffer", "Buffer")
			});

			m_versionTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "VersionTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_Version_ToolTip", "Version")
			};
			AddControlToEditView(m_versionTextBox, new Label()
			{
				Text = GetTextFromResources(m_versionLabel, "LayersAdmin_WMS_Version", "Version")
			});

			// For an additional layer these two check boxes are never created, and their fields
			// stay null. GetFieldValues still writes isBaseLayer and includeInLayerTree from the
			// stored values, whatever the layer type.
			if (!m_isAdditionalLayer)
			{
				m_isBaseLayerCheckBox = new System.Web.UI.WebControls.CheckBox()
				{
					ID = "IsBaseLayerCheckBox",
					Text = GetTextFromResources(m_isBaseLayerLabel, "LayersAdmin_WMS_IsBaseLayer", "Is Base Layer"),
					TextAlign = System.Web.UI.WebControls.TextAlign.Left
				};
				// InputAttributes places the title on the input element itself rather than on the
				// wrapper that ASP.NET renders around a CheckBox, so the tooltip appears over the
				// box.
				m_isBaseLayerCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMS_IsBaseLayer_ToolTip", "Is Base Layer"));
				AddControlToEditView(m_isBaseLayerCheckBox);

				m_includeInLayerTreeCheckBox = new System.Web.UI.WebControls.CheckBox()
				{
					ID = "IncludeInLayerTreeCheckBox",
					Text = GetTextFromResources(m_includeInLayerTreeLabel, "LayersAdmin_WMS_IncludeInLayerTree", "Include In Layer Tree"),
					TextAlign = System.Web.UI.WebControls.TextAlign.Left
				};
				m_includeInLayerTreeCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMS_IncludeInLayerTree_ToolTip", "Include In Layer Tree"));

				AddControlToEditView(m_includeInLayerTreeCheckBox);
			}

			// Check boxes put their text in the Text property with TextAlign.Left, instead of
			// taking a separate Label as the text boxes do, so the caption sits before the box.
			m_visibleCheckBox = new System.Web.UI.WebControls.CheckBox()
			{
				ID = "VisibleCheckBox",
				Text = GetTextFromResources(m_visibleLabel, "LayersAdmin_WMS_Visible", "Visible"),
				TextAlign = System.Web.UI.WebControls.TextAlign.Left
			};
			m_visibleCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMS_Visible_ToolTip", "Visible"));
			AddControlToEditView(m_visibleCheckBox);

			m_singleTileCheckBox = new System.Web.UI.WebControls.CheckBox()
			{
				ID = "SingleTileCheckBox",
				Text = GetTextFromResources(m_singleTileLabel, "LayersAdmin_WMS_SingleTile", "Single Tile"),
				TextAlign = System.Web.UI.WebControls.TextAlign.Left
			};
			m_singleTileCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMS_SingleTile_ToolTip", "Single Tile"));
			AddControlToEditView(m_singleTileCheckBox);

			m_projectionIDDropDownList = new System.Web.UI.WebControls.DropDownList()
			{
				ID = "ProjectionDropDownList",
				CssClass = ComboBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_Projection_ToolTip", "Projection")
			};
			// The lookup result is bound as key/value pairs. Key is shown to the user and Value
			// becomes the option value, which is why each of the three lists sets both field names
			// before calling DataBind.
			m_projectionIDDropDownList.DataSource = configReader.GetAllProjections();
			m_projectionIDDropDownList.DataTextField = "Key";
			m_projectionIDDropDownList.DataValueField = "Value";
			// DataBind runs at once, so the options exist as soon as the control is added. A later
			// state restore can then select among them.
			m_projectionIDDropDownList.DataBind();
			AddControlToEditView(m_projectionIDDropDownList, new Label()
			{
				Text = GetTextFromResources(m_projectionIDLabel, "LayersAdmin_WMS_Projection", "Projection")
			});

			m_transitionEffectIDDropDownList = new DropDownList()
			{
				ID = "TransitionEffectDropDownList",
				CssClass = ComboBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_TransitionEffect_ToolTip", "Transition Effect")
			};
			// Same binding pattern as the projection list, with a different lookup from the config
			// reader.
			m_transitionEffectIDDropDownList.DataSource = configReader.GetAllTransitionEffects();
			m_transitionEffectIDDropDownList.DataTextField = "Key";
			m_transitionEffectIDDropDownList.DataValueField = "Value";
			m_transitionEffectIDDropDownList.DataBind();
			AddControlToEditView(m_transitionEffectIDDropDownList, new Label()
			{
				Text = GetTextFromResources(m_transitionEffectIDLabel, "LayersAdmin_WMS_TransitionEffect", "Transition Effect")
			});

			m_imageFormatIDDropDownList = new DropDownList()
			{
				ID = "ImageFormatDropDownList",
				CssClass = ComboBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_ImageFormat_ToolTip", "ImageFormat")
			};
			// Same binding pattern again, this time for the list of image formats.
			m_imageFormatIDDropDownList.DataSource = configReader.GetAllImageFormats();
			m_imageFormatIDDropDownList.DataTextField = "Key";
			m_imageFormatIDDropDownList.DataValueField = "Value";
			m_imageFormatIDDropDownList.DataBind();
			AddControlToEditView(m_imageFormatIDDropDownList, new Label()
			{
				Text = GetTextFromResources(m_imageFormatIDLabel, "LayersAdmin_WMS_ImageFormat", "ImageFormat")
			});

			m_showLegendButtonCheckBox = new System.Web.UI.WebControls.CheckBox()
			{
				ID = "ShowLegendButtonCheckBox",
				Text = GetTextFromResources(m_showLegendButtonLabel, "LayersAdmin_WMS_ShowLegendButton", "Show Legend Button"),
				TextAlign = System.Web.UI.WebControls.TextAlign.Left
			};
			m_showLegendButtonCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMS_ShowLegendButton_ToolTip", "Show Legend Button"));
			AddControlToEditView(m_showLegendButtonCheckBox);

			m_imageCheckboxCheckBox = new System.Web.UI.WebControls.CheckBox()
			{
				ID = "ImageCheckBox",
				Text = GetTextFromResources(m_imageCheckboxLabel, "LayersAdmin_WMS_ImageCheckBox", "Image Checkbox"),
				TextAlign = System.Web.UI.WebControls.TextAlign.Left
			};
			m_imageCheckboxCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMS_ImageCheckBox_ToolTip", "Image Checkbox"));
			AddControlToEditView(m_imageCheckboxCheckBox);
            			
			// This is the only text box created without TextBoxCssClass.
			m_legendUrlTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "LegendUrlTextBox",
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_LegendURL_ToolTip", "Legend Url")
			};
			AddControlToEditView(m_legendUrlTextBox, new Label()
			{
				Text = GetTextFromResources(m_legendUrlLabel, "LayersAdmin_WMS_LegendURL", "Legend Url")
			});
            
            m_legendImageWidthTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "LegendImageWidthTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_LegendImageWidth_ToolTip", "Legend Image Width")
			};
			AddControlToEditView(m_legendImageWidthTextBox, new Label()
			{
				Text = GetTextFromResources(m_legendImageWidthLabel, "LayersAdmin_WMS_LegendImageWidth", "Legend Image Width")
			});
            			
			// Its resource keys use LayersImageHeight, not LegendImageHeight, so translations have
			// to be stored under those names.
			m_legendImageHeightTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "LegendImageHeightTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_LayersImageHeight_ToolTip", "Legend Image Height")
			};
			AddControlToEditView(m_legendImageHeightTextBox, new Label()
			{
				Text = GetTextFromResources(m_legendImageHeightLabel, "LayersAdmin_WMS_LayersImageHeight", "Legend Image Height")
			});
            
			m_exceptionsTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "ExceptionsTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_Exceptions_ToolTip", "Exceptions")
			};
			AddControlToEditView(m_exceptionsTextBox, new Label()
			{
				Text = GetTextFromResources(m_exceptionsLabel, "LayersAdmin_WMS_Exceptions", "Exceptions")
			});

			m_abstractTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "AbstractTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_Abstract_ToolTip", "Abstract")
			};
			AddControlToEditView(m_abstractTextBox, new Label()
			{
				Text = GetTextFromResources(m_abstractLabel, "LayersAdmin_WMS_Abstract", "Abstract")
			});

			m_tileWidthTextBox = new TextBox()
			{
				ID = "TileWidthTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_TileWidth_ToolTip", "Tile Width")
			};
			AddControlToEditView(m_tileWidthTextBox, new Label()
			{
				Text = GetTextFromResources(m_tileWidthLabel, "LayersAdmin_WMS_TileWidth", "Tile Width")
			});

			m_tileHeightTextBox = new TextBox()
			{
				ID = "TileHeightTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_TileHeight_ToolTip", "Tile Height")
			};
			AddControlToEditView(m_tileHeightTextBox, new Label()
			{
				Text = GetTextFromResources(m_tileHeightLabel, "LayersAdmin_WMS_TileHeight", "Tile Height")
			});

			m_displayOutsideMaxExtentCheckBox = new System.Web.UI.WebControls.CheckBox()
			{
				ID = "DisplayOutsideMaxExtentCheckBox",
				Text = GetTextFromResources(m_displayOutsideMaxExtentLabel, "LayersAdmin_WMS_DisplayOutsideMaxExtent", "Display Outside Max Extent"),
				TextAlign = System.Web.UI.WebControls.TextAlign.Left
			};
			m_displayOutsideMaxExtentCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_WMS_DisplayOutsideMaxExtent_ToolTip", "Display Outside Max Extent"));
			AddControlToEditView(m_displayOutsideMaxExtentCheckBox);

			m_numZoomLevelsTextBox = new System.Web.UI.WebControls.TextBox()
			{
				ID = "NumZoomLevelsTextBox",
				CssClass = TextBoxCssClass,
				ToolTip = GetTextFromResources("", "LayersAdmin_WMS_NumZoomLevels_ToolTip", "Num Zoom Levels")
			};
			AddControlToEditView(m_numZoomLevelsTextBox, new Label()
			{
				Text = GetTextFromResources(m_numZoomLevelsLabel, "LayersAdmin_WMS_NumZoomLevels", "Num Zoom Levels")
			});

			// The four proxy fields reuse the XYZLayer resource keys, so they share text with that
			// form.
			m_useProxyCheckBox = new System.Web.UI.WebControls.CheckBox()
			{
				ID = "UseProxyCheckBox",
				Text = GetTextFromResources(m_useProxyLabel, "LayersAdmin_XYZLayer_UseProxy", "Use Authenticated Proxy?"),
				TextAlign = System.Web.UI.WebControls.TextAlign.Left
			};
			AddControlToEditView(m_useProxyCheckBox);

			m_proxyUrlTextBox = new System.Web.UI.WebControls.TextBox
			{
				ID = "ProxyUrlTextBox",
				CssClass = TextBoxCssClass,
			};
			AddControlToEditView(m_proxyUrlTextBox, new Label()
			{
				Text = GetTextFromResources(m_proxyUrlLabel, "LayersAdmin_XYZLayer_ProxyUrl", "Proxy Url")
			});

			m_proxyUserNameTextBox = new System.Web.UI.WebControls.TextBox
			{
				ID = "ProxyUserNameTextBox",
				CssClass = TextBoxCssClass
			};
			AddControlToEditView(m_proxyUserNameTextBox, new Label()
			{
				Text = GetTextFromResources(m_proxyUserNameLabel, "LayersAdmin_XYZLayer_ProxyUserName", "Proxy User Name")
			});

			// Password mode makes the browser mask what is typed, and ASP.NET does not write a
			// password box's value back into the page. GetFieldValues also sends an empty
			// proxyPassword.
			m_proxyPasswordTextBox = new System.Web.UI.WebControls.TextBox
			{
				ID = "ProxyPasswordTextBox",
				CssClass = TextBoxCssClass,
				TextMode = System.Web.UI.WebControls.TextBoxMode.Password
			};
			AddControlToEditView(m_proxyPasswordTextBox, new Label()
			{
				Text = GetTextFromResources(m_proxyPasswordLabel, "LayersAdmin_XYZLayer_ProxyPassword", "Proxy Password")
			});
		}

		/// <summary>
		/// Builds one key:value string per setting, in a fixed order. String values pass through
		/// EscapeInvalidJavascriptChars and then GetJsonString, booleans are written as lower-case
		/// true or false, and integers are written bare. Some keys are left out when their value is
		/// empty or negative.
		/// </summary>
		private List<string> GetFieldValues()
		{
			List<string> configItems = new List<string>();

			// The name is always written. NameValue comes from the base class and is not checked
			// for null here.
			configItems.Add(string.Format("nameValue:{0}", GetJsonString(EscapeInvalidJavascriptChars(NameValue))));
			
			// A null or empty array leaves the urls key out entirely, rather than sending an empty
			// array.
			if (m_urlValue != null && m_urlValue.Length > 0)
			{
				string urlString = "urls: [";

				foreach (string url in m_urlValue)
				{
					// Every element is written with a trailing comma. The TrimEnd below drops the
					// comma after the last one, so two URLs a and b give urls: [A,B], where A and
					// B are their encoded forms.
					urlString += string.Format("{0},", GetJsonString(EscapeInvalidJavascriptChars(url)));
				}

				urlString = urlString.TrimEnd(',');

				urlString += "]";
				configItems.Add(urlString);
			}

			configItems.Add(string.Format("copyright:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_copyrightValue))));

			configItems.Add(string.Format("version:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_versionValue))));

			// The test is greater than -1, so zero is sent and only negative values leave the key
			// out.
			if (m_bufferValue > -1)
			{
				configItems.Add(string.Format("buffer:{0}", m_bufferValue));
			}

			// bool.ToString gives True or False, and ToLower turns that into a JavaScript literal.
			// For example, true becomes isBaseLayer:true.
			configItems.Add(string.Format("isBaseLayer:{0}", m_isBaseLayerValue.ToString().ToLower()));

			configItems.Add(string.Format("includeInLayerTree:{0}", m_includeInLayerTreeValue.ToString().ToLower()));

			configItems.Add(string.Format("visible:{0}", m_visibleValue.ToString().ToLower()));

			configItems.Add(string.Format("singleTile:{0}", m_singleTileValue.ToString().ToLower()));

			if (!string.IsNullOrEmpty(m_projectionValue))
			{
				configItems.Add(string.Format("projection:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_projectionValue))));
			}

			if (!string.IsNullOrEmpty(m_transitionEffectValue))
			{
				configItems.Add(string.Format("transitionEffect:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_transitionEffectValue))));
			}

			if (!string.IsNullOrEmpty(m_imageFormatValue))
			{
				configItems.Add(string.Format("imageFormat:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_imageFormatValue))));
			}

			configItems.Add(string.Format("showLegendButton:{0}", m_showLegendButtonValue.ToString().ToLower()));

			configItems.Add(string.Format("imageCheckbox:{0}", m_imageCheckboxValue.ToString().ToLower()));

			if (!string.IsNullOrEmpty(m_legendUrlValue))
			{
			    configItems.Add(string.Format("legendUrl:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_legendUrlValue))));
			}

			// Legend height and width have no initializer, so they start at 0 and are sent as 0
			// until a negative value is assigned.
			if (m_legendImageHeightValue > -1)
			{
				configItems.Add(string.Format("legendImageHeight:{0}", m_legendImageHeightValue));
			}

		    if (m_legendImageWidthValue > -1)
		    {
		        configItems.Add(string.Format("legendImageWidth:{0}", m_legendImageWidthValue));
		    }
		    
			// Exceptions and abstract are always written. The abstract goes out under the key
			// layerAbstract, not abstract.
			configItems.Add(string.Format("exceptions:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_exceptionsValue))));

			configItems.Add(string.Format("layerAbstract:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_abstractValue))));
			
			if (m_tileHeightValue > -1)
			{
				configItems.Add(string.Format("tileHeight:{0}", m_tileHeightValue));
			}

			if (m_tileWidthValue > -1)
			{
				configItems.Add(string.Format("tileWidth:{0}", m_tileWidthValue));
			}

			configItems.Add(string.Format("displayOutsideMaxExtent:{0}", m_displayOutsideMaxExtentValue.ToString().ToLower()));

			if (m_numZoomLevelsValue > -1)
			{
				// The key is numOfZoomLevels, which differs from the property name
				// NumZoomLevelsValue.
				configItems.Add(string.Format("numOfZoomLevels:{0}", m_numZoomLevelsValue));
			}

			// The three dialog texts exist only as configuration for the client. Each uses the
			// settable property, then the resource key, then the English fallback, and each is
			// escaped and encoded like any other string.
			configItems.Add(string.Format("selectLayerButtonText: {0}", GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_selectLayerButtonText, "LayersAdmin_WMS_SelectLayers", "Select Layers")))));

			configItems.Add(string.Format("closeSelectLayerButtonText: {0}", GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_closeSelectLayerButtonText, "LayersAdmin_WMS_CloseSelectLayers", "Close")))));

			configItems.Add(string.Format("selectLayerDialogText: {0}", GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_selectLayerDialogText, "LayersAdmin_WMS_SelectLayersDialogText", "Please select layers to display:")))));

			// Built the same way as urls: left out when null or empty, each element encoded and
			// followed by a comma, and the final comma trimmed before the closing bracket.
			if (m_layersValue != null && m_layersValue.Length > 0)
			{
				string layersString = "layers: [";

				foreach (string layer in m_layersValue)
				{
					layersString += string.Format("{0},", GetJsonString(EscapeInvalidJavascriptChars(layer)));
				}

				layersString = layersString.TrimEnd(',');

				layersString += "]";
				configItems.Add(layersString);
			}

			// useProxy, proxyUrl and proxyUserName are always written, whether or not the proxy is
			// enabled.
			configItems.Add(string.Format("useProxy:{0}", m_useProxy.ToString().ToLower()));

			configItems.Add(string.Format("proxyUrl:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_proxyUrl))));

			configItems.Add(string.Format("proxyUserName:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_proxyUserName))));

			// The stored password never goes to the browser; an empty one sent back keeps it.
			configItems.Add(string.Format("proxyPassword:{0}", GetJsonString(string.Empty)));

			return configItems;
		}

		/// <summary>
		/// Layer type name handed to the base class. This control reports WMSOverlays.
		/// </summary>
		protected override string GetLayerType()
		{
			return "WMSOverlays";
		}
        
        /// <summary>
        /// These proxy properties only store values. GetFieldValues reads UseProxy, ProxyUrl and
        /// ProxyUserName, and never sends ProxyPassword.
        /// </summary>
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

		/// <summary>
		/// Set this before CreateChildControls and GetJSObject run. It picks the additional-layer
		/// script class and leaves out the base-layer and layer-tree check boxes.
		/// </summary>
		public bool IsAdditionalLayer
		{
			get { return m_isAdditionalLayer; }
			set { m_isAdditionalLayer = value; }
		}

		/// <summary>
		/// Null or empty leaves the urls key out of the configuration. Otherwise each entry becomes
		/// one element of the urls array.
		/// </summary>
		public string[] UrlValue
		{
			get { return m_urlValue; }
			set { m_urlValue = value; }
		}

		/// <summary>
		/// Handled in the same way as UrlValue, under the layers key.
		/// </summary>
		public string[] LayersValue
		{
			get { return m_layersValue; }
			set { m_layersValue = value; }
		}

		public string CopyrightValue
		{
			get { return m_copyrightValue; }
			set { m_copyrightValue = value; }
		}

		/// <summary>
		/// Negative values remove buffer from the configuration, and zero or more are sent as they
		/// are.
		/// </summary>
		public int BufferValue
		{
			get { return m_bufferValue; }
			set { m_bufferValue = value; }
		}

		public string VersionValue
		{
			get { return m_versionValue; }
			set { m_versionValue = value; }
		}

		public bool IsBaseLayerValue
		{
			get { return m_isBaseLayerValue; }
			set { m_isBaseLayerValue = value; }
		}

		public bool IncludeInLayerTreeValue
		{
			get { return m_includeInLayerTreeValue; }
			set { m_includeInLayerTreeValue = value; }
		}

		public bool VisibleValue
		{
			get { return m_visibleValue; }
			set { m_visibleValue = value; }
		}

		public bool SingleTileValue
		{
			get { return m_singleTileValue; }
			set { m_singleTileValue = value; }
		}

		/// <summary>
		/// Null or empty leaves the projection key out. The same rule holds for
		/// TransitionEffectValue and ImageFormatValue.
		/// </summary>
		public string ProjectionValue
		{
			get { return m_projectionValue; }
			set { m_projectionValue = value; }
		}

		public string TransitionEffectValue
		{
			get { return m_transitionEffectValue; }
			set { m_transitionEffectValue = value; }
		}

		public string ImageFormatValue
		{
			get { return m_imageFormatValue; }
			set { m_imageFormatValue = value; }
		}

		public bool ShowLegendButtonValue
		{
			get { return m_showLegendButtonValue; }
			set { m_showLegendButtonValue = value; }
		}

		public bool ImageCheckboxValue
		{
			get { return m_imageCheckboxValue; }
			set { m_imageCheckboxValue = value; }
		}

		public string LegendUrlValue
		{
			get { return m_legendUrlValue; }
			set { m_legendUrlValue = value; }
		}

	    /// <summary>
	    /// Negative values remove legendImageHeight from the configuration. LegendImageWidthValue
	    /// follows the same rule.
	    /// </summary>
	    public int LegendImageHeightValue
	    {
	        get { return m_legendImageHeightValue; }
	        set { m_legendImageHeightValue = value; }
	    }
	    
        public int LegendImageWidthValue
	    {
	        get { return m_legendImageWidthValue; }
	        set { m_legendImageWidthValue = value; }
	    }

		public string ExceptionsValue
		{
			get { return m_exceptionsValue; }
			set { m_exceptionsValue = value; }
		}

		/// <summary>
		/// Written under the key layerAbstract.
		/// </summary>
		public string AbstractValue
		{
			get { return m_abstractValue; }
			set { m_abstractValue = value; }
		}
		/// <summary>
		/// Starts at 256. Negative values remove tileHeight from the configuration, and
		/// TileWidthValue follows the same rule.
		/// </summary>
		public int TileHeightValue
		{
			get { return m_tileHeightValue; }
			set { m_tileHeightValue = value; }
		}
		public int TileWidthValue
		{
			get { return m_tileWidthValue; }
			set { m_tileWidthValue = value; }
		}

		public bool DisplayOutsideMaxExtentValue
		{
			get { return m_displayOutsideMaxExtentValue; }
			set { m_displayOutsideMaxExtentValue = value; }
		}

		/// <summary>
		/// Starts at 0 and is sent as numOfZoomLevels. A negative value removes it.
		/// </summary>
		public int NumZoomLevelsValue
		{
			get { return m_numZoomLevelsValue; }
			set { m_numZoomLevelsValue = value; }
		}

		public string IdLabel
		{
			get { return m_idLabel; }
			set { m_idLabel = value; }
		}

		/// <summary>
		/// The label properties are passed first to GetTextFromResources, together with a resource
		/// key and a fallback, when the matching field is built.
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

		public string CopyrightLabel
		{
			get { return m_copyrightLabel; }
			set { m_copyrightLabel = value; }
		}

		public string BufferLabel
		{
			get { return m_bufferLabel; }
			set { m_bufferLabel = value; }
		}

		public string VersionLabel
		{
			get { return m_versionLabel; }
			set { m_versionLabel = value; }
		}

		public string IsBaseLayerLabel
		{
			get { return m_isBaseLayerLabel; }
			set { m_isBaseLayerLabel = value; }
		}

		public string IncludeInLayerTreeLabel
		{
			get { return m_includeInLayerTreeLabel; }
			set { m_includeInLayerTreeLabel = value; }
		}

		public string VisibleLabel
		{
			get { return m_visibleLabel; }
			set { m_visibleLabel = value; }
		}

		public string ProjectionIDLabel
		{
			get { return m_projectionIDLabel; }
			set { m_projectionIDLabel = value; }
		}

		public string TransitionEffectIDLabel
		{
			get { return m_transitionEffectIDLabel; }
			set { m_transitionEffectIDLabel = value; }
		}

		public string ImageFormatIDLabel
		{
			get { return m_imageFormatIDLabel; }
			set { m_imageFormatIDLabel = value; }
		}

		public string ShowLegendButtonLabel
		{
			get { return m_showLegendButtonLabel; }
			set { m_showLegendButtonLabel = value; }
		}

		public string ImageCheckboxLabel
		{
			get { return m_imageCheckboxLabel; }
			set { m_imageCheckboxLabel = value; }
		}

		public string LegendUrlLabel
		{
			get { return m_legendUrlLabel; }
			set { m_legendUrlLabel = value; }
		}

		public string LegendImageHeightLabel
		{
		    get { return m_legendImageHeightLabel; }
		    set { m_legendImageHeightLabel = value; }
		}
        
        public string LegendImageWidthLabel
		{
		    get { return m_legendImageWidthLabel; }
		    set { m_legendImageWidthLabel = value; }
		}

		public string ExceptionsLabel
		{
			get { return m_exceptionsLabel; }
			set { m_exceptionsLabel = value; }
		}

		public string AbstractLabel
		{
			get { return m_abstractLabel; }
			set { m_abstractLabel = value; }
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

		public string DisplayOutsideMaxExtentLabel
		{
			get { return m_displayOutsideMaxExtentLabel; }
			set { m_displayOutsideMaxExtentLabel = value; }
		}

		public string NumZoomLevelsLabel
		{
			get { return m_numZoomLevelsLabel; }
			set { m_numZoomLevelsLabel = value; }
		}

		/// <summary>
		/// Used only in the configuration, as selectLayerButtonText, with resource and fallback
		/// text in the same way as the labels.
		/// </summary>
		public string SelectLayerButtonText
		{
			get { return m_selectLayerButtonText; }
			set { m_selectLayerButtonText = value; }
		}

		public string CloseSelectLayerButtonText
		{
			get { return m_closeSelectLayerButtonText; }
			set { m_closeSelectLayerButtonText = value; }
		}

		public string SelectLayerDialogText
		{
			get { return m_selectLayerDialogText; }
			set { m_selectLayerDialogText = value; }
		}

		/// <summary>
		/// Supplies the text of the get-from-capabilities button, through GetTextFromResources with
		/// its own resource key and fallback.
		/// </summary>
		public string GetFromCapabilitiesButtonText
		{
			get
			{
				return m_getFromCapabilitiesButtonText;
			}
			set
			{
				m_getFromCapabilitiesButtonText = value;
			}
		}

		#region Private members

		/// <summary>
		/// The values behind the public properties, which GetFieldValues serializes. Reference
		/// types start as null and value types start as zero or false.
		/// </summary>
		private string[] m_urlValue;
		private string[] m_layersValue;
		private string m_copyrightValue;
		private string m_versionValue;
		private bool m_isBaseLayerValue;
		private bool m_includeInLayerTreeValue;
		private bool m_visibleValue;
		private bool m_singleTileValue;
		private string m_projectionValue;
		private string m_transitionEffectValue;
		private string m_imageFormatValue;
		private bool m_showLegendButtonValue;
		private bool m_imageCheckboxValue;
		private string m_legendUrlValue;
		private int m_legendImageHeightValue;
		private int m_legendImageWidthValue;
		private string m_exceptionsValue;
		private string m_abstractValue;
		private bool m_displayOutsideMaxExtentValue;

		#endregion

		#region Private labels

		/// <summary>
		/// Optional overrides for the field captions and dialog texts, each passed into
		/// GetTextFromResources.
		/// </summary>
		private string m_idLabel;
		private string m_nameLabel;
		private string m_urlLabel;
		private string m_layerLabel;
		private string m_copyrightLabel;
		private string m_bufferLabel;
		private string m_versionLabel;
		private string m_isBaseLayerLabel;
		private string m_includeInLayerTreeLabel;
		private string m_visibleLabel;
		private string m_singleTileLabel;
		private string m_projectionIDLabel;
		private string m_transitionEffectIDLabel;
		private string m_imageFormatIDLabel;
		private string m_showLegendButtonLabel;
		private string m_imageCheckboxLabel;
		private string m_legendUrlLabel;
		private string m_legendImageHeightLabel;
		private string m_legendImageWidthLabel;
		private string m_exceptionsLabel;
		private string m_abstractLabel;
		private string m_tileHeightLabel;
		private string m_tileWidthLabel;
		private string m_displayOutsideMaxExtentLabel;
		private string m_numZoomLevelsLabel;
		private string m_selectLayerButtonText;
		private string m_closeSelectLayerButtonText;
		private string m_selectLayerDialogText;
		private string m_getFromCapabilitiesButtonText;
		#endregion

		#region Controls

		/// <summary>
		/// References to the child controls, assigned in CreateChildControls. Until then they are
		/// null, and the two check boxes skipped for additional layers stay null.
		/// </summary>
		private System.Web.UI.WebControls.TextBox m_nameTextBox;
		private System.Web.UI.WebControls.TextBox m_copyrightTextBox;
		private System.Web.UI.WebControls.TextBox m_bufferTextBox;
		private System.Web.UI.WebControls.TextBox m_versionTextBox;
		private System.Web.UI.WebControls.CheckBox m_isBaseLayerCheckBox;
		private System.Web.UI.WebControls.CheckBox m_includeInLayerTreeCheckBox;
		private System.Web.UI.WebControls.CheckBox m_visibleCheckBox;
		private System.Web.UI.WebControls.DropDownList m_projectionIDDropDownList;
		private System.Web.UI.WebControls.DropDownList m_transitionEffectIDDropDownList;
		private System.Web.UI.WebControls.DropDownList m_imageFormatIDDropDownList;
		private System.Web.UI.WebControls.CheckBox m_showLegendButtonCheckBox;
		private System.Web.UI.WebControls.CheckBox m_imageCheckboxCheckBox;
		private System.Web.UI.WebControls.CheckBox m_singleTileCheckBox;
		private System.Web.UI.WebControls.TextBox m_legendUrlTextBox;
		private System.Web.UI.WebControls.TextBox m_legendImageHeightTextBox;
		private System.Web.UI.WebControls.TextBox m_legendImageWidthTextBox;
		private System.Web.UI.WebControls.TextBox m_exceptionsTextBox;
		private System.Web.UI.WebControls.TextBox m_abstractTextBox;
		private System.Web.UI.WebControls.TextBox m_tileHeightTextBox;
		private System.Web.UI.WebControls.TextBox m_tileWidthTextBox;
		private System.Web.UI.WebControls.CheckBox m_displayOutsideMaxExtentCheckBox;
		private System.Web.UI.WebControls.TextBox m_numZoomLevelsTextBox;

		#endregion

		#region Proxy Controls
        /// <summary>
        /// The proxy label fields take part in the caption lookup for the proxy inputs, like the
        /// other labels.
        /// </summary>
        private string m_useProxyLabel;
		private System.Web.UI.WebControls.CheckBox m_useProxyCheckBox;
		
        private string m_proxyUrlLabel;
        private System.Web.UI.WebControls.TextBox m_proxyUrlTextBox;

		private string m_proxyUserNameLabel;
        private System.Web.UI.WebControls.TextBox m_proxyUserNameTextBox;

		private string m_proxyPasswordLabel;
        private System.Web.UI.WebControls.TextBox m_proxyPasswordTextBox;
		
		/// <summary>
		/// Values behind UseProxy, ProxyUrl, ProxyUserName and ProxyPassword. Of these, only the
		/// first three are serialized.
		/// </summary>
		private bool m_useProxy;
        private string m_proxyUrl;
        private string m_proxyUserName;
        private string m_proxyPassword;
		#endregion
	}
}
