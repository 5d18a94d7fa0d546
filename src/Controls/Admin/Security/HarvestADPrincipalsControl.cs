/*
 * Renders the admin panel for harvesting principals. It consists of a harvest button row, an empty
 * container div and a row with two delete buttons. The constructor registers the control's own
 * script plus the DataTables and TableTools scripts. GetConfig sends Labels and Methods to the
 * client as JSON under messages and methods. Button captions come straight from the three text
 * properties, so they must be set before CreateChildControls runs.
 */
namespace Talbenor.Web.UI.Controls.Admin.Security
{
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    using Newtonsoft.Json;

    [ToolboxData("<{0}:HarvestADUsersControl runat=server></{0}:HarvestADUsersControl>")]
    public class HarvestADPrincipalsControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// Serialized as the messages object in GetConfig. A null value is written as JSON null.
        /// </summary>
        public HarvestADPrincipalLabels Labels { get; set; }

        /// <summary>
        /// Serialized through Json.NET using the runtime type of the assigned object, so whatever
        /// public members the implementation exposes appear under methods.
        /// </summary>
        public IHarvestADPrincipalMethods Methods { get; set; }

        public string HarvestPrincipalsButtonText { get; set; }

        public string DeleteAllPrincipalsButtonText { get; set; }

        public string DeleteSelectedPrincipalsButtonText { get; set; }

        public HarvestADPrincipalsControl()
        {
            this.ControlClass = "Talbenor.UI.Admin.Security.HarvestADPrincipalsControl";

            // scripts for this control.
            this.ControlScriptCollection.Add("HarvestADPrincipalsControl.js", "Talbenor.Web.UI.Controls.Admin.Security.Resources.HarvestADPrincipalsControl.js");
            this.ControlScriptCollection.Add("jquery.dataTables.min.js", "Talbenor.Web.UI.Script.DataTables.jquery.dataTables.js");
            this.ControlScriptCollection.Add("TableTools.min.js", "Talbenor.Web.UI.Script.DataTables.TableTools.js");
        }

        public override string GetConfig()
        {
            // Produces text like "<base>,messages: {...},methods:{...}". If Labels or Methods is
            // unset, the corresponding value is null.
            return string.Format("{0},messages: {1},methods:{2}", base.GetConfig(), JsonConvert.SerializeObject(this.Labels), JsonConvert.SerializeObject(this.Methods));
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // harvest principals button.
            HtmlGenericControl harvestPrincipalsButton = new HtmlGenericControl("button") { ID = "harvestPrincipalsButton", InnerText = this.HarvestPrincipalsButtonText };
            harvestPrincipalsButton.Attributes.Add("class", "adminFloatRight");
            // AddFormButtons returns the wrapping container. Its ID is assigned afterwards so the
            // client script can find the row by a fixed ID.
            HtmlGenericControl harvestPrincipalsButtonContainer = this.AddFormButtons(harvestPrincipalsButton);
            harvestPrincipalsButtonContainer.ID = "harvestPrincipalsButtonContainer";

            // add the data tables container - this is populated after harvesting principals is completed.
            HtmlGenericControl harvestPrincipalsContainer = new HtmlGenericControl("div")
            {
                ID = "harvestPrincipalContainer"
            };
            harvestPrincipalsContainer.Attributes.Add("class", "harvestPrincipalContainer ui-helper-clearfix");
            this.Controls.Add(harvestPrincipalsContainer);

            // delete principals buttons.
            HtmlGenericControl deletePrincipalButton = new HtmlGenericControl("button") { ID = "deletePrincipalsButton", InnerText = this.DeleteAllPrincipalsButtonText };
            deletePrincipalButton.Attributes.Add("class", "adminFloatRight");

            HtmlGenericControl deleteSelectionButton = new HtmlGenericControl("button") { ID = "deleteSelectionButton", InnerText = this.DeleteSelectedPrincipalsButtonText };
            deleteSelectionButton.Attributes.Add("class", "adminFloatRight");
            // Both delete buttons are passed in one call, so they share a single container with
            // its own fixed ID.
            HtmlGenericControl deletePrincipalsButtonContainer = this.AddFormButtons(deletePrincipalButton, deleteSelectionButton);
            deletePrincipalsButtonContainer.ID = "deletePrincipalsButtonContainer";
        }
    }
}
