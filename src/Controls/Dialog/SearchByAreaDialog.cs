using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Dialog.SearchByArea.Labels;
using Talbenor.Web.UI.OpenLayers;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// the search by area dialog shown to user to select the area they wish to search
    /// </summary>
    [ToolboxData("<{0}:SearchByAreaDialog runat=server></{0}:SearchByAreaDialog>")]
    public class SearchByAreaDialog : DialogBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchByAreaDialog()
            : base("Talbenor.UI.SearchByArea.SearchDialog")
        {
            m_singleLayerFactoryConstructor = "Talbenor.UI.SearchByArea.Factories.SingleLayerSearchFactory";
            m_multiLayerFactoryConstructor = "Talbenor.UI.SearchByArea.Factories.MultiLayerSearchFactory";
            m_searchFeatureLayerName = "SearchByArea_SearchFeatures";
            m_overlayOffImageUrl = @"img/SearchUIOff.png";
            m_overlayOnImageUrl = @"img/SearchUIOn.png";
            m_overlayOffMultiUrl = @"img/layerOff.png";
            m_overlayOnMultiUrl = @"img/layerOn.png";
        }

        /// <summary>
        /// gets or sets if multi layer search is allowed
        /// </summary>
        public bool AllowMultiLayerSearch
        {
            get { return m_alloMultiLayerSearch; }
            set { m_alloMultiLayerSearch = value; }
        }

        /// <summary>
        /// gets the config for this dialog
        /// </summary>
        /// <returns>a json string</returns>
        public override string GetConfig()
        {
            Map map = ReallyFindControl(Page.Controls, MapId) as Map;
            string searchIcon = null;

            if (map != null)
            {
                MapConfiguration mapConfiguration = map.GetMapConfiguration();
                searchIcon = mapConfiguration.SearchByAreaIcon != null ? mapConfiguration.SearchByAreaIcon.ToJSON() : "null";
            }

            //return the search  config
            return string.Format("{0},factoryConstructor: {1},sisPropertyKeys: {2},searchFeatureLayerName: {3},labels: {4},imageUrls: {5}, advancedSearch: {6}, disablePrint: {7}, marker:{8}",
                                                            base.GetConfig(),
                                                            GetFactoryConstructor(),
                                                            GetPropertyKeys(),
                                                            GetJsonString(m_searchFeatureLayerName),
                                                            GetLabelsJson(),
                                                            GetImageUrls(),
                                                            m_advancedSearch.ToString().ToLower(),
                                                            GetDisablePrint().ToString().ToLower(),
                                                            searchIcon);
        }

        /// <summary>
        /// gets the javascript factory constructor
        /// </summary>
        /// <returns></returns>
        private string GetFactoryConstructor()
        {
            if (AllowMultiLayerSearch)
            {
                return m_multiLayerFactoryConstructor;
            }
            return m_singleLayerFactoryConstructor;
        }

        /// <summary>
        /// gets the paths to the icons used for the overlay
        /// </summary>
        /// <returns></returns>
        private string GetImageUrls()
        {
            string overlayOnUrl, overlayOffUrl;
            if (AllowMultiLayerSearch)
            {
                overlayOnUrl = m_overlayOnMultiUrl;
                overlayOffUrl = m_overlayOffMultiUrl;
            }
            else
            {
                overlayOnUrl = m_overlayOnImageUrl;
                overlayOffUrl = m_overlayOffImageUrl;
            }
            return $"{{ overlayOn:{GetJsonString(overlayOnUrl)}, overlayOff:{GetJsonString(overlayOffUrl)} }}";
        }

        /// <summary>
        /// gets the JSON config required for the watermarks in the search by area dialog.
        /// </summary>
        /// <returns>A json String.</returns>
        private string GetLabelsJson()
        {
            SearchUI sui = new SearchUI
            {
                CircleWithRadius = new CircleWithRadius(),
                FreeHandSearchArea = new FreeHandSearchArea(),
                SelectFeature = new SelectFeature()
            };

            return $"{{searchDialog: {JsonConvert.SerializeObject(sui)}, resultsDialog: {JsonConvert.SerializeObject(new ResultsDialog())} }}";
        }

        public bool ShowAdvancedSearchOptions
        {
            get { return m_advancedSearch; }
            set { m_advancedSearch = value; }
        }

        /// <summary>
        /// gets json object for the property keys used by the search.
        /// </summary>
        /// <returns>A json String.</returns>
        private string GetPropertyKeys()
        {
            return $@"{{searchEnabled: {GetJsonString("WML::SearchEnabled&")}}}";
        }


        /// <summary>
        /// this function checks the map config for the presence of the print menu item, 
        /// returns true if this menu item is missing or not visible in the current map config else will return false.
        /// </summary>
        /// <returns>bool</returns>
        protected bool GetDisablePrint()
        {
            MapConfiguration mapConfiguration = GetMapConfiguration();
            MapControl[] mapControlArray = ConfigurationManager.GetControls(mapConfiguration.Name);
            MapControl printControl = mapControlArray.Where(c => c.ControlID == @"printMenuItem").FirstOrDefault();
            return (printControl == null || printControl.Visible == false);
        }

        /// <summary>
        /// onprerender event
        /// this is where we register the scripts
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            //call base
            base.OnPreRender(e);

            //check this is visible and licensed
            if (Visible && IsLicenced())
            {
                //if in debug mode
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    //open layers debug script
                    EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.debug.js");

                    //OLSingleClick script
                    EmitJavascriptFrom("olSingleClick", "Talbenor.Web.UI.Script.OLSingleClick.js");

                    //data tables dependz
                    EmitJavascriptFrom(@"jquery.dataTables.js", "Talbenor.Web.UI.Script.DataTables.jquery.dataTables.js");
                    EmitJavascriptFrom(@"jquery.TableTools.js", "Talbenor.Web.UI.Script.DataTables.TableTools.js");
                    //jquery-plugin for paging data.
                    EmitJavascriptFrom(@"jquery.paginate.js", "Talbenor.Web.UI.Script.jPaginate.jquery.paginate.js");

                    //more info dialog
                    EmitJavascriptFrom(@"MoreInfoDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.MoreInfoDialog.js");

                    //the search by area results dialog
                    EmitJavascriptFrom(@"SearchByAreaResultsDialog.js", "Talbenor.Web.UI.Controls.Dialog.SearchByArea.Resources.SearchByAreaResultsDialog.js");

                    //the search factories
                    EmitJavascriptFrom(@"SearchByAreaFactories.js", "Talbenor.Web.UI.Controls.Dialog.SearchByArea.Resources.Factories.js");

                    //the search UI
                    EmitJavascriptFrom(@"SearchByAreaSearchUI.js", "Talbenor.Web.UI.Controls.Dialog.SearchByArea.Resources.SearchUI.js");

                    //the search dialog
                    EmitJavascriptFrom(@"SearchByAreaSearchDialog.js", "Talbenor.Web.UI.Controls.Dialog.SearchByArea.Resources.SearchDialog.js");

                    //ajax loading
                    EmitJavascriptFrom(@"AjaxLoading.js", "Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");

                    //the query helper script
                    EmitJavascriptFrom(@"QueryHelper.js", "Talbenor.Web.UI.Script.GeognoSIS.QueryHelper.js");

                    //process helper
                    EmitJavascriptFrom(@"ProcessHelper.js", "Talbenor.Web.UI.Script.GeognoSIS.ProcessHelper.js");

                    //joined overlay helper
                    EmitJavascriptFrom(@"JoinedOverlayQueryHelper.js", "Talbenor.Web.UI.Script.GeognoSIS.JoinedOverlayQueryHelper.js");
                }
                else //otherwise emit the minimised script that includes all dependencies
                {
                    //emit the minimised jquery script
                    EmitJavascriptFrom(@"Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
                }
            }
        }

        // defines if multi layer search is allowed
        private bool m_alloMultiLayerSearch;

        // stores the constructor for the single layer search factory
        private string m_singleLayerFactoryConstructor;

        // stores the name of the search layer feature layer name
        private string m_searchFeatureLayerName;

        // stores the url of the overlayOff image
        private string m_overlayOffImageUrl;

        // stores the url of the overlayOn image
        private string m_overlayOnImageUrl;

        // stores the constructor for the multi layer search factory
        private string m_multiLayerFactoryConstructor;

        // stores the url of the multi layer overlayOff image
        private string m_overlayOffMultiUrl;

        // stores the url of the multi layer overlayOn image
        private string m_overlayOnMultiUrl;

        // stores if advanced search is allowed
        private bool m_advancedSearch;

    }
}
