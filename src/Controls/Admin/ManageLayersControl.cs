/*
 * Builds the admin editing UI for a map's overlays: each configured overlay gets a matching
 * per-type editable layer control, filled from that overlay's settings. In the normal page life
 * cycle, CreateChildControls loads the map configuration and binds its overlays to a repeater. The
 * repeater's item event then places each created control inside a DIV container made in the
 * constructor. GetLayerControls is a second path: it reloads the map configuration identified by
 * its argument and returns one string holding each layer control's rendered HTML, each followed by
 * a script block with that control's JavaScript object. Both paths share GetLayerControl, which
 * picks the control class by the overlay's exact runtime type and copies in the CSS class values
 * set through this control's properties.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// A toolbox control for managing the properties of any layer Added to a map, via the UI.
    /// </summary>
    /// 
    [
    ToolboxData("<{0}:ManageLayersControl runat=server></{0}:ManageLayersControl>"),
    ToolboxItem(true),
    PersistChildren(false),
    ParseChildren(ChildrenAsProperties = false)
    ]
    public sealed class ManageLayersControl : AdminControlBase, INamingContainer
    {

        /// <summary>
        /// Created and data-bound in CreateChildControls. It is not added to this control's
        /// Controls here; its job is to raise ItemDataBound once per overlay, and that handler
        /// moves the built layer controls into the container DIV.
        /// </summary>
        private Repeater m_layerRepeater;
        /// <summary>
        /// Holds the map configuration argument most recently passed to GetLayerControls.
        /// </summary>
        private string m_currentMapId;
        /// <summary>
        /// Container DIV with the ID layersControlList. Every layer control built during data
        /// binding is added as a child of this element, not of the repeater items.
        /// </summary>
        private HtmlGenericControl m_topListControl;

        /// <summary>
        /// Copied into the TextBoxCssClass of every layer control at the moment GetLayerControl
        /// builds it, so a value set afterwards does not reach controls that already exist. It
        /// starts empty.
        /// </summary>
        private string m_textBoxCssClass = "";
        /// <summary>
        /// Same copy-at-build rule as the text box class, applied to ComboBoxCssClass on each layer
        /// control.
        /// </summary>
        private string m_comboBoxCssClass = "";
        /// <summary>
        /// Initialises the control, its script and the container that holds the layer list.
        /// </summary>
        public ManageLayersControl()
        {
            ControlClass = "Talbenor.UI.Admin.ManageLayers.ManageLayersControl";
            IdPrefix = "Talbenor.UI.Admin.LayerControls.";

            // Registers the client script under its file name together with its resource name in
            // the collection inherited from the base class.
            this.ControlScriptCollection.Add("ManageLayersControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.ManageLayersControl.js");

            // The container is created and added in the constructor, so it is already in place
            // when ItemDataBound adds layer controls to it during CreateChildControls.
            m_topListControl = new HtmlGenericControl("DIV");
            m_topListControl.ID = "layersControlList";

            this.Controls.Add(m_topListControl);
        }

        /// <summary>
        /// Return a Javascript object which represents the Control.
        /// </summary>        
        public override string GetConfig()
        {
            // Appends a placeholderName member to the base object text. For example, if the base
            // returns "id:'x'" and ScriptContentPlaceHolder is "ph", the result is "id:'x',
            // placeholderName:'ph'".
            return string.Format("{0}, placeholderName:'{1}'", base.GetConfig(), this.ScriptContentPlaceHolder);
        }

        protected override void CreateChildControls()
        {
            // The base class builds its own children first; the instruction text and the layer
            // list are set up after that.
            base.CreateChildControls();

            InstructionText = GetTextFromResources("", "LayersAdmin_ManageLayers_InstructionText", "");

            // Only NoMapsException is caught here; any other failure from GetMapConfiguration
            // propagates out of CreateChildControls.
            MapConfiguration mapConfig = null;
            try
            {
                mapConfig = ConfigurationManager.GetMapConfiguration(MapName);
            }
            catch (Talbenor.Configuration.Configuration.Exceptions.NoMapsException)
            {
                // A fresh MapConfiguration stands in when no maps exist, so the repeater below
                // still binds to a non-null Overlays source instead of failing.
                mapConfig = new MapConfiguration();
            }

            m_layerRepeater = new Repeater();
            // The handler must be attached before DataBind, because DataBind raises ItemDataBound
            // for each overlay as it runs; attaching it later would build no layer controls.
            m_layerRepeater.ItemDataBound += new RepeaterItemEventHandler(this.layerRepeater_ItemDataBound);
            m_layerRepeater.DataSource = mapConfig.Overlays;
            m_layerRepeater.DataBind();
        }

        /// <summary>
        /// Used To Create all the controls That represent the maps layers.
        /// Returns combined javascript and Html that represents the Controls.
        /// </summary>
        public string GetLayerControls(string controlId, string mapConfiguration)
        {

            // Recorded before the reload, so it is set even if ResetMapConfiguration then throws.
            m_currentMapId = mapConfiguration;

            // Re-read the map object configuration From the database And re-initialise our maps.
            MapConfiguration mapConfig = ConfigurationManager.ResetMapConfiguration(mapConfiguration);

            // make a string builder To write the output.
            StringBuilder sb = new StringBuilder();

            // give the layers a name To write output into.
            HtmlTextWriter writer = new HtmlTextWriter(new StringWriter(sb));

            // Bound the controls that make up the layer part of the maps configuration.
            foreach (Overlay overlay in mapConfig.Overlays)
            {
                // GetLayerControl returns null for overlay types it does not recognise. Such
                // overlays are skipped and contribute neither HTML nor script to the output.
                EditableControlBase layerControl = GetLayerControl(overlay);
                if (layerControl != null)
                {
                    layerControl.RenderControl(writer);
                    // Each control's markup is followed at once by its own script block, so the
                    // output follows the order of Overlays. Two overlays produce HTML1, script1,
                    // HTML2, script2.
                    writer.Write(string.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n {0} \r\n//]]\r\n</script>", layerControl.GetJSObject()));
                }
            }

            // The text is already in sb, so reading it before closing the writer loses nothing.
            // Close and Dispose then release the HtmlTextWriter and the StringWriter under it.
            string ret = sb.ToString();

            writer.Close();
            writer.Dispose();

            return ret;
        }


        /// <summary>
        /// Creates the control that is suitable to display properties of the 
        /// map overlay object that is passed in.
        /// </summary>
        protected EditableControlBase GetLayerControl(Overlay overlay)
        {
            // Stays null when no branch below matches the overlay's type, and that null is what
            // the caller receives.
            EditableControlBase control = null;

            // One connector serves the whole call. Only the XYZ, TileCache, WMSFromCapabilities,
            // WMS and WMTS branches use it, to fetch proxy credentials.
            IDBConfigReader reader = Utilities.GetConfigConnector();
            // Types are compared with exact GetType equality, so an instance of a subclass of a
            // listed type matches none of the tests. The Bing test is a standalone if, and the
            // TileService test starts a separate if/else chain. For a Bing overlay every test in
            // that chain fails, so the Bing control built here is the one returned.
            if (overlay.GetType() == typeof(Talbenor.Configuration.Bing))
            {
                Talbenor.Configuration.Bing bing = overlay as Talbenor.Configuration.Bing;
                control = new LayerControls.BingLayerControl()
                {
                    NameValue = bing.Name,
                    DatabaseIdValue = bing.LayerId,
                    TypeValue = bing.Type,
                    ApiKeyValue = bing.ApiKey,
                    VisibleValue = bing.Visible,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    ID = "BingLayer" + bing.LayerId,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass
                };
            }
            if (overlay.GetType() == typeof(Talbenor.Configuration.TileService))
            {
                Talbenor.Configuration.TileService tileService = overlay as Talbenor.Configuration.TileService;
                // Only BaseUrl[0] and Layers[0] are passed on, so both collections must hold at
                // least one entry or indexing throws. The overlay members f, ox and oy are copied
                // unchanged into Factor, OriginX and OriginY.
                control = new LayerControls.GeognoSISTileServiceLayerControl()
                {
                    ID = "TileServiceLayer" + tileService.LayerId,
                    Url = tileService.BaseUrl[0].GetFullUrl(),
                    DatabaseIdValue = tileService.LayerId,
                    NameValue = tileService.Name,
                    Copyright = tileService.Copyright,
                    Factor = tileService.f,
                    IncludeInLayerTree = tileService.IncludeInLayerTree,
                    IsBaseLayer = tileService.IsBaseLayer,
                    ImageFormat = tileService.ImageFormat,
                    OriginX = tileService.ox,
                    OriginY = tileService.oy,
                    Increment = tileService.Increment,
                    InitialSize = tileService.InitialSize,
                    Buffer = tileService.Buffer,
                    Projection = tileService.Projection,
                    TileHeight = tileService.TileSize.Height,
                    TileWidth = tileService.TileSize.Width,
                    VisibleValue = tileService.Visible,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass,
                    TransitionEffect = tileService.TransitionEffect,
                    Layer = tileService.Layers[0]
                };
            }
            else if (overlay.GetType() == typeof(Talbenor.Configuration.Google))
            {
                Talbenor.Configuration.Google google = overlay as Talbenor.Configuration.Google;
                // Google layers take no URL and no credentials; only naming, layer-tree,
                // projection and type settings are copied.
                control = new LayerControls.GoogleLayerControl()
                {
                    ID = "GoogleLayer" + google.LayerId,
                    DatabaseIdValue = google.LayerId,
                    NameValue = google.Name,
                    IsBaseLayer = google.IsBaseLayer,
                    IncludeInLayerTree = google.IncludeInLayerTree,
                    SphericalMercator = google.SphericalMercator,
                    LayerType = google.Type,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass
                };
            }
            else if (overlay.GetType() == typeof(Talbenor.Configuration.GeognoSIS8Overlay))
            {
                Talbenor.Configuration.GeognoSIS8Overlay gsis8 = overlay as Talbenor.Configuration.GeognoSIS8Overlay;
                // Only the first base URL is used. PhotometricInterpretation and the other
                // settings are copied as they are, with no database ID lookup.
                control = new LayerControls.GeognoSIS8LayerControl()
                {
                    ID = "GeognoSIS8Layer" + gsis8.LayerId,
                    DatabaseIdValue = gsis8.LayerId,
                    NameValue = gsis8.Name,
                    UrlValue = gsis8.BaseUrl[0].GetFullUrl(),
                    ProjectionValue = gsis8.Projection,
                    CopyrightValue = gsis8.Copyright,
                    TileWidthValue = gsis8.TileSize.Width,
                    TileHeightValue = gsis8.TileSize.Height,
                    SwdPathValue = gsis8.Swd,
                    ExpandDataLayerGroupsValue = gsis8.ExpandDataLayerGroups,
                    PhotometricInterpretationValue = gsis8.PhotometricInterpretation,
                    IncludeInLayerTreeValue = gsis8.IncludeInLayerTree,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass,
                    SingleTileValue = gsis8.SingleTile
                };
            }
            else if (overlay.GetType() == typeof(Talbenor.Configuration.OSM))
            {
                Talbenor.Configuration.OSM osm = overlay as Talbenor.Configuration.OSM;
                string[] url = null;
                // This is the only branch that guards BaseUrl. A null or empty collection leaves
                // url null rather than throwing. With three entries, url becomes a three-element
                // array of full URLs in the same order.
                if ((osm.BaseUrl != null) && (osm.BaseUrl.Count() > 0))
                {
                    url = new string[osm.BaseUrl.Count()];
                    for (int i = 0; i < osm.BaseUrl.Count(); i++)
                    {
                        url[i] = osm.BaseUrl[i].GetFullUrl();
                    }
                }
                control = new LayerControls.OpenStreetMapControl()
                {
                    ID = "OSMLayer" + osm.LayerId,
                    DatabaseIdValue = osm.LayerId,
                    NameValue = osm.Name,
                    UrlValue = url,
                    CopyrightValue = osm.Copyright,
                    NumZoomLevelsValue = osm.NumZoomLevels,
                    SphericalMercatorValue = osm.SphericalMercator,
                    VisibleValue = osm.Visible,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass
                };
            }
            else if (overlay.GetType() == typeof(Talbenor.Configuration.XYZOverlay))
            {
                Talbenor.Configuration.XYZOverlay xyz = overlay as Talbenor.Configuration.XYZOverlay;
                // Proxy credentials are fetched by layer ID and a per-type key: "xyz" here, and
                // "tilecache", "wmsfromcapabilities", "wms" and "wmts" in the matching branches.
                // The user name and the decrypted password are copied into the control's proxy
                // fields.
                Talbenor.Configuration.Security.Credential cred = reader.GetCredentialByLayerId(xyz.LayerId,
                                                                                               "xyz");
                // Every BaseUrl entry is expanded with GetFullUrl, keeping its order. Unlike the
                // OSM branch, nothing checks for null, so BaseUrl must be non-null here.
                string[] url = new string[xyz.BaseUrl.Count()];
                for (int i = 0; i < xyz.BaseUrl.Count(); i++)
                {
                    url[i] = xyz.BaseUrl[i].GetFullUrl();
                }

                control = new LayerControls.XYZLayerControl()
                {
                    ID = "XYZLayer" + xyz.LayerId,
                    DatabaseIdValue = xyz.LayerId,
                    NameValue = xyz.Name,
                    UrlValue = url,
                    ShowImageCheckBoxValue = xyz.ImageCheckBox,
                    VisibleValue = xyz.Visible,
                    ProjectionValue = xyz.Projection,
                    TransitionEffectValue = xyz.TransitionEffect,
                    CopyrightValue = xyz.Copyright,
                    TileHeightValue = xyz.TileSize.Height,
                    TileWidthValue = xyz.TileSize.Width,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass,
                    UseProxy = xyz.UseProxy,
                    ProxyUrl = xyz.ProxyUrl,
                    ProxyUserName = cred.UserName,
                    ProxyPassword = cred.GetDecryptedPassword()
                };
            }
            else if (overlay.GetType() == typeof(Talbenor.Configuration.TileCacheOverlay))
            {
                Talbenor.Configuration.TileCacheOverlay tileCache = overlay as Talbenor.Configuration.TileCacheOverlay;
                // Same credential and URL-array steps as the XYZ branch, using the "tilecache"
                // key.
                Talbenor.Configuration.Security.Credential cred = reader.GetCredentialByLayerId(tileCache.LayerId,
                                                                                               "tilecache");
                string[] url = new string[tileCache.BaseUrl.Count()];
                for (int i = 0; i < tileCache.BaseUrl.Count(); i++)
                {
                    url[i] = tileCache.BaseUrl[i].GetFullUrl();
                }

                control = new LayerControls.TileCacheLayerControl()
                {
                    ID = "TileCacheLayer" + tileCache.LayerId,
                    DatabaseIdValue = tileCache.LayerId,
                    NameValue = tileCache.Name,
                    UrlValue = url,
                    LayerValue = tileCache.Layer,
                    ImageFormatValue = tileCache.ImageFormat,
                    IImageCheckBoxValue = tileCache.ImageCheckBox,
                    TransitionEffectValue = tileCache.TransitionEffect,
                    IncludeInLayerTreeValue = tileCache.IncludeInLayerTree,
                    ProjectionValue = tileCache.Projection,
                    VisibleValue = tileCache.Visible,
                    CopyrightValue = tileCache.Copyright,
                    TileWidthValue = tileCache.TileSize.Width,
                    TileHeightValue = tileCache.TileSize.Height,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass,
                    UseProxy = tileCache.UseProxy,
                    ProxyUrl = tileCache.ProxyUrl,
                    ProxyUserName = cred.UserName,
                    ProxyPassword = cred.GetDecryptedPassword()
                };
            }
            else if ((overlay.GetType() == typeof(Talbenor.Configuration.WFSOverlay)) ||
                (overlay.GetType() == typeof(Talbenor.Configuration.WFSServerOverlay)))
            {
                // Both WFSOverlay and WFSServerOverlay are accepted. Exact type equality would not
                // let the second type match the first test, so it is named explicitly; both are
                // then read through the same WFSOverlay cast.
                Talbenor.Configuration.WFSOverlay wfs = overlay as Talbenor.Configuration.WFSOverlay;
                string[] url = new string[wfs.BaseUrl.Count()];
                for (int i = 0; i < wfs.BaseUrl.Count(); i++)
                {
                    url[i] = wfs.BaseUrl[i].GetFullUrl();
                }

                // MapStyleValue is resolved through a database lookup of the drawing styles'
                // MapName, and LayerNameValue takes only the first entry of Layers.
                control = new LayerControls.WFSLayerControl()
                {
                    ID = "WFSLayer" + wfs.LayerId,
                    DatabaseIdValue = wfs.LayerId,
                    NameValue = wfs.Name,
                    UrlValue = url,
                    VersionValue = wfs.Version,
                    CopyrightValue = wfs.Copyright,
                    IsBaseLayerValue = wfs.IsBaseLayer,
                    IncludeInLayerTreeValue = wfs.IncludeInLayerTree,
                    VisibleValue = wfs.Visible,
                    ProjectionValue = wfs.Projection,
                    TransitionEffectValue = wfs.TransitionEffect,
                    ImageCheckboxValue = wfs.ImageCheckBox,
                    GeometryNameValue = wfs.WfsGeometryName,
                    FeaturePrefixValue = wfs.WfsFeaturePrefix,
                    FeatureNamespaceValue = wfs.WfsFeatureNamespace,
                    MaxFeaturesValue = wfs.MaxFeatures,
                    GetSchemaDataValue = wfs.GetSchemaData,
                    MapStyleValue = GetStyleMapIDFromName(wfs.DrawingStyles.MapName),
                    LayerNameValue = wfs.Layers[0],
                    IsServerValue = wfs.IsServer,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass
                };
            }
            else if (overlay.GetType() == typeof(Talbenor.Configuration.WMSFromCapabilities))
            {
                // The URL array and the credential lookup are independent of each other. Each
                // capabilities option is then copied one to one into the control.
                Talbenor.Configuration.WMSFromCapabilities wmsfc = overlay as Talbenor.Configuration.WMSFromCapabilities;
                string[] url = new string[wmsfc.BaseUrl.Count()];
                for (int i = 0; i < wmsfc.BaseUrl.Count(); i++)
                {
                    url[i] = wmsfc.BaseUrl[i].GetFullUrl();
                }

                Talbenor.Configuration.Security.Credential cred = reader.GetCredentialByLayerId(wmsfc.LayerId,
                                                                                               "wmsfromcapabilities");

                control = new LayerControls.WMSFromCapabilitiesLayerControl()
                {
                    NameValue = wmsfc.Name,
                    ID = "WMSCapabilitiesLayer" + wmsfc.LayerId,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    DatabaseIdValue = wmsfc.LayerId,
                    UrlValue = url,
                    IndividualDataLayersValue = wmsfc.IndividualDataLayers,
                    IndividualBaseLayersValue = wmsfc.IndividualBaseLayers,
                    BaseLayerImageFormatValue = wmsfc.BaseLayerImageFormat,
                    DataLayerImageFormatValue = wmsfc.DataLayerImageFormat,
                    OnlyAddLeafLayersValue = wmsfc.OnlyAddLeafLayers,
                    DataLayersInitiallyVisibleValue = wmsfc.DataLayersIntialyVisible,
                    TransitionEffectValue = wmsfc.TransitionEffect,
                    ExpandBaseLayerGroupValue = wmsfc.ExpandBaseLayerGroup,
                    ExpandDataLayerGroupValue = wmsfc.ExpandDatalayerGroups,
                    SingleTileValue = wmsfc.SingleTile,
                    CopyrightValue = wmsfc.Copyright,
                    BufferValue = wmsfc.Buffer,
                    InitialVisibleBaseLayerValue = wmsfc.InitialVisibleBaseLayer,
                    SLDValue = wmsfc.SLD,
                    ShowLegendButtonValue = wmsfc.ShowLegendButton,
                    ImageCheckBoxValue = wmsfc.ImageCheckBox,
                    CompositeDataLayerValue = wmsfc.CompositeDataLayers,
                    ExceptionsValue = wmsfc.Exceptions,
                    TileWidthValue = wmsfc.TileSize.Width,
                    TileHeightValue = wmsfc.TileSize.Height,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass,
                    ProjectionValue = wmsfc.Projection,
                    SortGroupsValue = wmsfc.SortGroups,
                    UseProxy = wmsfc.UseProxy,
                    ProxyUrl = wmsfc.ProxyUrl,
                    ProxyUserName = cred.UserName,
                    ProxyPassword = cred.GetDecryptedPassword()
                };
            }
            else if (overlay.GetType() == typeof(Talbenor.Configuration.WMSOverlay))
            {
                // Unlike the WFS, WMTS and TileService branches, which keep a single layer name,
                // the WMS branch passes the whole Layers collection to LayersValue.
                Talbenor.Configuration.WMSOverlay wms = overlay as Talbenor.Configuration.WMSOverlay;
                string[] url = new string[wms.BaseUrl.Count()];
                for (int i = 0; i < wms.BaseUrl.Count(); i++)
                {
                    url[i] = wms.BaseUrl[i].GetFullUrl();
                }
                Talbenor.Configuration.Security.Credential cred = reader.GetCredentialByLayerId(wms.LayerId,
                                                                                               "wms");

                control = new LayerControls.WMSLayerControl()
                {
                    ID = "WMSLayer" + wms.LayerId,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    DatabaseIdValue = wms.LayerId,
                    NameValue = wms.Name,
                    UrlValue = url,
                    LayersValue = wms.Layers,
                    CopyrightValue = wms.Copyright,
                    BufferValue = wms.Buffer,
                    VersionValue = wms.Version,
                    IsBaseLayerValue = wms.IsBaseLayer,
                    IncludeInLayerTreeValue = wms.IncludeInLayerTree,
                    VisibleValue = wms.Visible,
                    SingleTileValue = wms.SingleTile,
                    ProjectionValue = wms.Projection,
                    TransitionEffectValue = wms.TransitionEffect,
                    ImageFormatValue = wms.ImageFormat,
                    ShowLegendButtonValue = wms.ShowLegendButton,
                    ImageCheckboxValue = wms.ImageCheckBox,
                    LegendUrlValue = wms.LegendUrl,
                    LegendImageWidthValue = wms.LegendImageWidth,
                    LegendImageHeightValue = wms.LegendImageHeight,
                    ExceptionsValue = wms.Exceptions,
                    AbstractValue = wms.Abstract,
                    TileWidthValue = wms.TileSize.Width,
                    TileHeightValue = wms.TileSize.Height,
                    DisplayOutsideMaxExtentValue = wms.DisplayOutsideMaxExtent,
                    NumZoomLevelsValue = wms.NumZoomLevels,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass,
                    UseProxy = wms.UseProxy,
                    ProxyUrl = wms.ProxyUrl,
                    ProxyUserName = cred.UserName,
                    ProxyPassword = cred.GetDecryptedPassword()
                };
            }
            else if (overlay.GetType() == typeof(Talbenor.Configuration.WMTS))
            {
                // WMTS is the one branch that converts image format, transition effect and
                // projection names into database IDs, through the helpers below. Each helper opens
                // its own connector. The other branches pass these settings as stored.
                Talbenor.Configuration.WMTS wmts = overlay as Talbenor.Configuration.WMTS;
                string[] url = new string[wmts.BaseUrl.Count()];
                for (int i = 0; i < wmts.BaseUrl.Count(); i++)
                {
                    url[i] = wmts.BaseUrl[i].GetFullUrl();
                }
                Talbenor.Configuration.Security.Credential cred = reader.GetCredentialByLayerId(wmts.LayerId,
                                                                                               "wmts");

                // Besides the shared URL, credential and CSS fields, this control also receives
                // the serialised capabilities and the API key with its parameter name.
                control = new LayerControls.WMTSLayerControl
                {
                    ID = "WMTSLayer" + wmts.LayerId,
                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                    TextBoxCssClass = m_textBoxCssClass,
                    ComboBoxCssClass = m_comboBoxCssClass,
                    NameValue = wmts.Name,
                    CopyrightValue = wmts.Copyright,
                    LayerNameValue = wmts.Layers[0],
                    BufferValue = wmts.Buffer,
                    RequestEncodingValue = wmts.RequestEncoding,
                    MatrixSetValue = wmts.MatrixSet,
                    StyleValue = wmts.Style,
                    VisibleValue = wmts.Visible,
                    ImageFormatIDValue = GetImageFormatIDFromName(wmts.ImageFormat),
                    FormatSuffixValue = wmts.FormatSuffix,
                    TransitionEffectIDValue = GetTransitionEffectIDFromName(wmts.TransitionEffect),
                    ImageCheckBoxValue = wmts.ImageCheckBox,
                    IncludeInLayerTreeValue = wmts.IncludeInLayerTree,
                    ProjectionIDValue = GetProjectionIDFromName(wmts.Projection),
                    IsBaseLayerValue = wmts.IsBaseLayer,
                    UrlValue = url,
                    SerialisedCapabilities = wmts.SerialisedCapabilities,
                    DatabaseIdValue = wmts.LayerId,
                    UseProxy = wmts.UseProxy,
                    ProxyUrl = wmts.ProxyUrl,
                    ProxyUserName = cred.UserName,
                    ProxyPassword = cred.GetDecryptedPassword(),
                    APIKey = wmts.ApiKey,
                    APIKeyParam = wmts.ApiKeyParam
                };
            }

            // EnsureControls runs on the finished control so its child controls exist before the
            // caller renders it (GetLayerControls) or adds it to the container (ItemDataBound).
            // The null check covers unmatched overlay types.
            if (control != null) control.EnsureControls();
            return control;
        }

        /// <summary>
        /// Gets the StyleMap id from its database name.
        /// </summary>		
        private int GetStyleMapIDFromName(string name)
        {
            // Each lookup helper obtains a new connector per call and returns the integer the
            // reader gives for the name. What an unknown name yields is decided by the reader.
            IDBConfigReader reader = Utilities.GetConfigConnector();
            return reader.GetStyleMapIDFromName(name);
        }

        /// <summary>
        /// Get the image format from the name of the image format as seen in the database.
        /// </summary>
        private int GetImageFormatIDFromName(string name)
        {
            // Used by the WMTS branch to turn the stored image format name into
            // ImageFormatIDValue.
            IDBConfigReader reader = Utilities.GetConfigConnector();
            return reader.GetImageFormatIDFromName(name);
        }

        /// <summary>
        /// Get the map projection from the name of the map projection
        /// </summary>
        private int GetProjectionIDFromName(string name)
        {
            // Used by the WMTS branch to turn the stored projection name into ProjectionIDValue.
            IDBConfigReader reader = Utilities.GetConfigConnector();
            return reader.GetProjectionIDFromName(name);
        }

        /// <summary>
        /// Get the PhotometricIntepretation from the name
        /// </summary>
        private int GetPhotometricInterpretationIDFromName(string name)
        {
            // Same lookup pattern as the other helpers, for photometric interpretation names.
            IDBConfigReader reader = Utilities.GetConfigConnector();
            return reader.GetPhotometricInterpretationIDFromName(name);
        }

        /// <summary>
        /// Get the TransitionEffect from the name.
        /// </summary>
        private int GetTransitionEffectIDFromName(string name)
        {
            // Used by the WMTS branch to turn the stored transition effect name into
            // TransitionEffectIDValue.
            IDBConfigReader reader = Utilities.GetConfigConnector();
            return reader.GetTransitionEffectIDFromName(name);
        }

        protected void layerRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no overlay. Passing one on would give
            // GetLayerControl a null overlay, and its first overlay.GetType() call would throw.
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                EditableControlBase control = GetLayerControl((Overlay)e.Item.DataItem);
                if (control != null)
                {
                    // The control goes into the layersControlList container rather than the
                    // repeater item, so all layer controls render together inside that DIV.
                    m_topListControl.Controls.Add(control);
                }
            }
        }

        #region properties

        /// <summary>
        /// Read by GetLayerControl at build time, so it must be set before CreateChildControls or
        /// GetLayerControls creates the layer controls.
        /// </summary>
        public string TextBoxCssClass
        {
            get
            {
                return m_textBoxCssClass;
            }
            set
            {
                m_textBoxCssClass = value;
            }
        }

        /// <summary>
        /// Read by GetLayerControl at build time, so it must be set before CreateChildControls or
        /// GetLayerControls creates the layer controls.
        /// </summary>
        public string ComboBoxCssClass
        {
            get
            {
                return m_comboBoxCssClass;
            }
            set
            {
                m_comboBoxCssClass = value;
            }
        }

        #endregion

    }
}
