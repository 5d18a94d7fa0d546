/*
 * Builds an admin form for adding an extra map layer: a layer type drop-down, then two child layer
 * editors, one for WMS and one for GeognoSIS files. Each editor goes into an indexed panel whose
 * index equals the drop-down value that selects it. The constructor names the client class and its
 * embedded script. CreateChildControls reads the CSS class and label properties once, so they must
 * be set before the child controls are created.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.Controls.Admin.LayerControls;

namespace Talbenor.Web.UI.Controls.Admin
{
    [ToolboxData("<{0}:AddAdditionalMapLayersContol runat=server></{0}:AddAdditionalMapLayersContol>")]	
    
    public class AddAdditionalMapLayersContol : AdminControlBase,INamingContainer
    {
        
        /// <summary>
        /// Created in CreateChildControls. Its item values -1, 1 and 2 must stay in step with the
        /// panel indexes used below.
        /// </summary>
        private DropDownList m_selectTypeDropDownList;
        private WMSLayerControl m_wmsLayerControl;
        private AdditionalGeognoSIS8LayerControl m_geognosisLayer;

        /// <summary>
        /// Both layer editors receive these CSS class values when they are built, so a change made
        /// later through the properties does not reach editors that already exist.
        /// </summary>
        private string m_textBoxCssClass = "";
        private string m_comboBoxCssClass = "";
        /// <summary>
        /// Both label texts start empty. They are passed to GetTextFromResources as its first
        /// argument, where the other calls in this class pass an empty string.
        /// </summary>
        private string m_selectLayerTypeText = "";
        private string m_selectLayerTypeDropdownText = "";


        public AddAdditionalMapLayersContol()
        {
            ControlClass = "Talbenor.UI.Admin.ManageLayers.AddAdditionalMapLayerControl";
            ControlScriptCollection.Add("AddAdditionalMapLayerControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.AddAdditionalMapLayerControl.js");
        }

        public override string GetConfig()
        {
            // Adds no settings of its own and returns the base configuration unchanged.
            return string.Format("{0}", base.GetConfig());
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            
            InstructionText = GetTextFromResources("","LayersAdmin_AddAdditionalLayers_InstructionText",
                           "");

            m_selectTypeDropDownList = new DropDownList()
            {
                ID = "SelectTypeDropDownList",
                ToolTip = GetTextFromResources("", "LayersAdmin_Layer_Type_DropDown_Text_ToolTip",
                            "Select a type of Overlay")
            };

            // The placeholder item is selected by default, and no panel is created for its value
            // -1.
            m_selectTypeDropDownList.Items.Add(new ListItem() { Selected = true, Text = GetTextFromResources(m_selectLayerTypeDropdownText,"LayersAdmin_Layer_Type_DropDown_Text",
                            "---Select a type of Overlay---"),   Value="-1"});

            m_selectTypeDropDownList.Items.Add(new ListItem() { Text = GetTextFromResources("", "LayersAdmin_Layer_Type_WMS",
                            "WMS"), Value = "1" });
            m_selectTypeDropDownList.Items.Add(new ListItem() { Text = GetTextFromResources("", "LayersAdmin_Layer_Type_GeognoSis_HTTP_File",
                            "GeognoSIS File"), Value = "2" });
            this.AddControlWithContainer(m_selectTypeDropDownList,new Label()
            {
                Text = GetTextFromResources(m_selectLayerTypeText, "LayersAdmin_Layer_Type_Text",
                            "Layer type")
            });


            m_wmsLayerControl = new WMSLayerControl()
            {
                ID = "AddAdditiontalWMSLayer",
                AddState = true,
                ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                TextBoxCssClass = this.m_textBoxCssClass,
                ComboBoxCssClass = this.m_comboBoxCssClass,
                IsAdditionalLayer=true
            };
            // Index 1 matches the WMS item's value "1". Only this editor is marked as an
            // additional layer.
            AddControlToIndexedPanel(1, m_wmsLayerControl);

            m_geognosisLayer = new AdditionalGeognoSIS8LayerControl()
            {
                ID = "AddAdditionalGeognoSISLayer",
                AddState = true,
                ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                TextBoxCssClass = this.m_textBoxCssClass,
                ComboBoxCssClass = this.m_comboBoxCssClass
            };
            // Index 2 matches the GeognoSIS File item's value "2". Both editors start in add state
            // and share this control's script placeholder.
            AddControlToIndexedPanel(2, m_geognosisLayer);
            
        }

        /// <summary>
        /// css class in the text boxes
        /// </summary>
        public string TextBoxCssClass
        {
            get { return m_textBoxCssClass; }
            set { m_textBoxCssClass = value; }
        }
        /// <summary>
        /// css class in the combo boxes
        /// </summary>
        public string ComboBoxCssClass
        {
            get { return m_comboBoxCssClass; }
            set { m_comboBoxCssClass = value; }
        }

        public string SelectLayerTypeText
        {
            get { return m_selectLayerTypeText; }
            set { m_selectLayerTypeText = value; }
        }

        public string SelectLayerTypeDropdownText
        {
            get { return m_selectLayerTypeDropdownText; }
            set { m_selectLayerTypeDropdownText = value; }
        }
    }
}
