/*
 * Builds an admin form for one map's general settings and the client configuration string that
 * goes with it. CreateChildControls loads the map's MapConfiguration, or an empty one when
 * NoMapsException is thrown. It fills text boxes, check boxes and drop-downs from that
 * configuration and from lookup lists read through the config connector, then adds each one under
 * a resource-backed label. GetConfig appends GetFieldValues to the base configuration; that output
 * comes from the property-backed fields and from ConfigurationManager, not from what the server
 * controls hold. GetFieldValues reads m_geolocationNAText, which only CreateChildControls sets.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Configuration.Util;
using Talbenor.Web.UI.Util;
using AddIn = Talbenor.Configuration.AddIn;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// Render GeneralMapSettings Admin Menu.
    /// </summary>
    public sealed class GeneralMapSettingsControl : AdminControlBase, INamingContainer
    {
        // Server controls
        private CheckBox m_kineticPanCheckBox;
        /// <summary>
        /// Created in CreateChildControls, where each control is given the stored value from the
        /// map's configuration.
        /// </summary>
        private TextBox m_dpiTextBox;
        private DropDownList m_projectionDropDownList;
        private DropDownList m_displayProjectionDropDownList;
        private TextBox m_proxyHostTextBox;
        private TextBox m_descriptionTextBox;
        private CheckBox m_defaultMapCheckBox;
        private CheckBox m_allowAnonymousAccessCheckBox;
        private CheckBox m_annotationLayerEnabled;
        private DropDownList m_embeddedMapIconDropDownList;
        private DropDownList m_localKnowledgeDropDownList;
        private DropDownList m_searchByAreaIconDropDownList;
        private DropDownList m_zoomToCoordinateIconDropDownList;
        private CheckBox m_watermarkCheckBox;
        private DropDownList m_geolocationZoomDropDownList;
        /// <summary>
        /// An HTML button element handed to AddFormButtons; this class attaches no server-side
        /// click handler to it.
        /// </summary>
        private HtmlGenericControl m_submitButton;

        /// <summary>
        /// Label overrides, each passed to GetTextFromResources together with a resource key and a
        /// fallback string.
        /// </summary>
        private string m_kineticPanLabelText;
        private string m_dpiLabelText;
        private string m_projectionLabelText;
        private string m_displayProjectionLabelText;
        private string m_proxyHostLabelText;
        private string m_descriptionLabelText;
        private string m_submitButtonText;
        private string m_defaultMapText;
        private string m_embeddedMapIconText;
        private string m_allowAnonymousAccessText;
        private string m_localKnowledgeLabelText;
        private string m_searchByAreaIconText;
        private string m_zoomToCoordinateIconText;
        /// <summary>
        /// Stays null until CreateChildControls runs; it is then both the first geolocation list
        /// item and the geolocationNAText value in GetFieldValues.
        /// </summary>
        private string m_geolocationNAText;
        private bool m_watermarkEnabled;
        /// <summary>
        /// m_kineticPan, m_dpi, m_projection, m_displayProjection, m_proxyHost, m_defaultMap and
        /// m_allowAnonymousAccess are what GetFieldValues writes out, and they are set only through
        /// their public properties.
        /// </summary>
        private bool m_kineticPan;
        private int m_dpi;
        private int m_projection;
        private int m_displayProjection;
        private string m_proxyHost;
        private string m_description;
        private bool m_defaultMap;
        private bool m_allowAnonymousAccess;
        private int m_localKnowledgeID;
        private int m_searchByAreaIconID;
        private int m_zoomToCoordinateIconID;

        /// <summary>
        /// Current map ID.
        /// </summary>
        private string m_currentMapId;

        #region public Variables
        /// <summary>
        /// Passed to GetTextFromResources for the kinetic pan label.
        /// </summary>
        public string KineticPanLabelText
        {
            get
            {
                return m_kineticPanLabelText;
            }
            set
            {
                m_kineticPanLabelText = value;
            }
        }

        public string DpiLabelText
        {
            get
            {
                return m_dpiLabelText;
            }
            set
            {
                m_dpiLabelText = value;
            }
        }

        public string ProjectionLabelText
        {
            get
            {
                return m_projectionLabelText;
            }
            set
            {
                m_projectionLabelText = value;
            }
        }

        public string DisplayProjectionLabelText
        {
            get
            {
                return m_displayProjectionLabelText;
            }
            set
            {
                m_displayProjectionLabelText = value;
            }
        }

        public string ProxyHostLabelText
        {
            get
            {
                return m_proxyHostLabelText;
            }
            set
            {
                m_proxyHostLabelText = value;
            }
        }

        public string SubmitButtonText
        {
            get
            {
                return m_submitButtonText;
            }
            set
            {
                m_submitButtonText = value;
            }
        }

        public string DefaultMapText
        {
            get
            {
                return m_defaultMapText;
            }
            set
            {
                m_defaultMapText = value;
            }
        }

        public string EmbeddedMapIconText
        {
            get
            {
                return m_embeddedMapIconText;
            }
            set
            {
                m_embeddedMapIconText = value;
            }
        }

        public string AllowAnonymousAccessText
        {
            get
            {
                return m_allowAnonymousAccessText;
            }
            set
            {
                m_allowAnonymousAccessText = value;
            }
        }

        public string AnnotationLayerEnabledText
        {
            get; set;
        }

        /// <summary>
        /// Only stored; the watermark check box takes its state from config.EnableWatermark
        /// instead.
        /// </summary>
        public bool WatermarkEnabled
        {
            get
            {
                return m_watermarkEnabled;
            }
            set
            {
                m_watermarkEnabled = value;
            }
        }

        /// <summary>
        /// Written to the client as kineticPan in lowercase; the check box shows
        /// config.EnableKineticPan, not this value.
        /// </summary>
        public bool KineticPan
        {
            get
            {
                return m_kineticPan;
            }
            set
            {
                m_kineticPan = value;
            }
        }

        /// <summary>
        /// Written to the client as dpi, while the DPI text box shows config.DPI.
        /// </summary>
        public int Dpi
        {
            get
            {
                return m_dpi;
            }
            set
            {
                m_dpi = value;
            }
        }

        /// <summary>
        /// Written to the client as a bare number, whereas the drop-down matches config.Projection
        /// with an EPSG: prefix on its item text.
        /// </summary>
        public int Projection
        {
            get
            {
                return m_projection;
            }
            set
            {
                m_projection = value;
            }
        }

        /// <summary>
        /// Written to the client as displayProjection; the drop-down is chosen from
        /// config.DisplayProjection.
        /// </summary>
        public int DisplayProjection
        {
            get
            {
                return m_displayProjection;
            }
            set
            {
                m_displayProjection = value;
            }
        }

        /// <summary>
        /// Written to the client only when non-empty; the text box shows config.ProxyHost.
        /// </summary>
        public string ProxyHost
        {
            get
            {
                return m_proxyHost;
            }
            set
            {
                m_proxyHost = value;
            }
        }

        /// <summary>
        /// Not written by GetFieldValues; the description text box is filled from
        /// config.Description.
        /// </summary>
        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }

        /// <summary>
        /// Written to the client as defaultMap in lowercase; the check box reads config.DefaultMap.
        /// </summary>
        public bool DefaultMap
        {
            get
            {
                return m_defaultMap;
            }
            set
            {
                m_defaultMap = value;
            }
        }

        /// <summary>
        /// Written to the client as allowAnonymousAccess in lowercase; the check box reads
        /// config.AllowAnonymousAccess.
        /// </summary>
        public bool AllowAnonymousAccess
        {
            get
            {
                return m_allowAnonymousAccess;
            }
            set
            {
                m_allowAnonymousAccess = value;
            }
        }

        public string LocalKnowledgeLabelText
        {
            get
            {
                return m_localKnowledgeLabelText;
            }
            set
            {
                m_localKnowledgeLabelText = value;
            }
        }

        /// <summary>
        /// The constructor sets this to true; when false, CreateChildControls skips the local
        /// knowledge list and its field stays null.
        /// </summary>
        public bool ShowLocalKnowledge
        {
            get;
            set;
        }

        /// <summary>
        /// Only stored; the local knowledge selection comes from config.LocalKnowledgeID.
        /// </summary>
        public int LocalKnowledgeID
        {
            get
            {
                return m_localKnowledgeID;
            }
            set
            {
                m_localKnowledgeID = value;
            }
        }

        /// <summary>
        /// Only stored; the search-by-area selection comes from config.SearchByAreaIcon.
        /// </summary>
        public int SearchByAreaIconID
        {
            get
            {
                return m_searchByAreaIconID;
            }
            set
            {
                m_searchByAreaIconID = value;
            }
        }

        /// <summary>
        /// Only stored; the zoom-to-coordinate selection comes from config.ZoomToCoordinateIcon.
        /// </summary>
        public int ZoomToCoordinateIconID
        {
            get
            {
                return m_zoomToCoordinateIconID;
            }
            set
            {
                m_zoomToCoordinateIconID = value;
            }
        }

        /// <summary>
        /// When true, neither GetEmbeddableMapConfiguration nor GetIcons is called, and
        /// m_embeddedMapIconDropDownList stays null.
        /// </summary>
        public bool HideEmbeddedMapIcon
        {
            get; set;
        }

        /// <summary>
        /// Label override for the report list, which is built only when report configurations
        /// exist.
        /// </summary>
        public string ReportItLabelText
        {
            get; set;
        }

        public string ResolutionGeolocationText { get; set; }
        /// <summary>
        /// Only stored; the annotation check box reads config.AnnotationLayerEnabled.
        /// </summary>
        public bool AnnotationLayerEnabled { get; set; }
        #endregion public Variables

        #region protected methods

        /// <summary>
        /// Controls appear in the order the AddControlWithContainer calls are made, so moving a
        /// block moves its row on the form. Lookup lists are bound first, then get a None item with
        /// value -1 at index 0, so -1 always means nothing selected.
        /// </summary>
        protected override void CreateChildControls()
        {
            InstructionText = GetTextFromResources(InstructionText, "LayersAdmin_GeneralMapSettings_InstructionText", "");
            MapConfiguration config = null;
            IDBConfigReader configReader;

            // A missing map does not stop rendering: an empty MapConfiguration supplies the
            // defaults, and any other exception propagates.
            try
            {
                config = ConfigurationManager.GetMapConfiguration(MapName);
            }
            catch (NoMapsException)
            {
                config = new MapConfiguration();
            }

            // One connector serves the projection, local knowledge, icon and watermark lists
            // below.
            configReader = Utilities.GetConfigConnector();

            //create server controls
            m_descriptionTextBox = new TextBox();
            m_descriptionTextBox.ID = "DescriptionTextBox";
            m_descriptionTextBox.Text = config.Description;
            // MultiLine makes the text box render as a textarea, which the multiLine CSS class
            // styles.
            m_descriptionTextBox.TextMode = TextBoxMode.MultiLine;
            m_descriptionTextBox.CssClass = "multiLine";
            AddControlWithContainer(m_descriptionTextBox, new Label()
            {
                CssClass = "multiLineLabel",
                Text = GetTextFromResources(m_descriptionLabelText, "LayersAdmin_Description_Label", "Description")
            });

            m_kineticPanCheckBox = new CheckBox();
            m_kineticPanCheckBox.ID = "KineticPanCheckBox";
            m_kineticPanCheckBox.Checked = config.EnableKineticPan;
            AddControlWithContainer(m_kineticPanCheckBox, new Label()
            {
                Text = GetTextFromResources(m_kineticPanLabelText, "LayersAdmin_KineticPan_Label", "Kinetic Pan")
            });

            m_dpiTextBox = new TextBox();
            m_dpiTextBox.ID = "DPITextBox";
            // The number is shown as plain text; nothing here parses or validates it.
            m_dpiTextBox.Text = config.DPI.ToString();
            AddControlWithContainer(m_dpiTextBox, new Label()
            {
                Text = GetTextFromResources(m_dpiLabelText, "LayersAdmin_DPI_Label", "DPI")
            });

            // Both projection lists bind this one source, but each DataBind creates its own
            // ListItems, so selecting in one list leaves the other untouched.
            var projectionValues = configReader.GetAllProjections();
            m_projectionDropDownList = new DropDownList();
            m_projectionDropDownList.ID = "ProjectionDropDownList";
            m_projectionDropDownList.DataSource = projectionValues;
            m_projectionDropDownList.DataTextField = "Key";
            m_projectionDropDownList.DataValueField = "Value";
            m_projectionDropDownList.DataBind();
            // The stored projection (its bare EPSG code) is matched by the item's display text (Key),
            // not by its value. If nothing matches, no item is marked and the list shows its first entry.
            ListItem projectionItem = m_projectionDropDownList.Items.FindByText("EPSG:" + config.Projection);
            if (projectionItem != null)
            {
                projectionItem.Selected = true;
            }
            AddControlWithContainer(m_projectionDropDownList, new Label()
            {
                Text = GetTextFromResources(m_projectionLabelText, "LayersAdmin_Projection_Label", "Projection")
            });

            m_displayProjectionDropDownList = new DropDownList();
            m_displayProjectionDropDownList.ID = "DisplayProjectionDropDownList";
            m_displayProjectionDropDownList.DataSource = projectionValues;
            m_displayProjectionDropDownList.DataTextField = "Key";
            m_displayProjectionDropDownList.DataValueField = "Value";
            m_displayProjectionDropDownList.DataBind();
            // Matched by item text in the same way as the projection list; for example, a
            // DisplayProjection of 4326 looks for the text EPSG:4326.
            ListItem displayProjectionItem = m_displayProjectionDropDownList.Items.FindByText("EPSG:" + config.DisplayProjection);
            if (displayProjectionItem != null)
            {
                displayProjectionItem.Selected = true;
            }
            AddControlWithContainer(m_displayProjectionDropDownList, new Label()
            {
                Text = GetTextFromResources(m_displayProjectionLabelText, "LayersAdmin_DisplayProjection_Label", "Display Projection")
            });

            m_proxyHostTextBox = new TextBox();
            m_proxyHostTextBox.ID = "ProxyHostTextBox";
            m_proxyHostTextBox.Text = config.ProxyHost;
            AddControlWithContainer(m_proxyHostTextBox, new Label()
            {
                Text = GetTextFromResources(m_proxyHostLabelText, "LayersAdmin_ProxyHost_Label", "Proxy Host")
            });

            m_defaultMapCheckBox = new CheckBox();
            m_defaultMapCheckBox.ID = "DefaultMapCheckBox";
            m_defaultMapCheckBox.Checked = config.DefaultMap;
            AddControlWithContainer(m_defaultMapCheckBox, new Label()
            {
                Text = GetTextFromResources(m_defaultMapText, "LayersAdmin_DefaultMap_Label", "Default Map")
            });

            m_allowAnonymousAccessCheckBox = new CheckBox();
            m_allowAnonymousAccessCheckBox.ID = "AllowAnonymousAccessCheckBox";
            m_allowAnonymousAccessCheckBox.Checked = config.AllowAnonymousAccess;
            AddControlWithContainer(m_allowAnonymousAccessCheckBox, new Label()
            {
                Text = GetTextFromResources(m_allowAnonymousAccessText, "LayersAdmin_AllowAnonymousAccess_Label", "Allow Anonymous Access")
            });

            m_annotationLayerEnabled = new CheckBox();
            m_annotationLayerEnabled.ID = "AnnotationLayerEnabledCheckBox";
            m_annotationLayerEnabled.Checked = config.AnnotationLayerEnabled;
            AddControlWithContainer(m_annotationLayerEnabled, new Label()
            {
                Text = GetTextFromResources(AnnotationLayerEnabledText, "LayersAdmin_AnnotationLayerEnabled_Label", "Enable Annotation Layer")
            });

            // The embeddable map icon list is built unless the page sets HideEmbeddedMapIcon.
            if (!HideEmbeddedMapIcon)
            {
                // Null means the map has no embeddable icon, and in that case the None item is
                // marked instead.
                ImageInfo selectedEmbeddedMapIcon = ConfigurationManager.GetEmbeddableMapConfiguration(MapName);

                ImageInfo[] embeddedMapIcons = ConfigurationManager.GetIcons();
                m_embeddedMapIconDropDownList = new DropDownList();
                m_embeddedMapIconDropDownList.ID = "embeddedMapIconDropDownList";
                m_embeddedMapIconDropDownList.DataSource = embeddedMapIcons;
                m_embeddedMapIconDropDownList.DataTextField = "ImageName";
                m_embeddedMapIconDropDownList.DataValueField = "id";
                m_embeddedMapIconDropDownList.DataBind();

                ListItem noneEmbeddedMapIconItem = new ListItem()
                {
                    Value = "-1",
                    Text = "None"
                };

                // The selection is made before None is inserted; an id absent from the bound icons
                // makes the SelectedValue setter throw an ArgumentOutOfRangeException.
                if (selectedEmbeddedMapIcon != null)
                {
                    m_embeddedMapIconDropDownList.SelectedValue = selectedEmbeddedMapIcon.id.ToString();
                }
                else
                {
                    noneEmbeddedMapIconItem.Selected = true;
                }

                // Inserting at index 0 keeps the Selected flags set above, so a chosen icon stays
                // chosen and None becomes the first entry.
                m_embeddedMapIconDropDownList.Items.Insert(0, noneEmbeddedMapIconItem);
                AddControlWithContainer(m_embeddedMapIconDropDownList, new Label()
                {
                    Text = GetTextFromResources(m_embeddedMapIconText, "LayersAdmin_EmbeddedMapIcon_Label", "Embeddable map icon")
                });
            }

            // An empty div with a heading label; no child controls are added to it here.
            HtmlGenericControl mapControlsContainer = new HtmlGenericControl("div")
            {
                ID = "mapControlsContainer"
            };
            mapControlsContainer.Attributes.Add("class", "mapControlsContainer");
            Label mapControlsLabel = new Label()
            {
                Text = GetTextFromResources("", "LayersAdmin_MapControls_Label", "map Controls"),
                CssClass = "controlsContainerLabel"
            };
            AddControlWithContainer(mapControlsContainer, mapControlsLabel);
            // Clearing this after the helper call makes the Label render as a span instead of a
            // label element pointing at the div.
            mapControlsLabel.AssociatedControlID = null;

            HtmlGenericControl mapAddInsContainer = new HtmlGenericControl("div")
            {
                ID = "mapAddInsContainer"
            };
            mapAddInsContainer.Attributes.Add("class", "mapAddInsContainer");
            Label addInsLabel = new Label()
            {
                Text = GetTextFromResources("", "LayersAdmin_MapAddIns_Label", "Add ins"),
                CssClass = "addInsContainerLabel"
            };
            AddControlWithContainer(mapAddInsContainer, addInsLabel);
            // Cleared for the same reason as the map controls label, since a div is not a form
            // field.
            addInsLabel.AssociatedControlID = null;

            if (ShowLocalKnowledge)
            {
                LocalKnowledgeData[] localKnowledgeData = configReader.GetLocalKnowledgeData();
                m_localKnowledgeDropDownList = new DropDownList();
                m_localKnowledgeDropDownList.ID = "LocalKnowledgeDropDownList";
                m_localKnowledgeDropDownList.DataSource = localKnowledgeData;
                m_localKnowledgeDropDownList.DataTextField = "Name";
                m_localKnowledgeDropDownList.DataValueField = "LocalKnowledgeID";
                m_localKnowledgeDropDownList.DataBind();
                // The None item is added after binding, so -1 is always there for maps without
                // local knowledge.
                m_localKnowledgeDropDownList.Items.Insert(0, new ListItem("None", "-1"));
                // A null LocalKnowledgeID selects None; for example, 7 selects the bound item
                // whose value is "7".
                m_localKnowledgeDropDownList.SelectedValue = config.LocalKnowledgeID == null ? "-1" : config.LocalKnowledgeID.Value.ToString();
                AddControlWithContainer(m_localKnowledgeDropDownList, new Label()
                {
                    Text = GetTextFromResources(m_localKnowledgeLabelText, "LayersAdmin_LocalKnowledge_Label", "Local Knowledge")
                });
            }

            // Both icon lists below bind to this one result.
            var iconsData = configReader.GetAllIcons();
            m_searchByAreaIconDropDownList = new DropDownList();
            m_searchByAreaIconDropDownList.ID = "SearchByAreaIconDropDownList";
            m_searchByAreaIconDropDownList.DataSource = iconsData;
            m_searchByAreaIconDropDownList.DataTextField = "Name";
            m_searchByAreaIconDropDownList.DataValueField = "IconID";
            m_searchByAreaIconDropDownList.DataBind();
            m_searchByAreaIconDropDownList.Items.Insert(0, new ListItem("None", "-1"));
            // A null SearchByAreaIcon makes the null-conditional yield null, and the ?? operator
            // then selects "-1".
            m_searchByAreaIconDropDownList.SelectedValue = config.SearchByAreaIcon?.id.ToString() ?? "-1";
            AddControlWithContainer(m_searchByAreaIconDropDownList, new Label()
            {
                Text = GetTextFromResources(m_searchByAreaIconText, "LayersAdmin_SearchByAreaIcon_Label", "Search by Area Results")
            });

            m_zoomToCoordinateIconDropDownList = new DropDownList();
            m_zoomToCoordinateIconDropDownList.ID = "ZoomToCoordinateIconDropDownList";
            m_zoomToCoordinateIconDropDownList.DataSource = iconsData;
            m_zoomToCoordinateIconDropDownList.DataTextField = "Name";
            m_zoomToCoordinateIconDropDownList.DataValueField = "IconID";
            m_zoomToCoordinateIconDropDownList.DataBind();
            m_zoomToCoordinateIconDropDownList.Items.Insert(0, new ListItem("None", "-1"));
            // Same fallback as the search-by-area list: no icon configured selects None.
            m_zoomToCoordinateIconDropDownList.SelectedValue = config.ZoomToCoordinateIcon?.id.ToString() ?? "-1";
            AddControlWithContainer(m_zoomToCoordinateIconDropDownList, new Label()
            {
                Text = GetTextFromResources(m_zoomToCoordinateIconText, "LayersAdmin_ZoomToCoordinateIcon_Label", "Zoom to Coordinates Pin")
            });

            // Kept only as a local; no field refers to this list after CreateChildControls.
            var watermarkedMaps = new DropDownList();
            watermarkedMaps.ID = "WatermarkDropdownList";
            var watermark = configReader.GetAllWatermarks();
            watermarkedMaps.DataSource = watermark;
            watermarkedMaps.DataTextField = "Key";
            watermarkedMaps.DataValueField = "Value";
            watermarkedMaps.DataBind();
            // Matched by the watermark's Name against item text; with no watermark, or no match,
            // nothing is marked and the first entry shows.
            if (config.Watermark != null)
            {
                ListItem watermarkedMapItem = watermarkedMaps.Items.FindByText(config.Watermark.Name);
                if (watermarkedMapItem != null)
                {
                    watermarkedMapItem.Selected = true;
                }
            }

            watermarkedMaps.Attributes.Add("class", "generalMapSettingsWatermarkDropdownList");
            m_watermarkCheckBox = new CheckBox();
            m_watermarkCheckBox.ID = "WatermarkCheckBox";
            m_watermarkCheckBox.Checked = config.EnableWatermark;
            // Puts the check box and the watermark list in a single container named
            // waterContainer, under one shared label.
            AddControlsWithContainer(new Control[] {
                m_watermarkCheckBox,
                watermarkedMaps
            }, new Label()
            {
                Text = GetTextFromResources("", "LayersAdmin_Watermark_Label", "watermark")
            }, "waterContainer", null);

            IDBConfigReader reportConfigReader = Utilities.GetConfigConnector();
            var reports = new List<ReportItData>();
            ReportItData[] allReports = reportConfigReader.GetAllReportItConfigurations();
            // With null or no report configurations, no report list is created at all, not even
            // one holding only None.
            if (allReports != null && allReports.Length > 0)
            {

                reports.AddRange(allReports);

                DropDownList reportDropDownList = new DropDownList();
                reportDropDownList.ID = "reportDropDownList";
                reportDropDownList.DataSource = reports;
                reportDropDownList.DataTextField = "name";
                reportDropDownList.DataValueField = "reportId";
                reportDropDownList.DataBind();
                reportDropDownList.Items.Insert(0, new ListItem("None", "-1"));
                // A null ReportId selects None; otherwise its string form has to equal one of the
                // bound reportId values.
                reportDropDownList.SelectedValue = config.ReportId?.ToString() ?? "-1";
                AddControlWithContainer(reportDropDownList, new Label()
                {
                    Text = GetTextFromResources(ReportItLabelText, "LayersAdmin_Report_Label", "ReportIT")
                });
            }

            // ResolutionGeolocation
            m_geolocationNAText = GetTextFromResources(null, "LayersAdmin_ResolutionGeolocation_NotAssigned_Text",
                "N/A");
            // Built by hand rather than bound, so each item's text and value are the same string.
            m_geolocationZoomDropDownList = new DropDownList();
            m_geolocationZoomDropDownList.ID = "GeolocationZoomDropDownList";
            m_geolocationZoomDropDownList.Items.Add(m_geolocationNAText);
            foreach (var resolution in config.Resolutions)
            {
                m_geolocationZoomDropDownList.Items.Add(resolution.ToString());
            }
            // A negative GeolocationResolution selects the N/A item; for example, -1 gives N/A,
            // while any other value must match some resolution's ToString output exactly.
            m_geolocationZoomDropDownList.SelectedValue = config.GeolocationResolution < 0
                ? m_geolocationNAText
                : config.GeolocationResolution.ToString();
            AddControlWithContainer(m_geolocationZoomDropDownList, new Label
            {
                Text = GetTextFromResources(ResolutionGeolocationText,
                    "LayersAdmin_ResolutionGeolocation_Label", "Zoom Resolution for Geolocation")
            });

            m_submitButton = new HtmlGenericControl("button")
            {
                ID = "SubmitButton",
                InnerText = GetTextFromResources(m_submitButtonText, "LayersAdmin_GeneralSubmitButton_Text", "Update")
            };
            m_submitButton.Attributes.Add("class", "adminFloatLeft");

            // The submit button goes through AddFormButtons, not AddControlWithContainer, so it
            // gets no label row.
            AddFormButtons(m_submitButton);
        }

        #endregion protected methods

        #region Private methods
        /// <summary>
        /// build collection of server control field values
        /// </summary>
        private string GetFieldValues()
        {
            // The members are collected here and joined by commas at the end, giving text such as
            // dpi: 96,projection: 3857 with no enclosing braces.
            List<string> fieldValues = new List<string>();

            fieldValues.Add(string.Format("dpi: {0}", m_dpi));

            fieldValues.Add(string.Format("projection: {0}", m_projection));

            fieldValues.Add(string.Format("displayProjection: {0}", m_displayProjection));

            // proxyHost is left out entirely when empty, so the script then sees it as undefined.
            if (!string.IsNullOrEmpty(m_proxyHost))
            {
                // The value goes through EscapeInvalidJavascriptChars and then GetJsonString,
                // whereas mapName below is quoted by hand.
                fieldValues.Add(string.Format("proxyHost: {0}", GetJsonString(EscapeInvalidJavascriptChars(m_proxyHost))));
            }

            // bool.ToString gives True or False, and lowercasing turns these into JavaScript
            // literals.
            fieldValues.Add(string.Format("kineticPan: {0}", m_kineticPan.ToString().ToLower()));
            // The map name is escaped for the single quotes it is wrapped in.
            fieldValues.Add(string.Format("mapName: '{0}'", EscapeInvalidJavascriptChars(MapName)));
            fieldValues.Add(string.Format("defaultMap: {0}", m_defaultMap.ToString().ToLower()));
            fieldValues.Add(string.Format("allowAnonymousAccess: {0}", m_allowAnonymousAccess.ToString().ToLower()));

            // Map controls are read from ConfigurationManager on every call, not from state kept
            // by this control.
            MapControl[] maps = ConfigurationManager.GetControls(MapName);
            if (maps != null && maps.Length > 0)
            {
                var mapControls = new System.Text.StringBuilder();
                mapControls.Append("mapControls:[");
                for (int i = 0; i < maps.Length; i++)
                {
                    // The doubled braces in the format string produce literal braces, so each
                    // control becomes { json }, followed by a comma.
                    mapControls.AppendFormat("{{ {0} }},", maps[i].GetJSON());
                }

                // The loop always leaves a trailing comma, which is removed here; two controls a
                // and b end up as mapControls:[{ a },{ b }].
                if (mapControls[mapControls.Length - 1] == ',') mapControls.Remove(mapControls.Length - 1, 1);
                mapControls.Append("]");

                fieldValues.Add(mapControls.ToString());
            }
            else
            {
                // No controls, or a null array, yields an explicit null instead of an empty array.
                fieldValues.Add("mapControls: null");
            }

            AddIn[] addins = ConfigurationManager.GetAddIns(MapName);
            if (addins != null && addins.Length > 0)
            {
                var addInControls = new System.Text.StringBuilder();
                addInControls.Append("addIns:[");
                for (int i = 0; i < addins.Length; i++)
                {
                    // FriendlyName is set on each add-in before GetJSON, so the serialized add-in
                    // carries the name from AddinLoader.
                    addins[i].FriendlyName = AddinLoader.GetFriendlyName(addins[i].Name);
                    addInControls.AppendFormat("{{ {0} }},", addins[i].GetJSON());
                }

                // Trimmed in the same way as the map controls array.
                if (addInControls[addInControls.Length - 1] == ',') addInControls.Remove(addInControls.Length - 1, 1);
                addInControls.Append("]");

                fieldValues.Add(addInControls.ToString());
            }
            else
            {
                fieldValues.Add("addIns: null");
            }

            // Null when CreateChildControls has not run yet, and in that case the member is left
            // out.
            if (m_geolocationNAText != null)
            {
                fieldValues.Add(string.Format("geolocationNAText: \"{0}\"", m_geolocationNAText));
            }

            return string.Join(",", fieldValues.ToArray());
        }
        #endregion Private methods

        #region Public Methods

        /// <summary>
        /// Initialises a new instance of the <see cref="GeneralMapSettingsControl"/> class.
        /// </summary>
        public GeneralMapSettingsControl()
        {
            // Names the client-side class that the base control pairs with this control's
            // configuration.
            ControlClass = "Talbenor.UI.Admin.GeneralMapSettingsControl";
            // Each entry pairs a script name with a resource name; jquery.numeric.js is listed
            // before the control's own script.
            ControlScriptCollection.Add("jquery.numeric.js", "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");
            ControlScriptCollection.Add("GeneralMapSettingsControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.GeneralMapSettingsControl.js");

            LoadingText = GetTextFromResources("", "LayersAdmin_Saving_Text", "Saving");

            // Set here so the local knowledge list appears unless the page turns it off before
            // CreateChildControls runs.
            ShowLocalKnowledge = true;
        }

        /// <summary>
        /// Overridden to include GeneralMapSettings field values.
        /// </summary>
        public override string GetConfig()
        {
            string baseConfig = base.GetConfig();
            // The base members come first, then a comma and a space, then this control's members,
            // for example: base members, dpi: 96,projection: 3857.
            return string.Format("{0}, {1}", baseConfig, GetFieldValues());
        }

        #endregion Public Methods
    }
}
