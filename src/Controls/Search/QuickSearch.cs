using System;
using System.Diagnostics;
using System.Text;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Web.Proxy;

namespace Talbenor.Web.UI.Controls.Search
{
    /// <summary>
    /// A Quick Search and Search Control
    /// </summary>
    [ToolboxData("<{0}:QuickSearch runat=server></{0}:QuickSearch>")]
    public class QuickSearch : ControlBase, INamingContainer
    {
        #region Licencing

        /// <summary>
        /// Determines whether control is licenced
        /// </summary>
        /// <returns>False if not and the control will not be rendered - ie wont appear in the page.</returns>
        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        #endregion

        /// <summary>
        /// The ID of the webmap control this control should act on
        /// </summary>
        public string MapId { get; set; }

        /// <summary>
        /// The text shown in the clear button tooltip text (defaults to 'Clear Search')
        /// </summary>
        public string ClearButtonTooltTipText { get; set; }

        /// <summary>
        /// The text shown on the clear button (defaults to 'Clear')
        /// </summary>
        public string ClearButtonText { get; set; }

        private string m_initialText;
        private int m_delay;
        private int m_minCharsBeforeSearch;
        private string m_nothingFoundText;
        private string m_serviceUrl;
        private int m_initialAmountOfResultsToFetch;
        private int m_extraResultsToFetch;
        private string m_footerId;
        private string m_errorText;
        private string m_moreDataText;
        private string m_clientSideResultSelected;
        private string m_clientSideResultCleared;
        private string m_resultsDialogTitle;
        private string m_searchingText;
        private string m_dialogControllerID;
        private string m_menuId;
        private string m_javascriptClass;
        private HtmlGenericControl m_container;
        private HtmlGenericControl m_inputContainer;

        #region Public properties

        /// <summary>
        /// The id of the map menu control (optional)
        /// </summary>
        public string MenuId 
        {
            get { return m_menuId; }
            set { m_menuId = value; }
        }

        /// <summary>
        /// The id of the dialog controller control (optional)
        /// </summary>
        public string DialogControllerID 
        {
            get { return m_dialogControllerID; }
            set { m_dialogControllerID = value; }
        }
        
        /// <summary>
        /// The text to display while the search is searching (optional)
        /// </summary>
        public string SearchingText 
        {
            get { return m_searchingText; }
            set { m_searchingText = value; }
        }

        /// <summary>
        /// The title to display on the results dialog window
        /// </summary>
        public string ResultsDialogTitle 
        {
            get { return m_resultsDialogTitle; }
            set { m_resultsDialogTitle = value; }
        }

        /// <summary>
        /// The title to display on the search for address dialog window
        /// </summary>
        public string AddressDialogTitle { get; set; }

        /// <summary>
        /// The name of a client side function that takes the selected search result
        /// as its only argument. This is called when a result of the search has been selected
        /// by the user.
        /// </summary>
        public string ClientSideResultSelected
        {
            get
            {
                // GetConfig reads the field directly, so this null-to-empty mapping affects only
                // callers of the property.
                if (String.IsNullOrEmpty(m_clientSideResultSelected))
                {
                    return "";
                }
                return m_clientSideResultSelected;
            }
            set { m_clientSideResultSelected = value; }
        }

        /// <summary>
        /// The name of a client side function that is called when the result of the search is cleared
        /// by the user.
        /// </summary>
        public string ClientSideResultCleared
        {
            get
            {
                // As with ClientSideResultSelected, GetConfig reads the field, not this property.
                if (String.IsNullOrEmpty(m_clientSideResultCleared))
                {
                    return "";
                }
                return m_clientSideResultCleared;
            }
            set { m_clientSideResultCleared = value; }
        }

        /// <summary>
        /// A messsage to display which shows more data is returned than displayed
        /// 
        /// </summary>
        public string MoreDataText 
        {
            get { return m_moreDataText; }
            set { m_moreDataText = value;  } 
        }
        /// <summary>
        /// A messsage to display when an error occurs
        /// 
        /// </summary>
        public string ErrorText
        {
            get { return m_errorText; }
            set { m_errorText = value; }
        }

