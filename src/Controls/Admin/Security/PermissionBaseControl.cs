/*
 * Provides the shared layout and configuration for permission pages. There are four containers for
 * principal, map permissions, add-in permissions and the update button. The maps and add-ins
 * section is filled only with headers and empty target divs. GetConfig appends the allowed, denied
 * and unset texts, the Messages and Events objects, and two generated arrays to the base
 * configuration. The maps array comes from configuration. The add-ins array lists only configured
 * add-ins that the loader reports as authenticated.
 */
namespace Talbenor.Web.UI.Controls.Admin.Security
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    using Talbenor.Configuration;
    using Talbenor.Web.UI.Util;
    using AddIn = Talbenor.Web.UI.Util.AddIn;

    using Newtonsoft.Json;

    /// <summary>
    /// Protected getters with private setters let derived controls add content to the four
    /// containers but not replace them.
    /// </summary>
    public class PermissionBaseControl : AdminControlBase, INamingContainer
    {

        public string MapPermissionsText { get; set; }

        public string PermissionsListHeaderCssClass { get; set; }

        public string SelectionComboBoxLabel { get; set; }

        public string AddInPermissionsText { get; set; }

        public string AllowedText { get; set; }

        public string DeniedText { get; set; }

        public string UnsetText { get; set; }

        public string UnsetButtonText { get; set; }

        public PermissionLabels Messages { get; set; }

        public IFederatedEvents Events { get; set; }

        protected HtmlGenericControl PrincipalContainer { get; private set; }

        protected HtmlGenericControl MapPermissionsContainer { get; private set; }

        protected HtmlGenericControl AddInPermissionsContainer { get; private set; }

        protected HtmlGenericControl ButtonContainer { get; private set; }

        /// <summary>
        /// The containers are created and added in the constructor, so they exist before any
        /// CreateChildControls override runs and always keep the order principal, maps, add-ins,
        /// buttons.
        /// </summary>
        public PermissionBaseControl()
        {
            // permissions container
            this.PrincipalContainer = new HtmlGenericControl("div") { ID = "principalContainer" };
            this.PrincipalContainer.Attributes.Add("class", "principalContainer ui-helper-clearfix");

            // maps permissions container.
            this.MapPermissionsContainer = new HtmlGenericControl("div") { ID = "mapPermissionsContainer" };
            this.MapPermissionsContainer.Attributes.Add("class", "mapPermissionsContainer ui-helper-clearfix");

            // permissions for addins.
            this.AddInPermissionsContainer = new HtmlGenericControl("div") { ID = "addInPermissionsContainer" };
            this.AddInPermissionsContainer.Attributes.Add("class", "addInPermissionsContainer ui-helper-clearfix");

            // add the button container.
            // update button.
            this.ButtonContainer = new HtmlGenericControl("div") { ID = "updateButtonContainer" };
            this.ButtonContainer.Attributes.Add("class", "updateButtonContainer ui-helper-clearfix");

            this.Controls.Add(this.PrincipalContainer);
            this.Controls.Add(this.MapPermissionsContainer);
            this.Controls.Add(this.AddInPermissionsContainer);
            this.Controls.Add(this.ButtonContainer);

            // defaults...
            this.PermissionsListHeaderCssClass = "permissionsControlHeader ui-corner-all";
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            HtmlButton updateButton = new HtmlButton { ID = "updateButton" };
            updateButton.Attributes.Add("class", "permissionsUpdateButton");
            updateButton.InnerHtml = this.UpdateButtonText;
            // The update button goes into ButtonContainer, which the constructor already placed
            // last, so it renders after the permission lists.
            this.ButtonContainer.Controls.Add(updateButton);

            // maps permissions...
            Label mapPermissions = new Label { Text = this.MapPermissionsText, CssClass = this.PermissionsListHeaderCssClass };
            this.MapPermissionsContainer.Controls.Add(mapPermissions);

            // maps.
            HtmlGenericControl mapsContainer = new HtmlGenericControl("div") { ID = "MapsContainer" };
            mapsContainer.Attributes.Add("class", "adminFormField");
            this.MapPermissionsContainer.Controls.Add(mapsContainer);

            // addins list...
            if (AddinLoader.GetAddInList().Length > 0)
            {
                // add ins.
                Label addinPermissions = new Label { Text = this.AddInPermissionsText, CssClass = this.PermissionsListHeaderCssClass };
                this.AddInPermissionsContainer.Controls.Add(addinPermissions);

                // addins.
                HtmlGenericControl addInsContainer = new HtmlGenericControl("div") { ID = "AddInsContainer" };
                addInsContainer.Attributes.Add("class", "adminFormField");
                this.AddInPermissionsContainer.Controls.Add(addInsContainer);
            }
        }

        /// <summary>
        /// Placeholders 7 and 8 carry their own keys, "maps:" and "addIns:", so no key precedes
        /// them in the format string. Messages or Events left null serialize as null.
        /// </summary>
        public override string GetConfig()
        {
            return
                string.Format(
                    "{0}, allowedText: {1}, deniedText: {2}, unsetText:{3},unsetButtonText:{4}, messages:{5},events:{6}, {7}, {8}",
                    base.GetConfig(),
                    this.GetJsonString(this.EscapeInvalidJavascriptChars(this.AllowedText)),
                    this.GetJsonString(this.EscapeInvalidJavascriptChars(this.DeniedText)),
                    this.GetJsonString(this.EscapeInvalidJavascriptChars(this.UnsetText)),
                    this.GetJsonString(this.EscapeInvalidJavascriptChars(this.UnsetButtonText)),
                    JsonConvert.SerializeObject(this.Messages),
                    JsonConvert.SerializeObject(this.Events),
                    this.GetAllMaps(),
                    this.GetAllAddins());
        }

        /// <summary>
        /// Two maps with IDs 3 and 7 yield "maps:[{ mapId:3, name:A },{ mapId:7, name:B }]", where
        /// A and B are the encoded names. A null or empty table yields "maps:[]".
        /// </summary>
        protected string GetAllMaps()
        {
            ConfigurationDataSet.MapDataTable maps = ConfigurationManager.GetAllMaps();
            StringBuilder returnedMaps = new StringBuilder();
            returnedMaps.Append("maps:[");
            if (maps != null && maps.Rows.Count > 0)
            {
                for (int i = 0; i < maps.Rows.Count; i++)
                {
                    ConfigurationDataSet.MapRow map = maps[i];
                    returnedMaps.AppendFormat("{{ mapId:{0}, name:{1} }},", map.MapID, this.GetJsonString(this.EscapeInvalidJavascriptChars(map.MapName)));
                }

                // Every appended entry ends with a comma, so this strips the last one before the
                // closing bracket.
                if (returnedMaps[returnedMaps.Length - 1] == ',')
                {
                    returnedMaps.Remove(returnedMaps.Length - 1, 1);
                }
            }

            returnedMaps.Append("]");
            return returnedMaps.ToString();
        }

        /// <summary>
        /// The add-ins array lists configured add-ins paired with the loader's authenticated
        /// add-ins. Each entry takes its name and ID from configuration and its friendlyName from
        /// the loader.
        /// </summary>
        protected string GetAllAddins()
        {
            ConfigurationDataSet.AddInsDataTable addIns = ConfigurationManager.GetAllAddIns();
            StringBuilder returnedAddins = new StringBuilder();
            returnedAddins.Append("addIns:[");
            AddIn[] authenticatedAddIns = AddinLoader.GetAuthenticatedAddIns();
            // With no authenticated add-ins the configuration is never read and the result is
            // "addIns:[]".
            if (authenticatedAddIns != null && authenticatedAddIns.Length > 0)
            {
                if (addIns != null && addIns.Count > 0)
                {
                    for (int i = 0; i < addIns.Count; i++)
                    {
                        ConfigurationDataSet.AddInsRow addIn = addIns[i];
                        // The first loader entry with the same AddInName is used. A configured
                        // add-in with no match, or whose match has IsAuthenticated false, is
                        // skipped.
                        AddIn authenticatedAddIn = authenticatedAddIns.FirstOrDefault(x => x.AddInName == addIn.AddInName);
                        if (authenticatedAddIn != null && authenticatedAddIn.IsAuthenticated)
                        {
                            returnedAddins.AppendFormat("{{ name:{0}, friendlyName:{1}, addInId:{2} }},", this.GetJsonString(addIn.AddInName), this.GetJsonString(this.EscapeInvalidJavascriptChars(authenticatedAddIn.FriendlyName)), addIn.AddInID);
                        }
                    }
                }

                // If no configured add-in matched, the last character is still '[', so this check
                // leaves it alone and the result is "addIns:[]".
                if (returnedAddins[returnedAddins.Length - 1] == ',')
                {
                    returnedAddins.Remove(returnedAddins.Length - 1, 1);
                }
            }

            returnedAddins.Append("]");
            return returnedAddins.ToString();
        }
    }
}
