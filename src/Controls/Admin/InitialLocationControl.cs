/*
 * Admin control for setting a map's initial view. It reads the map's stored initial location and
 * icons, then builds an embedded-map placeholder, a show-marker checkbox, an icon list and an
 * Update button. CreateChildControls loads X, Y, resolution, scale and the current marker into
 * fields, and GetConfig reads those fields through GetFieldValues. The config therefore reflects
 * stored values only after the child controls are built. The map URL and map name sent to the
 * script come from application settings, not from MapName.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using System.Diagnostics.CodeAnalysis;
using Talbenor.Configuration.Connectors;
using System.Collections.Generic;
using System.Globalization;

namespace Talbenor.Web.UI.Controls.Admin
{
    [SuppressMessage("Microsoft.Design", "CA2237:MarkISerializableTypesWithSerializable", Justification="ControlBase has been obsoleted."), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="3rd party API's")]
    public sealed class InitialLocationControl : AdminControlBase, INamingContainer
    {
        private HtmlGenericControl m_updateButton;

        private CheckBox m_showMarkerCheckBox;
        private DropDownList m_markerIconDropDownList;

        private string m_updateButtonText, m_showInitialLocationMarkerText, m_markerIconText;
        /// <summary>
        /// Nullable so that a missing initial location leaves the value out of the client config
        /// instead of sending zero.
        /// </summary>
        private double? m_xValue, m_yValue;
        private decimal? m_resolutionValue;
        private double? m_scaleValue;
        /// <summary>
        /// Name of the map's first icon, or null when the map has none.
        /// </summary>
        private string m_currentMarker;

        /// <summary>
        /// The constructor sets these to 450 by 300 pixels.
        /// </summary>
        private Unit m_mapWidth, m_mapHeight;

        public InitialLocationControl()
        {
            m_mapWidth = new Unit(450, UnitType.Pixel);
            m_mapHeight = new Unit(300, UnitType.Pixel);
            ControlClass = "Talbenor.UI.Admin.InitialLocationControl";
            ControlScriptCollection.Add("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.debug.js");
            NonDebugScriptCollection.Add("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.debug.js");
            ControlScriptCollection.Add("InitialLocationControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.InitialLocationControl.js");
        }

        public override string GetConfig()
        {
            // mapId is the ClientID plus a fixed suffix, so each instance gets its own map element
            // id. The field values come last and may be an empty string.
            return String.Format("{0}, embeddedMapUrl: '{1}', mapName: '{2}', mapId: '{3}', {4}",
                base.GetConfig(),
                Configuration.ConfigurationManager.GetAppSetting("Talbenor.Web.UI.Admin.InitialMapLocation.MapUrl"),
                Configuration.ConfigurationManager.GetAppSetting("Talbenor.Web.UI.Admin.InitialMapLocation.MapName"),
                ClientID + "InitialLocationMap",
                GetFieldValues());
        }

        /// <summary>
        /// Adds an entry only for each value that is present and joins the entries with commas. For
        /// example, X 12.5 and Y 40 with nothing else give "locationX: 12.5,locationY: 40", and no
        /// values give an empty string.
        /// </summary>
        private string GetFieldValues()
        {
            List<string> jsonValues = new List<string>();

            if (m_xValue.HasValue)
            {
                // On a server whose culture uses a comma as decimal separator, the current culture
                // would emit 12,5 into the script; the invariant culture emits 12.5.
                jsonValues.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "locationX: {0}", m_xValue));
            }
            if (m_yValue.HasValue)
            {
                jsonValues.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "locationY: {0}", m_yValue));
            }
            if (m_scaleValue.HasValue)
            {
                // Like the other numbers, scale is formatted with the invariant culture, so 2500.5
                // stays "2500.5" on any server.
                jsonValues.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "scale: {0}", m_scaleValue));
            }
            if (m_resolutionValue.HasValue)
            {
                jsonValues.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "resolution: {0}", m_resolutionValue));
            }
            if (m_currentMarker != null)
            {
                // Unlike the numbers, the marker name is escaped and quoted as a JSON string.
                jsonValues.Add(String.Format("currentMarker: {0}", GetJsonString(EscapeInvalidJavascriptChars(m_currentMarker))));
            }
            return String.Join(",", jsonValues.ToArray());
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The fallback is empty, so no instruction appears when the resource is missing.
            InstructionText = GetTextFromResources("", "LayersAdmin_InitialLocation_InstructionText", "");

            IDBConfigReader configReader = Configuration.Util.Utilities.GetConfigConnector();

            MapConfiguration map = null;

            try
            {
                // A NoMapsException falls back to an empty configuration so the form still builds.
                map = Configuration.ConfigurationManager.GetMapConfiguration(MapName);
            }
            catch (Configuration.Configuration.Exceptions.NoMapsException)
            {
                map = new MapConfiguration();
            }
            
            // These values replace anything assigned earlier through XValue, YValue,
            // ResolutionValue or ScaleValue. With no initial location, all four become null and
            // are left out of the config.
            m_xValue = map.InitialLocation != null ? (double?)(map.InitialLocation.X) : null;
            m_yValue = map.InitialLocation != null ? (double?)(map.InitialLocation.Y) : null;
            m_resolutionValue = map.InitialLocation != null ? (decimal?)(map.InitialLocation.Resolution) : null;

            // Icons assigned to this map; only the first one's name is used, as the current
            // marker.
            ConfigurationDataSet.IconsDataTable iconsTable = configReader.GetMapIcons(MapName);
            
            m_scaleValue = map.InitialLocation != null ? (double?)(map.InitialLocation.Scale) : null;
            
            HtmlGenericControl mapPlaceholderDiv = new HtmlGenericControl("div")
            {
                ID = "MapPlaceHolderDiv"
            };
            mapPlaceholderDiv.Attributes.Add("class", "adminEmbeddedMapContainer");
            // The Unit values are formatted with the invariant culture, e.g. 450 pixels gives
            // 450px.
            mapPlaceholderDiv.Attributes.Add("style", string.Format("width: {0}; height:{1}; position:relative", MapWidth.ToString(CultureInfo.InvariantCulture.NumberFormat), MapHeight.ToString(CultureInfo.InvariantCulture.NumberFormat)));
            AddFormButtons(mapPlaceholderDiv);

            // The Show Marker CheckBox is added after the map.
            m_showMarkerCheckBox = new CheckBox
            {
                ID = "ShowMarkerCheckBox",
                Text = GetTextFromResources(m_showInitialLocationMarkerText, "LayersAdmin_InitialLocation_ShowMarkerLabel", "Show Initial Position Marker"),
                TextAlign = TextAlign.Left,
                Checked = (map.InitialLocation != null) ? map.InitialLocation.ShowMarker : false
            };

            // The checkbox starts unchecked when the map has no initial location, and it is added
            // without a separate label.
            AddControlWithContainer(m_showMarkerCheckBox, null);            

            m_markerIconDropDownList = new DropDownList
            {
                ID = "MarkerIconDropDownList"
            };

            // The list offers every icon, shown by Name with IconID as the value, not only the
            // map's own icons.
            m_markerIconDropDownList.DataSource = configReader.GetAllIcons();
            m_markerIconDropDownList.DataTextField = "Name";
            m_markerIconDropDownList.DataValueField = "IconID";
            m_markerIconDropDownList.DataBind();

            // Without map icons, m_currentMarker keeps its previous value, which is null on a
            // fresh control, and currentMarker is then left out of the config.
            if (iconsTable != null && iconsTable.Rows.Count > 0)
            {
                m_currentMarker = iconsTable[0].Name;
            }

            Label markerIconLabel = new Label
            {
                Text = GetTextFromResources(m_markerIconText, "LayersAdmin_InitialLocation_SelectIconLabel", "Initial Position Marker")
            };
            AddControlWithContainer(m_markerIconDropDownList, markerIconLabel);

            m_updateButton = new HtmlGenericControl("button")
            {
                ID = "UpdateButton",
                InnerText = GetTextFromResources(m_updateButtonText, "LayersAdmin_InitialLocation_UpdateText", "Update")
            };
            // The Update button is added after the marker fields.
            AddFormButtons(m_updateButton);
        }

        /// <summary>
        /// UpdateButtonText, ShowInitialLocationMarkerText and MarkerIconText are each passed to
        /// GetTextFromResources together with a resource key and a fixed fallback.
        /// </summary>
        public string UpdateButtonText
        {
            get
            {
                return m_updateButtonText;
            }
            set
            {
                m_updateButtonText = value;
            }
        }

        /// <summary>
        /// A value set here before CreateChildControls is overwritten when that method reloads the
        /// location from the map configuration.
        /// </summary>
        public double? XValue
        {
            get 
            { 
                return m_xValue; 
            }
            set 
            { 
                m_xValue = value; 
            }
        }

        public double? YValue
        {
            get
            {
                return m_yValue;
            }
            set
            {
                m_yValue = value;
            }
        }

        public decimal? ResolutionValue
        {
            get
            {
                return m_resolutionValue;
            }
            set
            {
                m_resolutionValue = value;
            }
        }

        public double? ScaleValue
        {
            get
            {
                return m_scaleValue;
            }
            set
            {
                m_scaleValue = value;
            }
        }

        /// <summary>
        /// Read only for the placeholder div's inline width.
        /// </summary>
        public Unit MapWidth
        {
            get
            {
                return m_mapWidth;
            }
            set
            {
                m_mapWidth = value;
            }
        }

        public Unit MapHeight
        {
            get
            {
                return m_mapHeight;
            }
            set
            {
                m_mapHeight = value;
            }
        }

        public string ShowInitialLocationMarkerText
        {
            get
            {
                return m_showInitialLocationMarkerText;
            }
            set
            {
                m_showInitialLocationMarkerText = value;
            }
        }

        public string MarkerIconText
        {
            get
            {
                return m_markerIconText;
            }
            set
            {
                m_markerIconText = value;
            }
        }
    }
}