        /// <summary>
        /// The amount of results to fetch if the search was just started
        /// 
        /// </summary>
        public int InitialAmountOfResultsToFetch
        {
            get { return m_initialAmountOfResultsToFetch; }
            set { m_initialAmountOfResultsToFetch = value; }
        }

        /// <summary>
        /// The amount of extra results that are fetched once the 'screen' is scrolled down
        /// 
        /// </summary>
        public int ExtraResultsToFetch
        {
            get { return m_extraResultsToFetch; }
            set { m_extraResultsToFetch = value; }
        }

        /// <summary>
        /// The remote end-point against which to do the search
        /// </summary>
        public string ServiceUrl
        {
            get { return m_serviceUrl; }
            set { m_serviceUrl = value; }
        }

        /// <summary>
        /// A messsage to display when nothing was found
        /// 
        /// </summary>
        public string NothingFoundText 
        {
            get { return m_nothingFoundText; }
            set { m_nothingFoundText = value;  } 
        }

        /// <summary>
        /// The miminum amount of characters needed before the search will be executed
        /// </summary>
        public int MinimumCharactersBeforeSearch 
        {
            get { return m_minCharsBeforeSearch; }
            set { m_minCharsBeforeSearch = value;  } 
        }

        /// <summary>
        /// The text that will be displayed in the autocomplete textbox by default
        /// </summary>
        public string InitialText
        {
            get { return m_initialText; }
            set { m_initialText = value; }
        }

        /// <summary>
        /// The delay between key presses before search is executed
        /// </summary>
        public int Delay
        {
            get { return m_delay; }
            set { m_delay = value;  }
        }

        /// <summary>
        /// The close button image url (within results modal)
        /// </summary>
        public string CloseButtonImageUrl { get; set; }

        /// <summary>
        /// The loading indicator image (within results modal)
        /// </summary>
        public string LoadingImageUrl { get; set; }

        /// <summary>
        /// The id of another control the results of the search will be output to
        /// </summary>
        public string FooterId 
        {
            get { return m_footerId; }
            set { m_footerId = value; }
        }

        /// <summary>
        /// A messsage to display when no searches could be found
        /// 
        /// </summary>
        public string NoSearchesText { get; set; }

        /// <summary>
        /// The height factor (percentage) of the avaialble viewport data the results dialog should open at
        /// </summary>
        public double ResultDialogHeightFactor { get; set; }

        /// <summary>
        /// The height of the 'search for address' dialog
        /// </summary>
        public int AddressDialogHeight { get; set; }

        /// <summary>
        /// The width of the 'search for address' dialog
        /// </summary>
        public int AddressDialogWidth { get; set; }

        #endregion Public properties

        #region Protected properties

        /// <summary>
        /// Gets the root div control that houses all the other elements
        /// </summary>
        protected HtmlGenericControl Container { get { return m_container; } }

        /// <summary>
        /// Gets the parent div control that houses textbox, spacer, and button that 'clears' the result.
        /// </summary>
        protected HtmlGenericControl InputContainer { get { return m_inputContainer; } }

        #endregion Protected properties

        #region Constructors

        /// <summary>
        /// Initialises able elements with default values
        /// </summary>
        public QuickSearch() : this("Talbenor.UI.QuickSearch")
        {
        }

        /// <summary>
        /// Initialises the control with values that are passed in
        /// used by subclasses of <see cref="QuickSearch"/>
        /// </summary>
        /// <param name="javascriptClass">The javascript class name</param>
        public QuickSearch(string javascriptClass)
        {
            // Subclasses pass their own client class name; the parameterless constructor passes
            // Talbenor.UI.QuickSearch.
            Initialise(javascriptClass);
        }

