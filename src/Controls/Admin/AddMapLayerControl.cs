/*
 * Builds an admin form for adding a map layer: a type drop-down whose option values "1" to "11"
 * equal the IDs of eleven panels, each holding one layer-type editor. CreateChildControls fills
 * the drop-down with localized labels and adds it with a caption through AddControlWithContainer.
 * It then creates each editor and places it in its numbered panel through
 * AddControlToIndexedPanel, whose divs start with display none. The constructor sets the
 * JavaScript class and the script that the base prerender emits, so the client object can be
 * built. The CSS and text properties are only read while child controls are created, so they must
 * be set before then.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// Server control to handle the add on/accordian view of the WM tileserver layer control
    /// </summary>
    [System.Web.UI.PersistChildren(false), 
    System.Web.UI.ParseChildren(false,ChildrenAsProperties=false),
    System.Web.UI.ToolboxData("<{0}:AddMapLayerControl runat=server></{0}:AddMapLayerControl>"),
    System.ComponentModel.ToolboxItem(true)]
    public sealed class AddMapLayerControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// CSS class copied into every layer editor during CreateChildControls; a later change does
        /// not reach editors already built.
        /// </summary>
        private string m_textBoxCssClass = "";
        private string m_comboBoxCssClass = "";

        /// <summary>
        /// Type selector; its first item has value "-1", which matches no panel ID.
        /// </summary>
        private DropDownList m_selectTypeDropDownList;

        /// <summary>
        /// Passed as the first argument of GetTextFromResources for the caption label beside the
        /// type drop-down.
        /// </summary>
        public string SelectLayerTypeText { get { return m_selectLayerTypeText; } set { m_selectLayerTypeText = value; } }
        private string m_selectLayerTypeText = "";

        /// <summary>
        /// Passed as the first argument of GetTextFromResources for the placeholder item at the top
        /// of the drop-down.
        /// </summary>
        public string SelectLayerTypeDropdownText { get { return m_selectLayerTypeDropdownText; } set { m_selectLayerTypeDropdownText = value; } }
        private string m_selectLayerTypeDropdownText = "";

        #region Layer Controls

        /// <summary>
        /// One field per layer type, eleven in all; each editor sits in the panel whose ID equals
        /// its drop-down value.
        /// </summary>
        private Admin.LayerControls.BingLayerControl m_bingControl;
        private Admin.LayerControls.GeognoSISTileServiceLayerControl m_tileServiceLayerControl;
        private Admin.LayerControls.GoogleLayerControl m_googleControl;
        private Admin.LayerControls.GeognoSIS8LayerControl m_geognoSIS8LayerControl;
        private Admin.LayerControls.OpenStreetMapControl m_openStreetMapLayerControl;
        private Admin.LayerControls.XYZLayerControl m_xyzLayerControl;
        private Admin.LayerControls.TileCacheLayerControl m_tileCacheLayerControl;
        private Admin.LayerControls.WFSLayerControl m_wfsLayerControl;
        private Admin.LayerControls.WMSFromCapabilitiesLayerControl m_wmsFromCapabilitiesControl;
        private Admin.LayerControls.WMSLayerControl m_wmsLayerControl;
        private Admin.LayerControls.WMTSLayerControl m_wmtsLayerControl;
        #endregion // Layer Controls

        public AddMapLayerControl(): base()
        {
            // GetJSObject uses this as the constructor name, producing "... = new
            // Talbenor.UI.Admin.ManageLayers.AddMapLayerControl({ ... } );".
            ControlClass = "Talbenor.UI.Admin.ManageLayers.AddMapLayerControl";
            // OnPreRender emits ControlScriptCollection entries only when debugging is enabled.
            // Otherwise it emits the Admin.Mini.js bundle and NonDebugScriptCollection, and this
            // entry is not used.
            ControlScriptCollection.Add("AddMapLayerControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.AddMapLayerControl.js");
        }
        
        public string TextBoxCssClass { get { return m_textBoxCssClass; } set { m_textBoxCssClass = value; } }
        public string ComboBoxCssClass { get { return m_comboBoxCssClass; } set { m_comboBoxCssClass = value; } }

        public override string GetConfig()
        {
            // Adds no keys of its own, so the client object gets exactly the base configuration.
            return string.Format("{0}", base.GetConfig());
        }

        protected override void CreateChildControls()
        {
            // The base runs first, before this control adds the drop-down and panels to its
            // container.
            base.CreateChildControls();
            // Sets the text of the instruction label that the base constructor placed above all
            // other children.
            InstructionText = GetTextFromResources("", "LayersAdmin_AddLayers_InstructionText", "");
            m_selectTypeDropDownList = new DropDownList() { ID = "SelectTypeDropDownList", ToolTip = GetTextFromResources("", "LayersAdmin_Layer_Type_DropDown_Text_ToolTip", "Select a type of Overlay") };
            // Selected placeholder with value "-1", so until the user chooses a type the selected
            // value points at no panel.
            m_selectTypeDropDownList.Items.Add(new ListItem() { Selected = true, 
                                                             Text = GetTextFromResources(m_selectLayerTypeDropdownText, "LayersAdmin_Layer_Type_DropDown_Text", "---Select a type of Overlay---"), 
                                                             Value = "-1" });
            // Each option value must stay in step with the index given to AddControlToIndexedPanel
            // below. For example, "WFS" has value "8", and the panel with ID "8" holds the WFS
            // editor.
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_Bing", "Bing Maps"), 
                                                                 Value = "1" });
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_GeognoSIS_Tile_Service", "GeognoSIS Tile Service"), 
                                                                 Value = "2" });
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_Google", "Google Maps"), 
                                                                 Value = "3" });
            // Value "4" pairs with GeognoSIS8LayerControl in panel 4, whatever this caption says.
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_GeognoSis_HTTP", "GeognoSIS SWD"), 
                                                                 Value = "4" });
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_OSM", "Open Street Map"), 
                                                                 Value = "5" });
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_XYZ", "Regular Tile Cache"), 
                                                                 Value = "6" });
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_TileCache", "Tile Cache"), 
                                                                 Value = "7" });
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_WFS", "WFS"), 
                                                                 Value = "8" });
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_WMSCap", "WMS From Capabilities"), 
                                                                 Value = "9" });
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_WMS", "WMS"), 
                                                                 Value = "10" });
            m_selectTypeDropDownList.Items.Add(new ListItem() {  Text = GetTextFromResources("", "LayersAdmin_Layer_Type_WMTS", "WMTS"), 
                                                                 Value = "11" });
            
            // The label's AssociatedControlID becomes "SelectTypeDropDownList", and the wrapping
            // adminFormField div is added with no ID.
            AddControlWithContainer(m_selectTypeDropDownList, new Label() { Text = GetTextFromResources(m_selectLayerTypeText, "LayersAdmin_Layer_Type_Text", "Layer type") });

            // Each editor gets the same ScriptContentPlaceHolder and CSS classes, and AddState is
            // true for all eleven. IDs must stay unique among the panels.
            m_bingControl = new Admin.LayerControls.BingLayerControl() { ID = "AddBingLayer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            // Wraps the editor in a hidden div with class adminIndexPanel and ID "1", added to the
            // base container.
            AddControlToIndexedPanel(1, m_bingControl);

            m_tileServiceLayerControl = new Admin.LayerControls.GeognoSISTileServiceLayerControl() { ID = "AddGeognoSISTileLayer" , AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            AddControlToIndexedPanel(2, m_tileServiceLayerControl);

            m_googleControl = new Admin.LayerControls.GoogleLayerControl() { ID = "AddGoogleLayer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            AddControlToIndexedPanel(3, m_googleControl);

            m_geognoSIS8LayerControl = new Admin.LayerControls.GeognoSIS8LayerControl() { ID = "AddGeognoSIS8Layer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            AddControlToIndexedPanel(4, m_geognoSIS8LayerControl);

            m_openStreetMapLayerControl = new Admin.LayerControls.OpenStreetMapControl() { ID = "AddOSMLayer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            AddControlToIndexedPanel(5, m_openStreetMapLayerControl);

            m_xyzLayerControl = new Admin.LayerControls.XYZLayerControl() { ID = "AddXYZLayer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            AddControlToIndexedPanel(6, m_xyzLayerControl);
            
            m_tileCacheLayerControl = new Admin.LayerControls.TileCacheLayerControl() { ID = "AddTileCacheLayer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            AddControlToIndexedPanel(7, m_tileCacheLayerControl);

            m_wfsLayerControl = new Admin.LayerControls.WFSLayerControl() { ID = "AddWFSLayer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            AddControlToIndexedPanel(8, m_wfsLayerControl);

            // The ID "AddWMSFromCapabiltiesLayer" is used as it stands; changing it renames the
            // editor's server ID.
            m_wmsFromCapabilitiesControl = new Admin.LayerControls.WMSFromCapabilitiesLayerControl() { ID = "AddWMSFromCapabiltiesLayer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            AddControlToIndexedPanel(9, m_wmsFromCapabilitiesControl);

            m_wmsLayerControl = new Admin.LayerControls.WMSLayerControl() { ID = "AddWMSLayer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            AddControlToIndexedPanel(10, m_wmsLayerControl);

            m_wmtsLayerControl = new Admin.LayerControls.WMTSLayerControl() { ID = "AddWMTSLayer", AddState = true, ScriptContentPlaceHolder = ScriptContentPlaceHolder, TextBoxCssClass = m_textBoxCssClass, ComboBoxCssClass = m_comboBoxCssClass };
            // Last panel, index 11, matching the last drop-down value "11"; a new layer type needs
            // both a new option and a new panel with the same number.
            AddControlToIndexedPanel(11, m_wmtsLayerControl);
        }                       
    }
}
