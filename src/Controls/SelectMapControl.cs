/*
 * Lists the maps the current request may view, each as a link to Map.aspx followed by its
 * description, or shows a message when there are none. GetMaps decides the list. For a named user
 * it reads map names from the user's claims of type "Talbenor.Web.Security.User.Map". For an
 * anonymous request it reads configured maps flagged for anonymous access. Descriptions come from
 * the configuration reader in both cases. OnPreRender emits the jQuery scripts and creates the
 * client object, and the licence check always passes.
 */
using Talbenor.Configuration;
using Talbenor.Web.UI.Common.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Claims;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls
{
    public class SelectMapControl : ControlBase, INamingContainer
    {
        #region Properties

        private String m_noMapsAvailableText;

        public String NoMapsAvailableText
        {
            get { return m_noMapsAvailableText; }
            set { m_noMapsAvailableText = value; }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// jQuery, jQuery UI and json2 are emitted on every request, while the control's own script
        /// file is emitted only when debugging is enabled.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");

            EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
            EmitJavascriptFrom("json2Mini.js", "Talbenor.Web.UI.Script.json2.json2Mini.js");

            if (HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("SelectMapControl.js", typeof(SelectMapControl).Namespace + ".Resources.SelectMapControl.js");

            }

            // The client object is stored as Talbenor.<ID>, so two instances sharing an ID on one
            // page would overwrite each other.
            String Script = String.Format(
                "<script type=\"text/javascript\">\r\n//<![CDATA[\r\n Talbenor.{1} = new Talbenor.UI.SelectMapControl({{ id:'{1}', parentControl: '{0}' }});\r\n//]]\r\n</script>",
                this.ClientID,
                this.ID);

            // The script is registered under the server ID, the same key used for the
            // Talbenor.<ID> client object.
            RenderJavascript(ID, Script);

        }


        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Because this is a naming container, the div's client ID becomes this control's
            // ClientID plus "_MapNameContainer".
            HtmlGenericControl SelectMapContainer = new HtmlGenericControl("div");
            SelectMapContainer.ID = "MapNameContainer";
            Controls.Add(SelectMapContainer);

            MapDescription[] Maps = GetMaps();

            // Null or empty NoMapsAvailableText falls back to the resource key, then to the
            // English default.
            String NoMapsMessage = GetTextFromResources(m_noMapsAvailableText, "UI_SelectMaps_NoMapsAvailable_Text", "You have no maps available to view.");

            // A null array, which GetMaps returns when no maps qualify, and an empty array both
            // lead to the no-maps label.
            if (((Maps != null) && (Maps.Length > 0)))
            {
                // The sort uses the request's current culture. For example, "beta" and "Alpha"
                // come out as "Alpha", "beta" rather than in ordinal order, where uppercase
                // letters sort first.
                Array.Sort(Maps, (map1,
                                             map2) => String.Compare(map1.Name, map2.Name, StringComparison.CurrentCulture));

                foreach (var Map in Maps)
                {
                    HtmlGenericControl MapContainer = new HtmlGenericControl("div");
                    MapContainer.Attributes.Add("class", "selectMapContainer");
                    SelectMapContainer.Controls.Add(MapContainer);

                    HyperLink MapLink = new HyperLink();
                    // The stored map name is appended to the query string as-is and is also used
                    // as the link text.
                    MapLink.NavigateUrl = "Map.aspx?mapName=" + Map.Name ;
                    MapLink.CssClass = "selectMapLink";
                    MapLink.Text = Map.Name;

                    HtmlGenericControl MapDescription = new HtmlGenericControl("div");
                    // The description is set as InnerHtml, so markup stored in the configuration
                    // is rendered.
                    MapDescription.InnerHtml = Map.Description;
                    MapDescription.Attributes.Add("class", "selectMapDescription ui-widget-content");

                    MapContainer.Controls.Add(MapLink);
                    MapContainer.Controls.Add(MapDescription);
                }
            }
            else
            {
                Label NoMapsLabel = new Label();
                NoMapsLabel.Text = NoMapsMessage;
                NoMapsLabel.CssClass = "noMapsLabel";

                SelectMapContainer.Controls.Add(NoMapsLabel);
            }
        }


        /// <summary>
        /// No wrapper of its own is written, so the MapNameContainer div is the outermost element.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }

        #endregion

        public MapDescription [] GetMaps()
        {
            MapDescription [] Maps = null;

            // A named user whose principal is not a ClaimsPrincipal skips both branches, leaving
            // Maps null, which shows the no-maps message.
            if (HttpContext.Current.User != null && !String.IsNullOrEmpty(HttpContext.Current.User.Identity.Name))
            {
                ClaimsPrincipal ClaimsPrincipal = HttpContext.Current.User as ClaimsPrincipal;
                if (ClaimsPrincipal != null)
                {
                    // Only claims of this exact type count. Their values are passed on in claim
                    // order, duplicates included.
                    IEnumerable<Claim> Claims = ClaimsPrincipal.Claims.Where(x => x.Type == "Talbenor.Web.Security.User.Map");
                    string[] MapNames = Claims.Select(x => x.Value).ToArray();
                    Talbenor.Configuration.Connectors.IDBConfigReader ConfigReader = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
                    Maps = ConfigReader.GetMapDescriptions(MapNames);
                }
            }
            else
            {
                Talbenor.Configuration.Connectors.IDBConfigReader ConfigReader = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
                Talbenor.Configuration.ConfigurationDataSet.MapDataTable Table = ConfigReader.GetMaps();
                // The null check comes first because reading AllowAnonymousAccess on a typed row
                // whose column is DBNull throws. Rows with a null flag are therefore excluded
                // rather than failing.
                IEnumerable<string> AllowedMaps = Table.AsEnumerable().Where(myRow => myRow.IsAllowAnonymousAccessNull() == false && myRow.AllowAnonymousAccess == true).Select(myRow => myRow.MapName);
                // When no map allows anonymous access, the reader is not asked for descriptions
                // and null is returned.
                if (AllowedMaps.Any())
                    Maps = ConfigReader.GetMapDescriptions(AllowedMaps.ToArray());
                
            }

            return Maps;
        }

        public override bool IsLicenced()
        {
            return true;
        }

    }//Class
}//Namespace
