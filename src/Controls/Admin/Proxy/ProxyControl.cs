/*
 * Builds the server markup and the client-side configuration for an admin control that edits the
 * proxy's allowed hosts. The constructor names the client class and registers its script.
 * GetConfig reads the proxy configuration and returns the base config, a proxyConfig array of host
 * objects and the dialog and button texts as the body of one JavaScript object literal.
 * CreateChildControls renders an add button and a container div that the server leaves empty, so
 * host entries reach the page only through GetConfig.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using Talbenor.Configuration.Proxy;
namespace Talbenor.Web.UI.Controls.Admin.Proxy
{
    [ToolboxData("<{0}:ProxyControl runat=server></{0}:ProxyControl>")]
    public class ProxyControl : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// Sets the client class name and registers ProxyControl.js under its dotted embedded
        /// resource name.
        /// </summary>
        public ProxyControl()
        {
            ControlClass = "Talbenor.UI.Admin.ProxyControl";
            ControlScriptCollection.Add("ProxyControl.js", "Talbenor.Web.UI.Controls.Admin.Proxy.Resources.ProxyControl.js");
        }

        public override string GetConfig()
        {
            ProxyConfiguration proxyConfig = ConfigurationManager.GetProxyConfiguration();
            StringBuilder proxyConfigRow = new StringBuilder();
            // Starts with the base config and a comma, so every later entry is appended as a
            // key:value pair of the same object.
            proxyConfigRow.AppendFormat("{0},", base.GetConfig());

            if (proxyConfig.AllowedHosts.Count > 0)
            {
                proxyConfigRow.Append("proxyConfig:[");
                // Each host adds its own JSON object followed by a comma. With two hosts the text
                // reads proxyConfig:[{...},{...}, until the trim below.
                for (int i = 0; i < proxyConfig.AllowedHosts.Count; i++)
                {
                    proxyConfigRow.AppendFormat("{0},", proxyConfig.AllowedHosts[i].GetJSONObject());
                }

                // Removes the comma after the last host, so the array closes as [{...},{...}]
                // before "]," is appended.
                if(proxyConfigRow[proxyConfigRow.Length-1] == ',')
                {
                    proxyConfigRow.Remove(proxyConfigRow.Length-1,1);
                }

                proxyConfigRow.Append("],");
            }
            else
            {
                // With no allowed hosts the key is still written, as null rather than an empty
                // array.
                proxyConfigRow.Append("proxyConfig:null,");
            }


            // Each text is first escaped for JavaScript and then turned into a value literal by
            // GetJsonString.
            proxyConfigRow.AppendFormat("newItemHelpText:{0},", GetJsonString(EscapeInvalidJavascriptChars(NewItemHelpText)));
            proxyConfigRow.AppendFormat("newItemTitleText:{0},", GetJsonString(EscapeInvalidJavascriptChars(NewItemTitleText)));
            proxyConfigRow.AppendFormat("newItemAddText:{0},", GetJsonString(EscapeInvalidJavascriptChars(NewItemAddText)));
            proxyConfigRow.AppendFormat("newItemCloseText:{0},", GetJsonString(EscapeInvalidJavascriptChars(NewItemCloseText)));
            proxyConfigRow.AppendFormat("removeItemButtonText:{0},", GetJsonString(EscapeInvalidJavascriptChars(RemoveItemButtonText)));
            proxyConfigRow.AppendFormat("deleteDialogTitle:{0},", GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogTitle)));
            proxyConfigRow.AppendFormat("deleteDialogText:{0},", GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogText)));
            proxyConfigRow.AppendFormat("deleteDialogConfirmationText:{0},", GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogConfirmationText)));
            // The last entry has no trailing comma, so the returned text ends on a complete
            // key:value pair.
            proxyConfigRow.AppendFormat("deleteDialogCancelText:{0}", GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogCancelText)));
            return proxyConfigRow.ToString();

        }

        public string NewItemHelpText { get; set; }
        public string NewItemTitleText { get; set; }
        public string NewItemAddText { get; set; }
        public string NewItemCloseText { get; set; }
        /// <summary>
        /// Not sent in the config. It is used only as the add button's inner text in
        /// CreateChildControls.
        /// </summary>
        public string AddButtonText { get; set; }
        public string RemoveItemButtonText { get; set; }
        public string DeleteDialogTitle { get; set; }
        public string DeleteDialogText { get; set; }
        public string DeleteDialogConfirmationText { get; set; }
        public string DeleteDialogCancelText { get; set; }

        protected override void CreateChildControls()
        {
            // Resolves InstructionText through GetTextFromResources, using this resource key and
            // an empty fallback.
            InstructionText = GetTextFromResources(InstructionText, "LayersAdmin_Proxy_InstructionText", "");
            // The IDs addButton and configContainer sit inside this INamingContainer, so their
            // rendered client ids are prefixed with this control's id.
            HtmlButton addItemButton = new HtmlButton { ID = "addButton", InnerText = AddButtonText };
            addItemButton.Attributes.Add("class", "proxyAddButton adminFloatRight");
            base.AddFloatControls(null, addItemButton);

            // Rendered empty; no server code adds children to it.
            HtmlGenericControl proxyConfigContainer = new HtmlGenericControl("div");
            proxyConfigContainer.ID = "configContainer";
            proxyConfigContainer.Attributes.Add("class", "proxyConfigContainer adminFormField");
            this.Controls.Add(proxyConfigContainer);
        }        
    }
}
