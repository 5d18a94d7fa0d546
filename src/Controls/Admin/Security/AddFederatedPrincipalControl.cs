/*
 * Renders the server-side markup for adding, importing and bulk-deleting federated principals, and
 * gives a client-side script the settings it needs. The label and button text properties are read
 * when CreateChildControls builds three sibling containers: a single-principal form, a CSV import
 * form and an empty grid container with a delete-all button. GetConfig serializes the Labels,
 * Methods and Events objects to JSON, so the same control can be set up for users or for roles by
 * swapping those objects. Because the class implements INamingContainer, the fixed child IDs are
 * prefixed with this control's ID when rendered, so two instances on one page do not collide.
 */
using Newtonsoft.Json;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace Talbenor.Web.UI.Controls.Admin.Security
{
    /*
    * Class AddFederatedPrincipalControl, control used to add users and roles federated on the config to the database.
    */
    [ToolboxData("<{0}:AddFederatedPrincipalControl runat=server></{0}:AddFederatedPrincipalControl>")]
    public class AddFederatedPrincipalControl : AdminControlBase, INamingContainer
    {
        public string PrincipalNameLabel { get; set; }
        public string PrincipalText { get; set; }

        public string CreatePrincipalButtonLabel { get; set; }

        public string ImportPrincipalLabel { get; set; }
        public string ImportPrincipalText { get; set; }

        public string ImportPrincipalButtonLabel { get; set; }

        public string SelectFileButtonLabel { get; set; }

        public string DeleteAllButtonText { get; set; }

        /// <summary>
        /// Serialized whole into the messages entry of GetConfig; a null value is written as the
        /// JSON literal null.
        /// </summary>
        public FederatedPrincipalLabels Labels { get; set; }

        /// <summary>
        /// Serialized by its runtime type, so a FederatedUserMethods instance produces the keys
        /// getAll, removeAll, removePrincipal, addPrincipal and importPrincipal, with the user
        /// method names as values.
        /// </summary>
        public IFederatedMethods Methods { get; set; }

        public IFederatedEvents Events { get; set; }

        /// <summary>
        /// Written into the config through GetJsonString, not through JsonConvert like the three
        /// objects above.
        /// </summary>
        public string PermissionsDialogId { get; set; }
        public string DialogControllerId { get; set; }


        public AddFederatedPrincipalControl()
        {
            // ControlClass names the client-side type. The three scripts below are each registered
            // under a short name with its embedded resource path, and the DataTables and
            // TableTools scripts are registered alongside the control's own script.
            ControlClass = "Talbenor.UI.Admin.Security.AddFederatedPrincipalControl";
            ControlScriptCollection.Add("AddFederatedPrincipalControl.js", "Talbenor.Web.UI.Controls.Admin.Security.Resources.AddFederatedPrincipalControl.js");
            ControlScriptCollection.Add("jquery.dataTables.min.js", "Talbenor.Web.UI.Script.DataTables.jquery.dataTables.min.js");
            ControlScriptCollection.Add("TableTools.min.js", "Talbenor.Web.UI.Script.DataTables.TableTools.min.js");
        }

        /// <summary>
        /// Gets a config string for the instantiation of the control on the client side.
        /// </summary>
        /// <returns><see cref="String"/> A config string.</returns>
        public override string GetConfig()
        {
            // Appends to the base config without enclosing braces, so the result is a fragment of
            // an object literal; for example, with FederatedRoleMethods the methods entry reads
            // methods:{"getAll":"GetAllRoles","removeAll":"DeleteAllRoles",...}.
            return $"{base.GetConfig()},messages: {JsonConvert.SerializeObject(Labels)},methods:{JsonConvert.SerializeObject(Methods)}, events:{JsonConvert.SerializeObject(Events)}, permissionsDialogId:{GetJsonString(PermissionsDialogId)}, dialogControllerId:{GetJsonString(DialogControllerId)}";
        }

        /// <summary>
        /// Called by the .NET Framework to create the control class.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The base class builds its own children first, and the three containers below are
            // appended after them in the order add, import, delete.
            base.CreateChildControls();

            // Created before its container so its ID can be given to the label below as
            // AssociatedControlID, which renders the label's for attribute.
            var principalNameTextBox = new TextBox() { ID = "federatedPrincipalNameTextBox" };

            var addPrincipalContainer = new HtmlGenericControl("div") { ID = "addPrincipalContainer" };
            addPrincipalContainer.Attributes.Add("class", "addPrincipalContainer ui-helper-clearfix");
            Controls.Add(addPrincipalContainer);

            /*********** Add a single FederatedPrincipal ***************/
            var adminInformation = new HtmlGenericControl("div") { InnerHtml = PrincipalText };
            // InnerHtml writes PrincipalText as markup, whereas the add button label below uses
            // InnerText and is HTML-encoded.
            adminInformation.Attributes.Add("class", "addPrincipalText");
            addPrincipalContainer.Controls.Add(adminInformation);
            var objectCreation = new HtmlGenericControl("div");
            objectCreation.Attributes.Add("class", "adminFormField addPrincipalInputContainer ui-helper-clearfix");
            var addPrincipalButton = new HtmlGenericControl("button") { ID = "addFederatedPrincipalButton", InnerText = CreatePrincipalButtonLabel };
            addPrincipalButton.Attributes.Add("class", "adminFloatRight");
            objectCreation.Controls.Add(new Label() { Text = PrincipalNameLabel, AssociatedControlID = principalNameTextBox.ID, CssClass = "addPrincipalNameLabel" });
            objectCreation.Controls.Add(principalNameTextBox);
            objectCreation.Controls.Add(addPrincipalButton);
            addPrincipalContainer.Controls.Add(objectCreation);

            /*********** Import FederatedPrincipals*************/
            var principalImportContainer = new HtmlGenericControl("div") { ID = "importPrincipalContainer" };
            principalImportContainer.Attributes.Add("class", "importPrincipalContainer ui-helper-clearfix");
            Controls.Add(principalImportContainer);
            var principalImport = new HtmlGenericControl("div");
            principalImport.Attributes.Add("class", "adminFormField importPrincipalInputContainer ui-helper-clearfix");
            // A native file input whose accept attribute limits the browser's file picker to .csv
            // files; the attribute only filters the picker and does not check the chosen file.
            var fileUpload = new HtmlGenericControl("input") { ID = "importPrincipalUpload" };
            fileUpload.Attributes.Add("class", "importPrincipalUpload");
            fileUpload.Attributes.Add("type", "file");
            fileUpload.Attributes.Add("accept", ".csv");
            var principalImportText = new HtmlGenericControl("div") { InnerHtml = ImportPrincipalText };
            principalImportText.Attributes.Add("class", "importPrincipalText");
            var selectFileButton = new HtmlGenericControl("button") { ID = "selectImportFileButton" };
            selectFileButton.Attributes.Add("class", "selectImportFileButton adminFloatRight");
            selectFileButton.InnerHtml = SelectFileButtonLabel;
            // Disabled, so the user cannot type into it, and as a disabled input its value is not
            // posted with the form; the import label points at this box, not at the file input.
            var userFilePath = new TextBox() { ID = "selectedFileInput", CssClass = "selectedFileInput", Enabled = false };
            principalImport.Controls.Add(new Label() { Text = ImportPrincipalLabel, AssociatedControlID = userFilePath.ID, CssClass = "importPrincipalNameLabel" });
            principalImport.Controls.Add(userFilePath);
            principalImport.Controls.Add(selectFileButton);
            var importPrincipalButton = new HtmlGenericControl("button") { ID = "importFederatedPrincipalButton", InnerText = ImportPrincipalButtonLabel };
            importPrincipalButton.Attributes.Add("class", "adminFloatRight");
            var importButtonContainer = new HtmlGenericControl("div");
            importButtonContainer.Attributes.Add("class", "importButtonContainer ui-helper-clearfix");
            importButtonContainer.Controls.Add(importPrincipalButton);
            // The file input is placed directly in the import container, outside the labelled form
            // row, ahead of the explanatory text, the row and the import button.
            principalImportContainer.Controls.Add(fileUpload);
            principalImportContainer.Controls.Add(principalImportText);
            principalImportContainer.Controls.Add(principalImport);
            principalImportContainer.Controls.Add(importButtonContainer);

            /*************** Delete All Federated roles ***********************/
            var federatedPrincipalSelectionGrid = new HtmlGenericControl("div") { ID = "federatedPrincipalContainer" };
            federatedPrincipalSelectionGrid.Attributes.Add("class", "federatedPrincipalContainer ui-helper-clearfix");
            // Left empty on the server; no rows are written into this container here.
            Controls.Add(federatedPrincipalSelectionGrid);
            var deletePrincipalsButton = new HtmlGenericControl("button") { ID = "deletePrincipalsButton", InnerText = DeleteAllButtonText };
            deletePrincipalsButton.Attributes.Add("class", "adminFloatRight");
            // AddFormButtons is given the delete-all button and returns the control that holds it;
            // that holder gets its fixed ID only after it is returned.
            var federatedPrincipalButtonControl = AddFormButtons(deletePrincipalsButton);
            federatedPrincipalButtonControl.ID = "deletePrincipalsButtonContainer";
        }
    }
}
