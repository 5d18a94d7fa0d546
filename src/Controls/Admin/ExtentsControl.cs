using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;

namespace Talbenor.Web.UI.Controls.Admin
{

    /// <summary>
    /// Extents Control. Provides a UI which allows
    /// users to update a map extent.
    /// </summary>
    public sealed class ExtentsControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// The update button.
        /// </summary>
        private HtmlGenericControl m_updateButton;

        /// <summary>
        /// No Tile cache text used if tile cache clcik fails.
        /// </summary>
        private string m_noTileCacheFoundMessage;

        private string m_updateButtonText;

        private Unit m_mapWidth = new Unit(450, UnitType.Pixel);

        private Unit m_mapHeight = new Unit(300, UnitType.Pixel);

        private string m_maxExtentsText;

        private DropDownList m_selectExtent;

        private TextBox m_extentTitle;

        private string m_selectExtentLabel;

        private string m_extentTitleLabel;

        private string m_updateSuccessMessage;

        private string m_updatingText;


        /// <summary>
        /// Constructor.
        /// </summary>        
        public ExtentsControl()
        {
            ControlClass = "Talbenor.UI.Admin.ExtentsControl";
            ControlScriptCollection.Add("ExtentsControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.ExtentsControl.js");
            // The loading text is read in the constructor, so it is set before any markup property
            // is applied.
            LoadingText = GetTextFromResources("", "LayersAdmin_Saving_Text", "Saving");
        }

