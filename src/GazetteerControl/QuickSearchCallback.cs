/*
 * Serves address search results through a callback channel by returning JavaScript that the page
 * runs against a named client-side object. CreateChildControls adds the callback control and wires
 * cb_Callback, which sends three-parameter calls to GetNewData and four-parameter calls to
 * GetAdditionalData. Both read the "singlesearch" configuration section and build a connector by
 * reflection through GetConnector. They ask it for one row more than needed to learn whether more
 * exist, and have RenderResults turn the rows into a JavaScript array literal. The resulting
 * script is wrapped in a script element and written to the callback output.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using System.Diagnostics;
using System.ComponentModel;
using System.Reflection;
using Talbenor.Configuration;
using System.Data;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Util;

namespace Talbenor.Web.UI.GazetteerControl
{
    [ToolboxData("<{0}:SingleSearchControl runat=server></{0}:SingleSearchControl>")]
    [ToolboxItem(true)]
    public class QuickSearchCallback : CompositeControlBase
    {
        #region Member Variables
        /// <summary>
        /// Settings for the loading panel template built in CreateChildControls; the getters below
        /// supply defaults when these are unset.
        /// </summary>
        string m_loadingImage;
        string m_loadingText;
        string m_loadingPanelCssClass;
        int? m_loadingImageWidth;
        int? m_loadingImageHeight;

        /// <summary>
        /// Applied to the callback only when non-empty; otherwise the callback control keeps its
        /// own prefix.
        /// </summary>
        string m_callbackPrefix;
        /// <summary>
        /// Created only when the control is visible and IsLicenced returns true, so it stays null
        /// otherwise.
        /// </summary>
        CallBack m_callback;

        bool m_debugCallback;
        #endregion

        #region Constructor
        public QuickSearchCallback()
            : base()
        {
        }
        #endregion

        /// <summary>
        /// Do any processing on start up.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public string LoadingImage
        {
            get { return m_loadingImage ?? String.Empty; }
            set { m_loadingImage = value; }
        }

        public string LoadingText
        {
            get { return m_loadingText ?? "Loading...."; }
            set { m_loadingText = value; }
        }

        public string LoadingPanelCssClass
        {
            get { return m_loadingPanelCssClass ?? String.Empty; }
            set { m_loadingPanelCssClass = value; }
        }

        public int? LoadingImageWidth
        {
            // Never returns null: an unset or null width yields 16, which lets CreateChildControls
            // read .Value without a check.
            get { return m_loadingImageWidth ?? 16; }
            set { m_loadingImageWidth = value; }
        }

        public int? LoadingImageHeight
        {
            get { return m_loadingImageHeight ?? 16; }
            set { m_loadingImageHeight = value; }
        }

        /// <summary>
        /// Specifies the 'Callback Prefix' for the underlying CallBack Control
        /// </summary>
        public string CallbackPrefix
        {
            get { return m_callbackPrefix; }
            set { m_callbackPrefix = value; }
        }

        public bool DebugCallback
        {
            get { return m_debugCallback; }
            set { m_debugCallback = value; }
        }

        /// <summary>
        ///  Add the ComponenArt CallBack Channel to the page.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Nothing is added when hidden or unlicensed, leaving Render to emit only the empty
            // wrapping div.
            if (Visible && IsLicenced())
            {
                // The child ID is derived from this control's ID, so an ID of quick1 gives
                // quick1_callback.
                m_callback = new CallBack
                {
                    ID = String.Format("{0}_callback", ID)
                };

                if (!String.IsNullOrEmpty(m_callbackPrefix))
                    m_callback.CallbackPrefix = m_callbackPrefix;

                m_callback.Callback += new CallBack.CallbackEventHandler(cb_Callback);
                m_callback.Debug = DebugCallback;
                m_callback.CatchServerErrors = true;
                //override the default ComponentArt LoadingPanel element to get control 
                //over the animated gif and associate cssclass, height and width
                m_callback.LoadingPanelClientTemplate = new ClientTemplate
                    {
                        Text = String.Format("<div id=\"{0}SearchingDiv\" class=\"{1}\">{2}&nbsp;<img class=\"spinner\" height=\"{3}\" alt=\"{0}\" src=\"{4}\" width=\"{5}\" \\/><\\/div>", ID, LoadingPanelCssClass, LoadingText, LoadingImageHeight.Value, LoadingImage,LoadingImageWidth.Value)
                    };

                // The doubled backslashes in the template above emit \/, so the markup string
                // holds no literal </ sequence. Here the div id is prefixed with this control's ID
                // and the image alt text is that ID too.
                Controls.Add(m_callback);
            }
        }

        /// <summary>
        /// Dispatches on parameter count: three means filter, result count and client object name
        /// for a new search; four inserts a start index before the count for a scroller page. Any
        /// other count leaves returnString empty, so nothing is written. A non-numeric count or
        /// start makes int.Parse throw into the catch.
        /// </summary>
        void cb_Callback(object sender, CallBackEventArgs e)
        {
            try
            {
                string returnString = "";

                // callback made by the extra search filters found the bottom of the results window
                // look for extra results found in the results table
                if (e.Parameters.Length == 3)
                {
                    string filter = e.Parameters[0];
                    int numberOfResults = int.Parse(e.Parameters[1]);
                    string qSearchName = e.Parameters[2];

                    returnString = GetNewData(filter, numberOfResults, qSearchName);
                }
                // callback made by the scroller
                // look for more results based on the start index
                else if (e.Parameters.Length == 4)
                {
                    string filter = e.Parameters[0];
                    int start = int.Parse(e.Parameters[1]);
                    int numberOfResults = int.Parse(e.Parameters[2]);
                    string qSearchName = e.Parameters[3];

                    returnString = GetAdditionalData(filter, start, numberOfResults, qSearchName);
                }

                // The script element makes the client run the returned code; an empty result
                // writes nothing at all.
                if (!String.IsNullOrEmpty(returnString))
                {
                    e.Output.Write(String.Format("<script type=\"text/javascript\">{0}</script>", returnString));
                }
            }
            catch (Exception ex)
            {
                // Details go only to the error log; the rethrown exception carries just ErrorText.
                ErrorReporter.WriteError("QuickSearchCallback_Callback", ex, Utilities.GetErrorLogFolder());
                throw new Exception(ErrorText);
            }            
        }

        private static string ClientObject(string qSearchName)
        {
            // JavaScriptStringEncode with quotes turns the name into a quoted JavaScript string
            // literal, so qs1 gives window["qs1"] and any quotes or backslashes in the name are
            // escaped inside it.
            return "window[" + HttpUtility.JavaScriptStringEncode(qSearchName, true) + "]";
        }

        private string GetAdditionalData(string filter, int start, int numberOfResults, string qSearchName)
        {
            SingleSearch search = (SingleSearch)System.Configuration.ConfigurationManager.GetSection("singlesearch");
            ISingleSearch searchItem = GetConnector(search);
            string target = ClientObject(qSearchName);

            // get + 1 as need to see if there are more results available.
            DataSet items = searchItem.GetItems(filter, start, start + numberOfResults + 1);

            // For start 20 and 10 results, the connector gets 20 and 31 as its range arguments; if
            // 11 or more rows come back, moreResults is true and RenderResults drops the extra
            // row.
            string returnString = null;
            if (items != null && items.Tables[0].Rows.Count > 0)
            {
                // see if there are more results available.
                bool moreResults = (items.Tables[0].Rows.Count >= (numberOfResults + 1));

                // there are results to return 
                string results = RenderResults(items, numberOfResults, search, qSearchName);
                // Appends to the existing list. Status text is the object's moreResultsText when
                // more rows exist, otherwise the empty JavaScript string ''. With more rows and
                // qs1 the tail reads
                // window["qs1"].moreResultsAvailable=true;window["qs1"].setStatusText(window["qs1"].moreResultsText);
                returnString = String.Format("{0}{1}.appendResults(addresses);{1}.moreResultsAvailable={2};{1}.setStatusText({3});",
                        results, target, moreResults.ToString().ToLower(), (moreResults ? String.Format("{0}.moreResultsText", target) : "''"));

            }
            // nothing was found
            else
            {
                // A null DataSet or zero rows clears the list and shows the object's
                // nothingFoundText.
                returnString = String.Format("{0}.removeRows();{0}.setStatusText({0}.nothingFoundText);", target);
            }

            return returnString;
        }

        /// <summary>
        /// Works like GetAdditionalData, but always starts at row 0 and calls replaceResults
        /// instead of appending, then calls focusonText after 300 ms in both outcomes.
        /// </summary>
        private string GetNewData(string filter, int numberOfResults, string qSearchName)
        {
            SingleSearch search = (SingleSearch)System.Configuration.ConfigurationManager.GetSection("singlesearch");
            ISingleSearch searchItem = GetConnector(search);
            string target = ClientObject(qSearchName);

            // get + 1 as need to see if there are more results available.
            DataSet items = searchItem.GetItems(filter, 0, numberOfResults + 1);

            string returnString = null;
            if (items != null && items.Tables[0].Rows.Count > 0)
            {
                // see if there are more results available.
                bool moreResults = (items.Tables[0].Rows.Count >= (numberOfResults + 1));

                // there are results to return 
                string results = RenderResults(items, numberOfResults, search, qSearchName);
                // The doubled braces are String.Format escapes that produce single braces in the
                // emitted function body.
                returnString = String.Format("{0}{1}.replaceResults(addresses);{1}.moreResultsAvailable={2};{1}.setStatusText({3});window.setTimeout(function () {{ {1}.focusonText() }}, 300);",
                        results, target, moreResults.ToString().ToLower(), (moreResults ? String.Format("{0}.moreResultsText", target) : "''"));

            }
            // nothing was found
            else
            {
                returnString = String.Format("{0}.removeRows();{0}.setStatusText({0}.nothingFoundText); window.setTimeout(function () {{ {0}.focusonText() }}, 300);", target);
            }

            return returnString;
        }

        /// <summary>
        /// Builds "var addresses = [...];" from at most numberOfResults rows, and the callers'
        /// script passes that variable to appendResults or replaceResults. Each column is found by
        /// its alias when one is set, else by column name. A row lacking address, easting or
        /// northing text is skipped.
        /// </summary>
        private string RenderResults(DataSet items, int numberOfResults, SingleSearch search, string qSearchName)
        {
            string returnString = "";
            if (items != null && items.Tables[0].Rows.Count > 0)
            {
                int max = Math.Min(numberOfResults, items.Tables[0].Rows.Count);

                StringBuilder sb = new StringBuilder("var addresses = [");
                for (int i = 0; i < max; i++)
                {
                    DataRow res = items.Tables[0].Rows[i];

                    string name = String.IsNullOrEmpty(search.ResultsColumn.Alias) ? search.ResultsColumn.ColumnName : search.ResultsColumn.Alias;
                    string result = "";
                    if (!res.IsNull(name)) result = res[name].ToString();

                    name = String.IsNullOrEmpty(search.EastingColumn.Alias) ? search.EastingColumn.ColumnName : search.EastingColumn.Alias;
                    string x = "";
                    // Invariant culture gives a decimal point whatever the server culture, so
                    // 1234.5 is never written as 1234,5.
                    if (!res.IsNull(name)) x = Convert.ToString(res[name], CultureInfo.InvariantCulture);

                    name = String.IsNullOrEmpty(search.NorthingColumn.Alias) ? search.NorthingColumn.ColumnName : search.NorthingColumn.Alias;
                    string y = "";
                    if (!res.IsNull(name)) y = Convert.ToString(res[name], CultureInfo.InvariantCulture);

                    if (!String.IsNullOrEmpty(result) && !String.IsNullOrEmpty(x) && !String.IsNullOrEmpty(y))
                    {
                        // x and y go in unquoted, so they must already be valid JavaScript numbers
                        // as invariant-culture conversion gives them.
                        sb.AppendFormat("{{ address:'{0}', x:{1}, y:{2}", EscapeInvalidJavascriptChars(result), x, y);

                        // add in the the additional columns if set..used for the results callback
                        if (search.AdditionalResultColumns != null && search.AdditionalResultColumns.Length > 0)
                        {
                            // Each extra column becomes a quoted property named by its lowercased
                            // alias or name, so alias UPRN holding 100 gives ,uprn:'100'.
                            for (int j = 0; j < search.AdditionalResultColumns.Length; j++)
                            {
                                name = String.IsNullOrEmpty(search.AdditionalResultColumns[j].Alias) ? search.AdditionalResultColumns[j].ColumnName : search.AdditionalResultColumns[j].Alias;

                                string value = String.Empty;
                                if (!res.IsNull(name)) value = res[name].ToString();

                                sb.AppendFormat(",{0}:'{1}'", name.ToLower(), EscapeInvalidJavascriptChars(value));
                            }
                        }

                        sb.Append("},");
                    }
                }

                // Drops the comma after the last object. If every row was skipped, the builder
                // ends in [ and the result is var addresses = [];.
                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                sb.Append("];");
                returnString = sb.ToString();

            }

            return returnString;
        }



        /// <summary>
        /// Create a connector
        /// </summary>
        /// <param name="search">specifies the connector to create</param>
        /// <returns>ISingleSearch</returns>
        private ISingleSearch GetConnector(SingleSearch search)
        {
            // The class attribute is resolved with Type.GetType, so for a type outside this
            // assembly it must be an assembly-qualified name. A type that does not implement
            // ISingleSearch makes the as cast return null, and the later GetItems call then
            // throws.
            ISingleSearch searchConnector = null;

            if (String.IsNullOrEmpty(search.SearchClass))
                throw new Exception("Mandatory Attribute 'class' is missing for single search {0}");

            //dynamically create an instance of the underlying search class'
            Type connectorType = Type.GetType(search.SearchClass);
            if (connectorType == null)
                throw new Exception(String.Format("Unknown type for {0}. Please make sure you have specified the full class name/assembly name and included the relevant assembly in in the bin folder.", search.SearchClass));

            // Only a public parameterless constructor is accepted, and a fresh connector is
            // created on every callback.
            ConstructorInfo ctor = connectorType.GetConstructor(Type.EmptyTypes);
            if (ctor != null)
                searchConnector = ctor.Invoke(null) as ISingleSearch;
            else
            {
                throw new Exception(String.Format("Class {0} has no 0-argument constructor", search.SearchClass));
            }

            return searchConnector;
        }

        /// <summary>
        /// Render the Control
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Wraps the children in a div carrying this control's CssClass and ID, so the div is
            // written even when no callback was created.
            writer.Write(String.Format("<div class=\"{0}\" id=\"{1}\">", CssClass, ID));
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }
}
