/*
 * Builds the admin edit form for an Open Street Map layer and turns its property values into a
 * settings fragment. The constructor registers the client scripts and names the client class.
 * CreateChildControls then creates the inputs in a fixed order, and their label texts come from
 * resource lookups fed by the *Label properties. GetConfig appends the pairs built by
 * GetFieldValues to the base fragment. Those pairs are read from the backing fields set through
 * the *Value properties and from the inherited NameValue, so values must be assigned before the
 * config is requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;

namespace Talbenor.Web.UI.Controls.Admin.LayerControls
{
    /// <summary>
    /// INamingContainer gives the child IDs such as NameTextBox their own naming scope, so two of
    /// these controls can share one page without ID clashes.
    /// </summary>
    [ToolboxData("<{0}:OpenStreetMapControl runat=server></{0}:OpenStreetMapControl>")]
    [ToolboxItem(true)]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    public sealed class OpenStreetMapControl : EditableControlBase, INamingContainer
    {
        #region Member Variables

        /// <summary>
        /// Input controls exist only after CreateChildControls has run; before that these fields
        /// are null.
        /// </summary>
        private TextBox m_nameTextBox;
        private CheckBox m_sphericalMercatorCheckBox;
        private CheckBox m_visibleCheckBox;
        private TextBox m_copyrightTextBox;
        private TextBox m_numZoomLevelsTextBox;

        /// <summary>
        /// Values written into the config. A null or empty URL array produces no urls entry at all.
        /// </summary>
        private string[] m_urlValue;
        private bool m_sphericalMercatorValue;        
        private bool m_visibleValue;        
        private string m_copyrightValue;
        /// <summary>
        /// Left at its default of 0, this produces no numZoomLevels entry.
        /// </summary>
        private int m_numZoomLevelsValue;

        /// <summary>
        /// Each label override is passed as the first argument of GetTextFromResources while the
        /// child controls are built, so it must be set before CreateChildControls runs to have any
        /// effect.
        /// </summary>
        private string m_nameLabel;
        private string m_urlLabel;
        private string m_sphericalMercatorLabel;
        private string m_visibleLabel;
        private string m_copyrightLabel;
        private string m_numZoomLevelsLabel;
        private string m_tileHeightLabel;
        private string m_tileWidthLabel;

        #endregion Member Variables

        #region Constructor

        public OpenStreetMapControl()
        {
            // Each script is registered under a short key together with its embedded resource
            // name, and the shared layer script is added ahead of the Open Street Map one.
            ControlScriptCollection.Add("LayerControlBase.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.LayerControlBase.js");
            ControlScriptCollection.Add("OpenStreetMapControl.js", "Talbenor.Web.UI.Controls.Admin.LayerControls.Resources.OpenStreetMapControl.js");
            ControlClass = "Talbenor.UI.Admin.ManageLayers.OpenStreetMapControl";
        }

        #endregion Constructor

        #region Methods

        public override string GetConfig()
        {
            List<string> fieldValues = GetFieldValues();
            return string.Format("{0},{1}", base.GetConfig(), string.Join(",", fieldValues.ToArray()));
        }

        /// <summary>
        /// Uses the resource text, or "Open Street Map" as the fallback, after a dash inside a span
        /// with class adminLayerType.
        /// </summary>
        protected override string GetControlTypeSpan()
        {
            string controlType = GetTextFromResources("", "LayersAdmin_Layer_Type_OSM", "Open Street Map");
            return string.Format("<span class=\"adminLayerType\"> - {0}</span>", controlType);
        }

        private List<string> GetFieldValues()
        {
            List<string> fieldValues = new List<string>();

            // bool.ToString yields True or False, so ToLower turns these into true and false.
            fieldValues.Add(string.Format("visible:{0}", m_visibleValue.ToString().ToLower()));
            fieldValues.Add(string.Format("sphericalMercator:{0}", m_sphericalMercatorValue.ToString().ToLower()));
            fieldValues.Add(string.Format("nameValue:{0}", GetJsonString(EscapeInvalidJavascriptChars(NameValue))));

            // Each URL is escaped, JSON-quoted and followed by a comma. For two URLs a and b this
            // gives "urls: [A,B," with A and B the quoted forms; the trim and the closing bracket
            // then turn it into "urls: [A,B]".
            if (m_urlValue != null && m_urlValue.Length != 0)
            {
                string urlstring = "urls: [";
                foreach(string url in m_urlValue)
                {
                    urlstring += GetJsonString(EscapeInvalidJavascriptChars(url)) + ",";
                }
                // Removes the comma left after the last URL.
                urlstring = urlstring.TrimEnd(new char[] { ',' });
                urlstring += "]";
                fieldValues.Add(urlstring);
            }

            fieldValues.Add(string.Format("copyright:{0}", GetJsonString(EscapeInvalidJavascriptChars(m_copyrightValue))));

            // Zero or a negative count leaves the key out; 18 gives numZoomLevels:18.
            if (m_numZoomLevelsValue > 0)
            {
                fieldValues.Add(string.Format("numZoomLevels:{0}", m_numZoomLevelsValue));
            }

            return fieldValues;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Talbenor.Configuration.Connectors.IDBConfigReader configConnector = Configuration.Util.Utilities.GetConfigConnector();

            m_nameTextBox = new TextBox()
            {
                ID = "NameTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_OSMLayer_Name_ToolTip", "Name")
            };
            AddControlToEditView(m_nameTextBox, new Label() { Text = GetTextFromResources(m_nameLabel, "LayersAdmin_OSMLayer_Name", "Name") });

            // An empty div with the ID AddUrlsContainer and class adminFormField goes into the
            // edit view with a null label.
            HtmlGenericControl addUrlsContainer = new HtmlGenericControl("div") { ID = "AddUrlsContainer" };
            addUrlsContainer.Attributes.Add("class", "adminFormField");
            Label addUrlsContainerLabel = new Label() { Text = GetTextFromResources(m_urlLabel, "LayersAdmin_OSMLayer_URL", "URL") };
            AddControlToEditView(addUrlsContainer, null);

            m_sphericalMercatorCheckBox = new CheckBox()
            {
                ID = "SphericalMercatorCheckBox",
                Text = GetTextFromResources(m_sphericalMercatorLabel, "LayersAdmin_OSMLayer_SphericalMercator", "Spherical Mercator"),
                TextAlign = TextAlign.Left
            };
            // InputAttributes puts the title on the checkbox input element itself rather than on
            // its wrapper.
            m_sphericalMercatorCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_OSMLayer_SphericalMercator_ToolTip", "Spherical Mercator"));
            AddControlToEditView(m_sphericalMercatorCheckBox);

            m_visibleCheckBox = new CheckBox()
            {
                ID = "VisibleCheckBox",
                Text = GetTextFromResources(m_visibleLabel, "LayersAdmin_OSMLayer_Visible", "Visible"),
                TextAlign = TextAlign.Left
            };
            m_visibleCheckBox.InputAttributes.Add("title", GetTextFromResources("", "LayersAdmin_OSMLayer_Visible_ToolTip", "Visible"));
            AddControlToEditView(m_visibleCheckBox);

            m_copyrightTextBox = new TextBox()
            {
                ID = "CopyrightTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_OSMLayer_Copyright_ToolTip", "Copyright")
            };
            AddControlToEditView(m_copyrightTextBox, new Label() { Text = GetTextFromResources(m_copyrightLabel, "LayersAdmin_OSMLayer_Copyright", "Copyright") });
            
            m_numZoomLevelsTextBox = new TextBox()
            {
                ID = "NumZoomLevelsTextBox",
                CssClass = TextBoxCssClass,
                ToolTip = GetTextFromResources("", "LayersAdmin_OSMLayer_NumZoomLevels_ToolTip", "Number of Zoom Levels")
            };
            AddControlToEditView(m_numZoomLevelsTextBox, new Label() { Text = GetTextFromResources(m_numZoomLevelsLabel, "LayersAdmin_OSMLayer_NumZoomLevels", "Number of Zoom Levels") });
        }

        /// <summary>
        /// A fixed layer type string, reported to the base class.
        /// </summary>
        protected override string GetLayerType()
        {
            return "OSMOverlays";
        }

        #endregion Methods

        #region Properties
                
        /// <summary>
        /// Setting these properties only stores the value for GetFieldValues; it does not fill the
        /// text boxes or checkboxes.
        /// </summary>
        public string[] UrlValue
        {
            get { return m_urlValue; }
            set { m_urlValue = value; }
        }

        public bool SphericalMercatorValue
        {
            get { return m_sphericalMercatorValue; }
            set { m_sphericalMercatorValue = value; }
        }

        public bool VisibleValue
        {
            get { return m_visibleValue; }
            set { m_visibleValue = value; }
        }

        public string CopyrightValue
        {
            get { return m_copyrightValue; }
            set { m_copyrightValue = value; }
        }

        public int NumZoomLevelsValue
        {
            get { return m_numZoomLevelsValue; }
            set { m_numZoomLevelsValue = value; }
        }

        /// <summary>
        /// Label overrides are read once, in CreateChildControls.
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

        public string SphericalMercatorLabel
        {
            get { return m_sphericalMercatorLabel; }
            set { m_sphericalMercatorLabel = value; }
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

        public string NumZoomLevelsLabel
        {
            get { return m_numZoomLevelsLabel; }
            set { m_numZoomLevelsLabel = value; }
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

        #endregion Properties
    }
}