        /// <summary>
        /// Returns the JavaScript configuration object which will be sent to the browser to allow the
        /// AJAX Admin wizard to populate and drive the UI.
        /// </summary>
        public override string GetConfig()
        {
            IDBConfigReader connector = Utilities.GetConfigConnector();

            string strConfig = base.GetConfig();
            // The base config is extended with a second comma-separated fragment; changing a
            // property name here breaks the browser script that reads it.
            return String.Format("{0}, {1}",
                                         strConfig,
                                         String.Format("id:'{1}', parentControl: '{0}', " +
                                                       "embeddedMapUrl: '{2}', mapName: '{3}', mapId: '{4}', " +
                                                       "extents: [{5}], " +
                                                       "currentExtent:{6}, " +
                                                       "noTileCacheSetMessage:{7}",
                                                        ClientID, ID,
                                                        ConfigurationManager.GetAppSetting("Talbenor.Web.UI.Admin.InitialMapLocation.MapUrl"), ConfigurationManager.GetAppSetting("Talbenor.Web.UI.Admin.InitialMapLocation.MapName"), ClientID + "MaxExtentMap",
                                                        GetExtentJSONArray(), 
                                                        GetJsonString(EscapeInvalidJavascriptChars(connector.GetMapExtent(MapName))), 
                                                        GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(m_noTileCacheFoundMessage, "LayersAdmin_Extents_NoTileCacheFoundText", "No tile cache found.")))));
        }

        /// <summary>
        /// Gets the extents as an array of JSON object strings ready to go into a JSON array.
        /// </summary>
        private string GetExtentJSONArray()
        {
            IDBConfigReader connector = Utilities.GetConfigConnector();

            // Extents are read again here and again in CreateChildControls, so the list sent to
            // the browser and the dropdown come from two separate queries.
            DataTable allExtents = connector.GetAllExtents();
            List<string> extentStrings = new List<string>();

            foreach (DataRow row in allExtents.Rows)
            {
                // Invariant number formatting keeps the decimal point as "." so coordinates such
                // as 1234.5 are not written as 1234,5, which would split a value in the JavaScript
                // object; the name is string-encoded because it sits inside single quotes.
                extentStrings.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "{{ extentId:{0},extentName:'{1}', minX:{2},minY:{3},maxX:{4},maxY:{5} }}", row["ExtentID"], HttpUtility.JavaScriptStringEncode(Convert.ToString(row["Name"], CultureInfo.InvariantCulture)), row["MinX"], row["MinY"], row["MaxX"], row["MaxY"]));
            }

            // An empty extents table yields an empty string, which gives "extents: []" in the
            // config.
            return String.Join(",", extentStrings.ToArray());
        }

        /// <summary>
        /// CreateChildControls function.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base controls are created first so the map holder and form buttons added below
            // come after them.
            base.CreateChildControls();

            // set instruction text
            InstructionText = GetTextFromResources("", "LayersAdmin_Extents_InstructionText", "");

            IDBConfigReader connector = Utilities.GetConfigConnector();

            HtmlGenericControl mapHolder = new HtmlGenericControl("div");
            mapHolder.ID = "MaxMapPlaceHolderDiv";
            // Invariant formatting keeps unit values like 450.5px valid CSS in any server culture;
            // relative positioning gives the map script a container to place absolutely positioned
            // content in.
            mapHolder.Attributes.Add("style", String.Format("width:{0}; height:{1}; position:relative", MapWidth.ToString(CultureInfo.InvariantCulture.NumberFormat), MapHeight.ToString(CultureInfo.InvariantCulture.NumberFormat)));

            AddFormButtons(mapHolder);

            //Create dropdown of extents along with the new option
            m_selectExtent = new DropDownList();
            m_selectExtent.ID = "SelectExtentDropDownList";
            m_selectExtent.DataSource = connector.GetAllExtents();
            m_selectExtent.DataTextField = "Name";
            m_selectExtent.DataValueField = "ExtentID";

            // Binding must happen before the fixed items are inserted, otherwise DataBind would
            // clear them.
            m_selectExtent.DataBind();

            // The negative values -1 and -2 cannot clash with stored extent IDs as long as those
            // are non-negative, letting the script tell the sentinel choices apart from real
            // extents.
            m_selectExtent.Items.Insert(0, new ListItem { Value = "-1", Text = "New Extent" }); // Extent does not exist
            // No Extent is selected by default, so the page opens without applying a saved extent.
            m_selectExtent.Items.Insert(1, new ListItem { Value = "-2", Text = "No Extent", Selected = true });

            AddControlWithContainer(m_selectExtent, new Label
            {
                Text = GetTextFromResources(m_selectExtentLabel, "LayersAdmin_Extents_SelectExtent", "Use current extent")
            });

            //Create textbox for load or save of extents/tile caches
            m_extentTitle = new TextBox();
            m_extentTitle.ID = "ExtentTitleTextBox";

            AddControlWithContainer(m_extentTitle, new Label
            {
                Text = GetTextFromResources(m_extentTitleLabel, "LayersAdmin_Extents_ExtentTitle", "Title")
            });
            HtmlGenericControl tileCacheButton = new HtmlGenericControl("button");
            // The script finds this button by this ID as it stands, so its spelling must not
            // change on only one side.
            tileCacheButton.ID = "PopulateFromTileCacheButon";
            tileCacheButton.InnerText = GetTextFromResources("", "LayersAdmin_Extents_PopulateFromTileCacheText", "Populate from Tile Cache");
            tileCacheButton.Attributes.Add("class", "adminFloatLeft");
            AddFormButtons(tileCacheButton);
            
            //Update button
            m_updateButton = new HtmlGenericControl("button");
            m_updateButton.ID = "UpdateButton";
            m_updateButton.InnerText = GetTextFromResources(m_updateButtonText, "LayersAdmin_Extents_UpdateText", "Update");
            m_updateButton.Attributes.Add("class", "adminFloatLeft");
            AddFormButtons(m_updateButton);
        }

        /// <summary>
        /// Sets and Returns the "No Tile Cache Found" message. To be displayed if no tile cache is discovered.
        /// </summary>
        /// <value>The "tile cache not found" message.</value>
        public string NoTileCacheFoundMessage { get { return m_noTileCacheFoundMessage; } set { m_noTileCacheFoundMessage = value; } }

        /// <summary>
        /// Sets and returns the text to be displayed on the update button.
        /// </summary>
        public string UpdateButtonText { get { return m_updateButtonText; } set { m_updateButtonText = value; } }

        /// <summary>
        /// Sets and gets the map width.
        /// </summary>
        public Unit MapWidth { get { return m_mapWidth; } set { m_mapWidth = value; } }

        /// <summary>
        /// Sets and gets the map height.
        /// </summary>
        public Unit MapHeight { get { return m_mapHeight; } set { m_mapHeight = value; } }

        /// <summary>
        /// Gets and Sets the max extents text.
        /// </summary>
        public string MaxExtentsText { get { return m_maxExtentsText; } set { m_maxExtentsText = value; } }

        /// <summary>
        /// Gets and sets the select extent label.
        /// </summary>
        public string SelectExtentLabel { get { return m_selectExtentLabel; } set { m_selectExtentLabel = value; } }

        /// <summary>
        /// Gets and sets the extent title label.
        /// </summary>
        public string ExtentTitleLabel { get { return m_extentTitleLabel; } set { m_extentTitleLabel = value; } }

        /// <summary>
        /// Gets and sets the update success message.
        /// </summary>
        public string UpdateSuccessMessage { get { return UpdateSuccessText; } set { UpdateSuccessText = value; } }

        /// <summary>
        /// Gets and sets the updating text.
        /// </summary>
        public new string UpdatingText { get { return base.UpdatingText; } set { base.UpdatingText = value; } }
    }
}
