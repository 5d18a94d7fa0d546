using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Talbenor.Configuration;
using System.Web.UI.HtmlControls;



namespace Talbenor.Web.UI.Controls.Admin
{

    /// <summary>
    /// Delete Map Control.
    /// </summary>
    [ToolboxData("<{0}:RemoveMapControl runat=server></{0}:RemoveMapControl>")]
    public class RemoveMapControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// Constructor.
        /// </summary>        
        public RemoveMapControl()
        {
            ControlClass = "Talbenor.UI.Admin.RemoveMapControl";
            // The script registered here reads the dialog texts that GetConfig adds to the config
            // object.
            ControlScriptCollection.Add("RemoveMapControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.RemoveMapControl.js");
        }

        /// <summary>
        /// CreateChildControls function.
        /// </summary>
        protected override void CreateChildControls()
        {
            // set instruction text
            InstructionText = GetTextFromResources("", "LayersAdmin_RemoveMap_InstructionText", "");

            //get all the maps.
            Talbenor.Configuration.ConfigurationDataSet.MapDataTable allMaps = Talbenor.Configuration.ConfigurationManager.GetAllMaps();
            // Only maps whose DefaultMap flag is null or false are offered, so the default map can
            // never be picked for deletion here; an empty list results if every map is marked
            // default.
            IEnumerable<Talbenor.Configuration.ConfigurationDataSet.MapRow> mapCollection = allMaps.Where(theRow => theRow.IsDefaultMapNull() || !theRow.DefaultMap);

            DropDownList selectMapsDropDownList = new DropDownList
            {
                ID = "selectMapsDropDownList",
                DataSource = mapCollection,
                DataTextField = "MapName",
                DataValueField = "MapName"
            };

            // DataBind must run after DataSource is set and before the list is added, or the
            // dropdown renders with no items; both text and value are MapName, so the name is what
            // the script gets back.
            selectMapsDropDownList.DataBind();

            //Add Select Map controls.
            AddControlWithContainer(selectMapsDropDownList, new Label
            {
                Text = GetTextFromResources(SelectMapListText, "LayersAdmin_RemoveMaps_Dropdown_Label", "Select A Map")
            });

            // delete button
            HtmlButton formSubmitButton = new HtmlButton()
            {
                ID = "deleteButton",
                InnerText = GetTextFromResources(DeleteButtonText, "LayersAdmin_RemoveMaps_Delete_Text", "Delete")
            };

            // The adminRemoveMapButton class lets the script attach its delete handler and
            // confirmation dialog to this button.
            formSubmitButton.Attributes.Add("class", "adminFloatRight adminRemoveMapButton");

            AddFormButtons(formSubmitButton);
        }

        /// <summary>
        /// Returns the JavaScript configuration object which will be sent to the browser to allow the
        /// AJAX Admin wizard to populate and drive the UI.
        /// </summary>
        public override string GetConfig()
        {
            // The base config is a bare list of properties with no braces, so extra properties are
            // appended after a comma rather than merged into an object.
            string strConfig = base.GetConfig();

            // Each dialog string is escaped and JSON-quoted because it is spliced straight into
            // script; a null property is passed through these helpers unchanged by this method.
            return String.Format("{0},deleteDialogText:{1},deleteDialogTitle:{2},deleteDialogConfirmationText:{3},deleteDialogCancelText:{4}",
                                           strConfig,
                                           GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogText)),
                                           GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogTitle)),
                                           GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogConfirmButtonText)),
                                           GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogCancelButtonText)));
        }

        /// <summary>
        /// Gets and Sets Cancel Button Text.
        /// </summary>
        public string CancelButtonText { get; set; }
        /// <summary>
        /// Gets and Sets Delete Button Text.
        /// </summary>
        public string DeleteButtonText { get; set; }
        /// <summary>
        /// Gets and Sets Select Map List Text.
        /// </summary>
        public string SelectMapListText { get; set; }
        /// <summary>
        /// Gets and Sets Delete dialog text.
        /// </summary>
        public string DeleteDialogText { get; set; }
        /// <summary>
        /// Gets and Sets Delete dialog title.
        /// </summary>
        public string DeleteDialogTitle { get; set; }
        /// <summary>
        /// Gets and Sets Delete dialog confirm button text.
        /// </summary>
        public string DeleteDialogConfirmButtonText { get; set; }
        /// <summary>
        /// Gets and Sets Delete dialog cancel button text.
        /// </summary>
        public string DeleteDialogCancelButtonText { get; set; }
    }
}