        /// <summary>
        /// Initialises all elements with default values
        /// </summary>
        private void Initialise(string javascriptClass)
        {
            // These defaults are set before markup or code assigns properties, so any of them can
            // be overridden.
            m_delay = 500;
            m_serviceUrl ="quicksearch.asmx";
            m_minCharsBeforeSearch = 3;
            m_initialAmountOfResultsToFetch = 15;
            m_extraResultsToFetch = 10;
            // -1 means "not set" and is emitted as null in GetConfig; any other value is written
            // as a number.
            ResultDialogHeightFactor = -1;
            m_javascriptClass = javascriptClass;
            ClearButtonTooltTipText = "Clear Search";
            ClearButtonText = "Clear";
        }
        #endregion

        #region Render methods
        /// <summary>
        /// Enforce that the containers are always added to the page with the 
        /// controls added to the container div
        /// </summary>
        /// <param name="writer">The html rendering writer</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Only the children are written, so the control adds no wrapper tag of its own;
            // CssClass goes on the container div instead. A hidden or unlicenced control renders
            // nothing.
            if (Visible && IsLicenced())
            {
                RenderChildren(writer);
            }
        }
        /// <summary>
        /// Sets up the script blocks needed for Autocomplete operation
        /// </summary>
        /// <param name="e">The event args</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (Visible && IsLicenced())
            {
                // jQuery and jQuery UI are emitted in every mode and ahead of the others; the
                // individual script files below are emitted only in debug mode.
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");

                if (HttpContext.Current.IsDebuggingEnabled == true)
                {
                    EmitJavascriptFrom("DialogBase.js", "Talbenor.Web.UI.Controls.Dialog.Resources.DialogBase.js");
                    EmitJavascriptFrom("AjaxLoading.js", "Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");
                    EmitJavascriptFrom("ModalDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ModalDialog.js");
                    EmitJavascriptFrom("ErrorDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ErrorDialog.js");
                    EmitJavascriptFrom("UserMessage.js", "Talbenor.Web.UI.Controls.Resources.UserMessage.js");
                    EmitJavascriptFrom("SearchUI.js", "Talbenor.Web.UI.Controls.Search.Resources.SearchUI.js");
                    EmitJavascriptFrom("Search.js", "Talbenor.Web.UI.Controls.Search.Resources.Search.js");
                    EmitJavascriptFrom("QuickSearchDialog.js", "Talbenor.Web.UI.Controls.Search.Resources.QuickSearchDialog.js");
                    EmitJavascriptFrom("QuickSearch.js", "Talbenor.Web.UI.Controls.Search.Resources.QuickSearch.js");
                }

                // ClientScriptManager ignores a second registration with the same type and key, so
                // several QuickSearch controls on a page emit these constants once.
                Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), "dialogwidthconstant", GetEnumJavascript(typeof(DialogWidthEnum)));

                var jsObject = string.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n{0}\r\n//]]\r\n</script>", GetJSObject());
                // When RenderJavascript returns false, the block is registered under the control
                // ID; two controls with the same ID share that key and only the first is
                // registered.
                if (!RenderJavascript(ID, jsObject))
                {
                    if (!Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), ID))
                        Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), ID, jsObject);

                }
            }
        }

        /// <summary>
        /// Gets the JSON config javascript object
        /// </summary>
        /// <returns></returns>
        public virtual string GetJSObject()
        {
            // Doubled braces are literal; for ID "qs1" with the default class this gives
            // Talbenor.qs1 = new Talbenor.UI.QuickSearch({ id:'qs1', ... }); so the ID must be a
            // valid JavaScript identifier.
            return string.Format("Talbenor.{0} = new {1}({{ {2} }});\r\n", ID, m_javascriptClass, GetConfig());
        }

        protected virtual string GetConfig()
        {
            // The stopwatch exists only when tracing is on, and every use below is guarded by the
            // same check.
            Stopwatch stopWatch = null;

            // only construct this if tracing is on, as it might take a while ...
            if (Context.Trace.IsEnabled)
                stopWatch = Stopwatch.StartNew();

            // sort out the map name
            string mapName = "";

            // A map name in the client's original URL wins over the page's own MapName parameter;
            // the Map control named by MapId is the last fallback in both branches.
            if (HttpContext.Current.Request.QueryString["origUrl"] != null)
            {
                // the original url specified by the client carries the querystring of the page
                string urlStr = HttpContext.Current.Request.QueryString["origUrl"].Substring(HttpContext.Current.Request.QueryString["origUrl"].IndexOf("?") + 1);
                // Everything after the first "?" is split into parameters; with no "?" the whole
                // origUrl is used, since IndexOf gives -1.
                string[] parameters = urlStr.Split('&');

                if (parameters.Length > 0)
                {
                    // The match is case-insensitive and by substring, so the first parameter
                    // containing "mapname=" anywhere in it is taken.
                    string mapNameStr = Array.Find(parameters, mn => mn.ToLower().Contains("mapname="));

                    if (!string.IsNullOrEmpty(mapNameStr) && mapNameStr.Split('=').Length > 0)
                    {
                        // Takes the text between the first and second "=", without URL decoding:
                        // "MapName=Roads" gives "Roads".
                        mapName = mapNameStr.Split('=')[1];
                    }
                    else
                    {
                        Talbenor.Web.UI.OpenLayers.Map olmap = ReallyFindControl(Page.Controls, MapId) as Talbenor.Web.UI.OpenLayers.Map;
                        if (olmap != null)
                            mapName = olmap.MapName;
                    }
                }
            }
            else
            {
                // QueryString keys are matched without regard to case, so "mapname" also matches.
                mapName = HttpContext.Current.Request.QueryString["MapName"];

                if (string.IsNullOrEmpty(mapName))
                {
                    Talbenor.Web.UI.OpenLayers.Map olmap = ReallyFindControl(Page.Controls, MapId) as Talbenor.Web.UI.OpenLayers.Map;
                    if (olmap != null)
                        mapName = olmap.MapName;
                }
            }

            // load the search configuration from the DB
            var searches = ConfigurationManager.GetSearchesForMap(mapName);

            if (Context.Trace.IsEnabled)
            {
                stopWatch.Stop();
                Context.Trace.Write(ID, string.Format("Quick Search GetConfig - get search config from db took {0} ms", stopWatch.ElapsedMilliseconds));
            }

            // Start resumes rather than restarts, so the second trace time also includes the
            // database lookup.
            if (Context.Trace.IsEnabled)
                stopWatch.Start();

            string searchesStr = "null";
            // A null or empty search list is written as searches:null.
            if (searches != null && searches.Any())
            {
                var sb = new StringBuilder();

                foreach (var search in searches)
                {
                    sb.AppendFormat("{0},", search.GetJSON());
                }

                // Each search is followed by a comma, so the last one is trimmed: two searches
                // give "{a},{b}" before GetJsonArray.
                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                searchesStr = GetJsonArray(sb.ToString());
            }

            // Arguments are matched to the template by index, so adding or removing one shifts
            // every later placeholder. ResultDialogHeightFactor uses the invariant culture, so
            // 0.75 is always written with a point. AddressDialogTitle is placed inside quotes
            // after JavaScriptStringEncode, and the address dialog height and width are written as
            // raw integers, 0 when unset.
            string config = string.Format(
                "id:'{0}', initialText:{2}, controlPrefix:'{3}', delay:{4}, minCharsBeforeSearch:{5}, nothingFoundText: {6}, searches:{7}, serviceUrl:{8}, extraResultsToFetch:{9}, initialAmountOfResultsToFetch:{10}, footerid:{11}, errorText:{12}, moreDataText:{13}, resultSelectedEventHandler: {14}, dialogTitle:{15}, searchingText:{16}, dialogControllerID:{17}, menuId:{18}, resultClearEventHandler:{19}, resultDialogHeightFactor:{20}, clearButtonImage:{21},closeButtonImageUrl:{22},loadingImageUrl:{23}, addressDialogTitle:'{24}', addressDialogHeight:{25}, addressDialogWidth:{26},noSearchesText:{27}",
                ID,
                m_javascriptClass,
                GetJsonString(EscapeInvalidJavascriptChars(m_initialText)),
                ClientID,
                GetJsonInt(Delay.ToString()),
                GetJsonInt(MinimumCharactersBeforeSearch.ToString()),
                GetJsonString(EscapeInvalidJavascriptChars(m_nothingFoundText)),
                searchesStr,
                GetJsonString(m_serviceUrl),
                GetJsonInt(m_extraResultsToFetch.ToString()),
                GetJsonInt(m_initialAmountOfResultsToFetch.ToString()),
                GetJsonString(m_footerId),
                GetJsonString(EscapeInvalidJavascriptChars(m_errorText)),
                GetJsonString(EscapeInvalidJavascriptChars(m_moreDataText)),
                GetJsonFunction(m_clientSideResultSelected),
                GetJsonString(EscapeInvalidJavascriptChars(m_resultsDialogTitle)),
                GetJsonString(EscapeInvalidJavascriptChars(m_searchingText)),
                GetJsonString(m_dialogControllerID),
                GetJsonString(m_menuId),
                GetJsonFunction(m_clientSideResultCleared),
                ResultDialogHeightFactor == -1 ? "null" : ResultDialogHeightFactor.ToString(System.Globalization.CultureInfo.InvariantCulture),
                GetJsonString(ClearButtonText),
                GetJsonString(CloseButtonImageUrl),
                GetJsonString(LoadingImageUrl),
                HttpUtility.JavaScriptStringEncode(AddressDialogTitle),
                AddressDialogHeight,
                AddressDialogWidth,
                GetJsonString(NoSearchesText)
                );

            if (Context.Trace.IsEnabled)
            {
                stopWatch.Stop();
                Context.Trace.Write(ID, string.Format("Quick Search GetConfig - rendering config took {0} ms", stopWatch.ElapsedMilliseconds));
            }
            return config;
        }
        #endregion Render methods

        #region Create Child Controls
        /// <summary>
        /// Creates the textbox and buttons etc - room for expansion if more buttons, textboxes are needed
        /// </summary>
        protected override void CreateChildControls()
        {
            // Child IDs are fixed; INamingContainer prefixes them with this control's ID, keeping
            // them unique when a page holds several QuickSearch controls.
            m_container = new HtmlGenericControl("div");
            m_container.ID = "container";
            m_container.Attributes.Add("class", CssClass);

            m_inputContainer = new HtmlGenericControl("div");
            m_inputContainer.ID = "inputcontainer";
            m_container.Controls.Add(m_inputContainer);
            m_inputContainer.Attributes.Add("class", "quickSearchInputContainer");

            // The textbox takes this control's ToolTip.
            var textBox = new System.Web.UI.WebControls.TextBox{ ID = "textBox", CssClass = "quickSearchTextBox", ToolTip = ToolTip };
            m_inputContainer.Controls.Add(textBox);

            var clearTextButton = new HtmlGenericControl("button") { ID = "clearButton" };
            clearTextButton.Attributes.Add("class", "quickSearchClear");
            clearTextButton.Attributes.Add("title", ClearButtonTooltTipText);
            // ClearButtonText and ClearButtonTooltTipText are read when the children are created,
            // so later changes do not reach this button.
            clearTextButton.InnerHtml = ClearButtonText;
            m_inputContainer.Controls.Add(clearTextButton);

            var spacer = new HtmlGenericControl("div");
            spacer.Attributes.Add("class", "spacer");
            m_inputContainer.Controls.Add(spacer);

            // Only the container is added directly; the textbox, clear button and spacer sit
            // inside the input container, in that order.
            Controls.Add(m_container);
        }
        #endregion
    }
}
