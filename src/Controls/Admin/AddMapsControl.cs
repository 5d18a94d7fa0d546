/*
 * Builds an admin form for adding a map: a name box, a two-choice switch between starting a new
 * map and copying one, a drop-down of existing map names, and a create button. CreateChildControls
 * reads all maps from ConfigurationManager once and binds the drop-down to them. The constructor
 * registers the client script and sets the loading text. GetConfig passes the base configuration
 * through unchanged.
 */
namespace Talbenor.Web.UI.Controls.Admin
{
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Talbenor.Configuration;

    /// <summary>
    /// The AddMapsControl creates a new map or copies an existing one
    /// </summary>
    public sealed class AddMapsControl : AdminControlBase, INamingContainer
    {
        #region fields

        private TextBox m_mapNameTextBox;
        private DropDownList m_selectMapDropDownList;
        private HtmlGenericControl m_addNewMapButton;

        /// <summary>
        /// Binding a string array makes each item's value equal to its text. The posted value is
        /// therefore the localized label, not a fixed key, and a change in resource text changes
        /// the value the switch posts.
        /// </summary>
        private RadioButtonList m_newExistingRadioButtonList;
        // messages

        private string m_selectListLabel;
        private string m_mapNameTextBoxLabel;
        private string m_addButtonText;
        private string m_newMapText;
        private string m_existingMapText;
        #endregion

        /// <summary>
        /// Create the child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The first argument is a literal empty string here, unlike the other lookups in this
            // method that pass a settable field, so no property of this control feeds the
            // instruction text.
            InstructionText = GetTextFromResources("", "LayersAdmin_AddMaps_InstructionText", "");
           
            // get the existing maps that need copying
            ConfigurationDataSet.MapDataTable mapTable = ConfigurationManager.GetAllMaps();

            const string nameSpace = "LayersAdmin_AddMaps_";

            // create the elements
            m_mapNameTextBox = new TextBox { ID = "MapTitleTextBox" };

            AddControlWithContainer(m_mapNameTextBox, new Label{Text=GetTextFromResources(m_mapNameTextBoxLabel, nameSpace + "TextBox_Label", "Map Name")});

            // new exitisng map switch
            m_newExistingRadioButtonList = new RadioButtonList
                                               {
                                                   ID="NewExistingRadioButtonList",
                                                   RepeatLayout = RepeatLayout.UnorderedList
                                               };
            
            m_newExistingRadioButtonList.Attributes.Add("class", "newExistingMapUIList");

            var switchValues = new[] 
                                   { 
                                        GetTextFromResources(m_newMapText, nameSpace + "NewMap", "Create a new map"),
                                        GetTextFromResources(m_existingMapText, nameSpace + "ExistingMap", "Copy an existing map")
                                   };

            m_newExistingRadioButtonList.DataSource = switchValues;
            // DataBind must run before SelectedIndex is set, because the list has no items until
            // binding and index 0 would not exist yet.
            m_newExistingRadioButtonList.DataBind();
            m_newExistingRadioButtonList.SelectedIndex = 0; // set selected item to new map

            // Add the switch to the top of the form, and ensure it is visible by default
            AddFormButtons(new Control[] {m_newExistingRadioButtonList});


            m_selectMapDropDownList = new DropDownList { ID = "SelectMapsDropDownList" };

            // Both text and value come from the MapName column, so the posted value is the map
            // name itself. Duplicate names would show as separate items that post the same value.
            m_selectMapDropDownList.DataSource = mapTable;
            m_selectMapDropDownList.DataTextField = "MapName";
            m_selectMapDropDownList.DataValueField = "MapName";
            m_selectMapDropDownList.DataBind();

            AddControlWithContainer(m_selectMapDropDownList, new Label { Text = GetTextFromResources(m_selectListLabel, nameSpace + "Dropdown_Label", "Select A Map") });


            // A button element created this way gets no type attribute, and inside a form browsers
            // treat such a button as a submit button.
            m_addNewMapButton = new HtmlGenericControl("button")
                                    {
                                        ID = "AddNewMapButton",
                                        InnerText = GetTextFromResources(m_addButtonText, nameSpace + "AddButton_Text", "Create a new map")
                                    };
            m_addNewMapButton.Attributes.Add("class", "adminFloatLeft");

            AddFormButtons(new Control[] { m_addNewMapButton });
        }
        

        /// <summary>
        /// Initializes a new instance of the <see cref="AddMapsControl"/> class.
        /// </summary>
        public AddMapsControl()
        {
            ControlClass = "Talbenor.UI.Admin.AddMapsControl";

            ControlScriptCollection.Add("SelectMapsControl.js",
                                        "Talbenor.Web.UI.Controls.Admin.Resources.AddMapsControl.js");

            // The loading text is looked up in the constructor, before any page lifecycle step,
            // with Saving as the fallback text.
            LoadingText = GetTextFromResources("", "LayersAdmin_Saving_Text", "Saving");
        }

        public override string GetConfig()
        {
            var baseString = base.GetConfig();

            // The format string only wraps the base result, so this control adds no settings of
            // its own beyond those of AdminControlBase.
            return string.Format("{0}",
                                 baseString);
        }

        /// <summary>
        /// the label for the drop down list
        /// </summary>
        public string SelectListLabel
        {
            get
            {
                return m_selectListLabel;
            }
            set
            {
                m_selectListLabel = value;
            }
        }

        /// <summary>
        /// the text attached to the add button
        /// </summary>
        public string AddButtonText
        {
            get
            {
                return m_addButtonText;
            }
            set
            {
                m_addButtonText = value;
            }
        }    
    }
}
