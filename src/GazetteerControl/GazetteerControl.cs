/*
 * Builds a server-side address search form and the script that starts its browser-side
 * counterpart. CreateChildControls turns the stored settings into a tree of containers. It adds
 * label rows for sub-building, building, street, locality, town and postcode, and each field row
 * holds both an AjaxComboBox and a TextBox, with only one visible. It also adds a search/clear
 * button row and results, full-results and message panels that start with the class "hidden".
 * OnPreRender emits the jQuery, ExtJS and AddressSearch scripts, and Render writes the child
 * markup followed by an inline script that constructs Talbenor.UI.Gazetteer with JSON-encoded
 * settings. Both steps are skipped unless the control is visible and IsLicenced() returns true.
 */
using System;
using System.Collections.Generic;
using Talbenor.Web.UI;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI.HtmlControls;
using System.Web;

namespace Talbenor.Web.UI.GazetteerControl
{
	[DefaultProperty("Text"), 
		ToolboxData("<{0}:GazetteerControl runat=server></{0}:GazetteerControl>"), 
		Designer(typeof(Talbenor.Web.UI.GazetteerControl.GazetteerControl))]
	public class GazetteerControl: CompositeControlBase
	{
		#region members
		/// <summary>
		/// Sent to the browser script as invalidCharactersText through GetJsonString. It is not
		/// used on the server.
		/// </summary>
		string m_invalidCharactersText;
		string m_invalidSearchCriteriaText;
		string m_url;
        string m_subBuildingText;
		string m_buildingText;
		string m_streetText;
		string m_localityText;
		string m_townText;
        /// <summary>
        /// These initialisers are overridden by the constructor, which sets the locality row to
        /// hidden. No property exposes the postcode flag, so that row is always shown.
        /// </summary>
        bool m_showSubBuildingContainer = true;
        bool m_showBuildingContainer = true;
        bool m_showStreetsContainer = true;
        bool m_showLocalityContainer = true;
        bool m_showTownContainer = true;
        bool m_showPostcodeContainer = true;
        string m_postcodeText;
		/// <summary>
		/// Minimum characters, delay and chunk size are copied onto every AjaxComboBox. The
		/// constructor defaults are 4, 750 and 50.
		/// </summary>
		int m_minCharactersBeforeSearch;
		int m_delay;
		int m_resultsChunkSize;
		string m_postcodeInitialText;
		string m_townInitialText;
		string m_streetInitialText;
		string m_localitiesInitialText;
		string m_postcodeUrl;
		string m_streetUrl;
		string m_townUrl;
		string m_localityUrl;
        /// <summary>
        /// Picks the tag names through RowContainerTag and RowTag when children are built.
        /// </summary>
        RenderAs m_containerTag;
        string m_textBoxCssClass;
        string m_labelCssClass;
        string m_subBuildingLabelText;
        string m_buildingLabelText;
        string m_streetLabelText;
        string m_localityLabelText;
        string m_townLabelText;
        string m_postcodeLabelText;
		string m_subBuildingContainerCssClass;
		string m_buildingContainerCssClass;
		string m_streetContainerCssClass;
		string m_localityContainerCssClass;
		string m_townContainerCssClass;
		string m_postcodeContainerCssClass;
		string m_resultsTableCssClass;
		string m_resultsRowCssClass;
		string m_altResultsRowCssClass;
		string m_clientSideAddressClick;
		string m_clientSideClearClick;
		string m_searchButtonCssClass;
		string m_clearButtonCssClass;
		string m_searchButtonInnerText;
		string m_clearButtonInnerText;
		string m_searchButtonInnerImage;
		string m_clearButtonInnerImage;
		string m_clearButtonImageStyle;
		string m_searchButtonImageStyle;
		bool m_simplePostcodeSearch;
		bool m_simpleTownSearch;
		bool m_simpleStreetSearch;
		bool m_simpleLocalitySearch;
		string m_fullResultsText;
		string m_fullResultsButtonText;
		string m_fullResultsButtonCssClass;
		string m_loadingImage;
		string m_loadingText;
		string m_loadingPanelCssClass;
		/// <summary>
		/// Null means "use the default": the LoadingImageWidth and LoadingImageHeight getters turn
		/// null into 16.
		/// </summary>
		int? m_loadingImageWidth;
		int? m_loadingImageHeight;
		#endregion

		#region enums
		/// <summary>
		/// With Divs, containers and rows are all div elements. With List, containers become ul and
		/// rows become li.
		/// </summary>
		public enum RenderAs
		{
			Divs,
			List
		}
		#endregion

		#region constructor
		/// <summary>
		/// Sets the defaults. All Simple*Search flags start false, so the AjaxComboBoxes are shown
		/// and the plain text boxes are hidden.
		/// </summary>
		public GazetteerControl()
		{
			m_minCharactersBeforeSearch = 4;
			m_delay = 750;
			m_resultsChunkSize = 50;
			m_containerTag = RenderAs.Divs;
			m_simplePostcodeSearch = false;
			m_simpleLocalitySearch = false;
			m_simpleStreetSearch = false;
			m_simpleTownSearch = false;
            m_showBuildingContainer = true;
            // Overrides the field initialiser: the locality row is hidden unless
            // ShowLocalityContainer is set to true.
            m_showLocalityContainer = false;
            m_showPostcodeContainer = true;
            m_showStreetsContainer = true;
            m_showSubBuildingContainer = true;
            m_showTownContainer = true;

		}
		#endregion

		#region properties

		public string InvalidCharactersText
		{
			get {return m_invalidCharactersText;}
			set {m_invalidCharactersText = value;}
		}

		public string InvalidSearchCriteriaText
		{
			get {return m_invalidSearchCriteriaText;}
			set {m_invalidSearchCriteriaText = value;}
		}

		/// <summary>
		/// Written into the init script between single quotes without GetJsonString. Unlike the
		/// other settings, it goes into the script text exactly as given.
		/// </summary>
		public string Url
		{
			get {return m_url;}
			set {m_url = value;}
		}
		/// <summary>
		/// Backed by m_subBuildingText, which CreateChildControls uses for the sub-building label.
		/// Null or empty falls back to "Subbuilding number/name".
		/// </summary>
		public string SubBuildingLabelText
		{
            get { return m_subBuildingText; }
			set {m_subBuildingText = value;}
		}

		public string BuildingLabelText
		{
			get {return m_buildingText;}
			set {m_buildingText = value;}
		}
		
		public string StreetLabelText
		{
			get {return m_streetText;}
			set {m_streetText = value;}
		}
		
		public string LocalityLabelText
		{
			get {return m_localityText;}
			set {m_localityText = value;}
		}

		public string TownLabelText
		{
			get {return m_townText;}
			set {m_townText = value;}
		}
		
		public string PostcodeLabelText
		{
			get {return m_postcodeText;}
			set {m_postcodeText = value;}
		}
		
		/// <summary>
		/// Copied to MinimumChars on each of the four combo boxes when children are built. A change
		/// made after that point does not reach them.
		/// </summary>
		public int MinCharactersBeforeSearch
		{
			get {return m_minCharactersBeforeSearch;}
			set {m_minCharactersBeforeSearch = value;}
		}
		
		/// <summary>
		/// Copied to each combo box's Delay. The default is 750.
		/// </summary>
		public int Delay
		{
			get {return m_delay;}
			set {m_delay = value;}
		}
		
		/// <summary>
		/// Copied to each combo box's ResultsChunkSize. The default is 50.
		/// </summary>
		public int ResultsChunkSize
		{
			get {return m_resultsChunkSize;}
			set {m_resultsChunkSize = value;}
		}

		/// <summary>
		/// Becomes InitialText on the postcode combo box only. The other *InitialText properties
		/// map in the same way to their own combo.
		/// </summary>
		public string PostcodeInitialText
		{
			get {return m_postcodeInitialText;}
			set {m_postcodeInitialText = value;}
		}

		public string TownInitialText
		{
			get {return m_townInitialText;}
			set {m_townInitialText = value;}
		}

		public string StreetInitialText
		{
			get {return m_streetInitialText;}
			set {m_streetInitialText = value;}
		}

		public string LocalitiesInitialText
		{
			get {return m_localitiesInitialText;}
			set {m_localitiesInitialText = value;}
		}

		/// <summary>
		/// Lookup address for the postcode combo box alone, separate from Url, which goes to the
		/// Gazetteer script.
		/// </summary>
		public string PostcodeUrl
		{
			get {return m_postcodeUrl;}
			set {m_postcodeUrl = value;}
		}

		public string StreetUrl
		{
			get {return m_streetUrl;}
			set {m_streetUrl = value;}
		}

		public string TownUrl
		{
			get {return m_townUrl;}
			set {m_townUrl = value;}
		}

		public string LocalityUrl
		{
			get {return m_localityUrl;}
			set {m_localityUrl = value;}
		}

		/// <summary>
		/// Read inside CreateChildControls, so it must be set before children are created.
		/// </summary>
		public RenderAs ContainerTag
		{
			get {return m_containerTag;}
			set {m_containerTag = value;}
		}

        /// <summary>
        /// Sets Visible on the matching row. A row with Visible false, together with its label and
        /// inputs, is not rendered at all.
        /// </summary>
        public bool ShowSubBuildingContainer
        {
            get { return m_showSubBuildingContainer; }
            set { m_showSubBuildingContainer = value; }
        }

        public bool ShowBuildingContainer
        {
            get { return m_showBuildingContainer; }
            set { m_showBuildingContainer = value; }
        }

        public bool ShowStreetsContainer
        {
            get { return m_showStreetsContainer; }
            set { m_showStreetsContainer = value; }
        }

        public bool ShowLocalityContainer
        {
            get { return m_showLocalityContainer; }
            set { m_showLocalityContainer = value; }
        }

        public bool ShowTownContainer
        {
            get { return m_showTownContainer; }
            set { m_showTownContainer = value; }
        }
		
		
		

		/// <summary>
		/// Applied to all six plain text boxes, but not to the combo boxes, which always get the
		/// class "combo".
		/// </summary>
		public string TextBoxCssClass
		{
			get {return m_textBoxCssClass;}
			set {m_textBoxCssClass = value;}
		}

		/// <summary>
		/// Read from appSettings on every access, so a missing key yields null. Render passes the
		/// value through GetJsonRegEx as invalidTextRegex.
		/// </summary>
		public string InvalidCharsRegex
		{
			get {return System.Configuration.ConfigurationManager.AppSettings["LLPG.InvalidCharactersRegularExpression"];}
		}

		/// <summary>
		/// Applied to all six field labels.
		/// </summary>
		public string LabelCssClass
		{
			get {return m_labelCssClass;}
			set {m_labelCssClass = value;}
		}

		/// <summary>
		/// Written as the class attribute of the sub-building row. The other *ContainerCssClass
		/// properties do the same for their rows.
		/// </summary>
		public string SubBuildingContainerCssClass
		{
			get {return m_subBuildingContainerCssClass;}
			set {m_subBuildingContainerCssClass = value;}
		}

		public string BuildingContainerCssClass
		{
			get {return m_buildingContainerCssClass;}
			set {m_buildingContainerCssClass = value;}
		}

		public string StreetContainerCssClass
		{
			get {return m_streetContainerCssClass;}
			set {m_streetContainerCssClass = value;}
		}

		public string LocalityContainerCssClass
		{
			get {return m_localityContainerCssClass;}
			set {m_localityContainerCssClass = value;}
		}

		public string TownContainerCssClass
		{
			get {return m_townContainerCssClass;}
			set {m_townContainerCssClass = value;}
		}

		public string PostcodeContainerCssClass
		{
			get {return m_postcodeContainerCssClass;}
			set {m_postcodeContainerCssClass = value;}
		}

		/// <summary>
		/// The three results-table classes are only handed to the browser script. No server-side
		/// element uses them.
		/// </summary>
		public string ResultsTableCssClass
		{
			get {return m_resultsTableCssClass;}
			set {m_resultsTableCssClass = value;}
		}

		public string ResultsRowCssClass
		{
			get {return m_resultsRowCssClass;}
			set {m_resultsRowCssClass = value;}
		}

		public string AltResultsRowCssClass
		{
			get {return m_altResultsRowCssClass;}
			set {m_altResultsRowCssClass = value;}
		}

		/// <summary>
		/// The getter turns null into "". Render reads the field directly, so GetJsonFunction can
		/// receive null there.
		/// </summary>
		public string ClientSideAddressClick
		{
			get
			{
				if (String.IsNullOrEmpty(m_clientSideAddressClick))
				{
					return "";
				}
				return m_clientSideAddressClick;
			}
			set { m_clientSideAddressClick = value; }
		}
		
		public string ClientSideClearClick
		{
			get { return m_clientSideClearClick; }
			set { m_clientSideClearClick = value; }
		}
		
		/// <summary>
		/// Only takes effect when ClearButtonInnerImage is set, where it becomes the img element's
		/// class attribute.
		/// </summary>
		public string ClearButtonImageStyle
		{
			get { return m_clearButtonImageStyle; }
			set { m_clearButtonImageStyle = value; }
		}
		
		public string SearchButtonImageStyle
		{
			get { return m_searchButtonImageStyle; }
			set { m_searchButtonImageStyle = value; }
		}

		/// <summary>
		/// When set, the clear button's content becomes an img with this src, and
		/// ClearButtonInnerText becomes its alt text.
		/// </summary>
		public string ClearButtonInnerImage
		{
			get { return m_clearButtonInnerImage; }
			set { m_clearButtonInnerImage = value; }
		}

		public string SearchButtonInnerImage
		{
			get { return m_searchButtonInnerImage; }
			set { m_searchButtonInnerImage = value; }
		}

		public string ClearButtonInnerText
		{
			get { return m_clearButtonInnerText; }
			set { m_clearButtonInnerText = value; }
		}

		public string SearchButtonInnerText
		{
			get { return m_searchButtonInnerText; }
			set { m_searchButtonInnerText = value; }
		}

		/// <summary>
		/// Null or empty falls back to the class "SearchButton".
		/// </summary>
		public string SearchButtonCssClass
		{
			get { return m_searchButtonCssClass; }
			set { m_searchButtonCssClass = value; }
		}

		public string ClearButtonCssClass
		{
			get { return m_clearButtonCssClass; }
			set { m_clearButtonCssClass = value; }
		}

		/// <summary>
		/// True shows the postcode TextBox and hides the postcode combo box. The two Visible values
		/// are always opposite, so exactly one input renders in the row.
		/// </summary>
		public bool SimplePostcodeSearch
		{
			get {return m_simplePostcodeSearch;}
			set {m_simplePostcodeSearch = value;}
		}
		
		public bool SimpleTownSearch
		{
			get {return m_simpleTownSearch;}
			set {m_simpleTownSearch = value;}
		}
		
		public bool SimpleStreetSearch
		{
			get {return m_simpleStreetSearch;}
			set {m_simpleStreetSearch = value;}
		}
		
		public bool SimpleLocalitySearch
		{
			get {return m_simpleLocalitySearch;}
			set {m_simpleLocalitySearch = value;}
		}

		/// <summary>
		/// Assigned as InnerHtml of the full-results span, so it is emitted as markup, not encoded.
		/// </summary>
		public string FullResultsText
		{
			get { return m_fullResultsText; }
			set { m_fullResultsText = value; }
		}
		
		/// <summary>
		/// Assigned as InnerHtml of the full-results button with no fallback, so null leaves the
		/// button empty.
		/// </summary>
		public string FullResultsButtonText
		{
			get { return m_fullResultsButtonText; }
			set { m_fullResultsButtonText = value; }
		}

		public string FullResultsButtonCssClass
		{
			get { return m_fullResultsButtonCssClass; }
			set { m_fullResultsButtonCssClass = value; }
		}
		#endregion



		#region overriden methods
		/// <summary>
		/// The scripts are registered in a fixed order: jQuery, ext-base, ext-all, then the address
		/// search script. Each call gets a name plus a dotted resource name.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			if (this.Visible && IsLicenced())
			{
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("ext-base.js", "Talbenor.Web.UI.Script.ExtJS.adapter.ext.ext-base.js");
                EmitJavascriptFrom("ext-all.js", "Talbenor.Web.UI.Script.ExtJS.ext-all.js");

                // IsDebuggingEnabled follows the application's debug compilation setting. Both
                // branches use the same name "AddressSearch", so exactly one form of the address
                // script is emitted.
                if (HttpContext.Current.IsDebuggingEnabled)
                    EmitJavascriptFrom("AddressSearch", "Talbenor.Web.UI.GazetteerControl.Resources.AddressSearch.js");
                else
                    EmitJavascriptFrom("AddressSearch", "Talbenor.Web.UI.GazetteerControl.Resources.AddressSearchMini.js");
            }
		}

		/// <summary>
		/// Replaces base rendering entirely. Children are written first and the init script after
		/// them, so the script text follows every element it is told about. When the control is
		/// hidden or IsLicenced() is false, nothing is written.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			if (this.Visible && IsLicenced())
			{
				RenderChildren(writer);
				// Fetched from appSettings on each render. Any missing key gives null, which goes
				// straight into GetJsonInt.
				string scale =System.Configuration.ConfigurationManager.AppSettings["LLPG.ZoomScale"];
				string resolution =System.Configuration.ConfigurationManager.AppSettings["LLPG.ZoomResolution"];
				string initialAddressCount =System.Configuration.ConfigurationManager.AppSettings["LLPG.InitialAddressCount"];
				string maxAddresses =System.Configuration.ConfigurationManager.AppSettings["LLPG.MaxRows"];
				// Doubled braces are escapes that output literal braces. {0} is the control ID,
				// used as both the script variable name and the id value. For ID "gaz1" the output
				// begins "var gaz1 = new Talbenor.UI.Gazetteer({id:'gaz1', ...". The prefix gets
				// ClientID, which can differ from ID inside naming containers.
				writer.Write(@"<script type=""text/javascript"" >
//<![CDATA[
var {0} = new Talbenor.UI.Gazetteer({{id:'{0}', invalidSearchCriteriaText:{1}, invalidTextRegex:{2}, invalidCharactersText:{3}, errorText:{4}, url:'{5}',resultsTableCssClass:{6}, altResultsRowCssClass:{7}, resultsRowCssClass:{8}, addressSelectedCallback:{9}, clearCallback:{10}, addressScale:{11}, addressResolution:{12}, nothingFoundText:{13}, prefix:{14}, initialAddressCount:{15}, maxAddresses:{16} }})
//]]
</script>", ID, 
					GetJsonString(m_invalidSearchCriteriaText),
					GetJsonRegEx(InvalidCharsRegex),
					GetJsonString(m_invalidCharactersText),
					GetJsonString(ErrorText),
					Url,
					GetJsonString(m_resultsTableCssClass),
					GetJsonString(m_altResultsRowCssClass),
					GetJsonString(m_resultsRowCssClass),
					GetJsonFunction(m_clientSideAddressClick),
					GetJsonFunction(m_clientSideClearClick),
					GetJsonInt(scale),
					GetJsonInt(resolution),
					GetJsonString(NoItemsFoundText),
					GetJsonString(this.ClientID),
					GetJsonInt(initialAddressCount),
					GetJsonInt(maxAddresses));
			}
		}

		/// <summary>
		/// The getter defaults to "", but the combo boxes are given the raw field, so they can
		/// receive null.
		/// </summary>
		public string LoadingImage
		{
			get { return m_loadingImage ?? ""; }
			set { m_loadingImage = value; }
		}

		/// <summary>
		/// The "Loading...." default exists only in this getter. The combo boxes receive
		/// m_loadingText directly.
		/// </summary>
		public string LoadingText
		{
			get { return m_loadingText ?? "Loading...."; }
			set { m_loadingText = value; }
		}
		
		public string LoadingPanelCssClass
		{
			get { return m_loadingPanelCssClass ?? ""; }
			set { m_loadingPanelCssClass = value; }
		}

		/// <summary>
		/// The getter never returns null: setting null restores 16. This value, not the raw field,
		/// is what the combo boxes receive.
		/// </summary>
		public int? LoadingImageWidth
		{
			get { return m_loadingImageWidth ?? 16; }
			set { m_loadingImageWidth = value; }
		}
		
		public int? LoadingImageHeight
		{
			get { return m_loadingImageHeight ?? 16; }
			set { m_loadingImageHeight = value; }
		}

		/// <summary>
		/// Builds the tree. The outer container holds the criteria container, the results container
		/// and the message container. The criteria container holds the six field rows and the
		/// search row, and the results container holds the full-results panel. Every ID is ID plus
		/// a fixed suffix, and settings are copied into the children here, so later property
		/// changes do not reach them.
		/// </summary>
		protected override void CreateChildControls()
		{
            // With RenderAs.List, both this container and criteriaContainer are ul elements. The
            // results and message panels then become li elements directly under the outer ul.
            HtmlGenericControl container = new HtmlGenericControl(RowContainerTag(ContainerTag)); 
            Controls.Add(container);
            container.ID = String.Format("{0}_container", ID);
            container.Attributes.Add("class", CssClass);

            HtmlGenericControl criteriaContainer = new HtmlGenericControl(RowContainerTag(ContainerTag));
            criteriaContainer.ID = String.Format("{0}_criteriaContainer", ID);
            container.Controls.Add(criteriaContainer);

            HtmlGenericControl subBuildingContainer = new HtmlGenericControl(RowTag(ContainerTag));
			subBuildingContainer.ID = String.Format("{0}_subBuildingcontainer", ID);
            subBuildingContainer.Attributes.Add("class", m_subBuildingContainerCssClass);
            criteriaContainer.Controls.Add(subBuildingContainer);
            subBuildingContainer.Visible = m_showSubBuildingContainer;

            HtmlGenericControl buildingContainer = new HtmlGenericControl (RowTag(ContainerTag));
            buildingContainer.ID = String.Format ("{0}_buildingcontainer", ID);
            buildingContainer.Attributes.Add("class", m_buildingContainerCssClass);
            criteriaContainer.Controls.Add(buildingContainer);
            buildingContainer.Visible = m_showBuildingContainer;

            HtmlGenericControl streetsContainer = new HtmlGenericControl(RowTag(ContainerTag));
			streetsContainer.ID = String.Format("{0}_streetsContainer", ID);
            streetsContainer.Attributes.Add("class", m_streetContainerCssClass);
            criteriaContainer.Controls.Add(streetsContainer);
            streetsContainer.Visible = m_showStreetsContainer;

            HtmlGenericControl localitiesContainer = new HtmlGenericControl(RowTag(ContainerTag));
			localitiesContainer.ID = String.Format("{0}_localitiesContainer", ID);
            localitiesContainer.Attributes.Add("class", m_localityContainerCssClass);
            criteriaContainer.Controls.Add(localitiesContainer);
            localitiesContainer.Visible = m_showLocalityContainer;

            HtmlGenericControl townsContainer = new HtmlGenericControl(RowTag(ContainerTag));
			townsContainer.ID = String.Format("{0}_townsContainer", ID);
            townsContainer.Attributes.Add("class", m_townContainerCssClass);
            criteriaContainer.Controls.Add(townsContainer);
            townsContainer.Visible = m_showTownContainer;

            HtmlGenericControl postocdeContainer = new HtmlGenericControl(RowTag(ContainerTag));
			postocdeContainer.ID = String.Format("{0}_postcodesContainer", ID);
            postocdeContainer.Attributes.Add("class", m_postcodeContainerCssClass);
            criteriaContainer.Controls.Add(postocdeContainer);
            postocdeContainer.Visible = m_showPostcodeContainer;

            HtmlGenericControl searchContainer = new HtmlGenericControl(RowTag(ContainerTag));
			searchContainer.ID = String.Format("{0}_searchContainer", ID);
            criteriaContainer.Controls.Add(searchContainer);
			// The search row is always shown and always has the class "searchContainer", whatever
			// the settings.
			searchContainer.Attributes.Add("class", "searchContainer");

			HtmlGenericControl resultsContainer = new HtmlGenericControl(RowTag(ContainerTag));
			resultsContainer.ID = String.Format("{0}_resultsContainer", ID);
			container.Controls.Add(resultsContainer);
			// Starts with the class "hidden". Nothing in this control removes it.
			resultsContainer.Attributes.Add("class", "addressResultsContainer hidden");
			
			HtmlGenericControl fullResultsContainer = new HtmlGenericControl(RowTag(ContainerTag));
			fullResultsContainer.ID = String.Format("{0}_fullResultsContainer", ID);
			resultsContainer.Controls.Add(fullResultsContainer);
			fullResultsContainer.Attributes.Add("class", "fullResultsContainer hidden");
			
			HtmlGenericControl messageContainer = new HtmlGenericControl(RowTag(ContainerTag));
			messageContainer.ID = String.Format("{0}_messageContainer", ID);
			container.Controls.Add(messageContainer);
			messageContainer.Attributes.Add("class", "messageContainer hidden");

			// The building box's ID suffix is "_txtBuildingNo", not "_txtBuilding". Anything that
			// locates it by ID has to use that suffix.
			TextBox txtSubBuilding = new TextBox();
			txtSubBuilding.ID = String.Format("{0}_txtSubBuilding", ID);
			txtSubBuilding.CssClass = TextBoxCssClass;
			TextBox txtBuilding = new TextBox();
			txtBuilding.ID = String.Format("{0}_txtBuildingNo", ID);
			txtBuilding.CssClass = TextBoxCssClass;
			
			// The four combo boxes differ only in ID, Visible, InitialText and Url. Everything
			// else is copied from the shared settings.
			Talbenor.Web.UI.AjaxComboBox cboStreets = new Talbenor.Web.UI.AjaxComboBox();
			cboStreets.ID = String.Format("{0}_cboStreets", ID);
			// The inverse of the simple-search flag, which pairs with txtStreet.Visible below so
			// only one street input renders.
			cboStreets.Visible = !m_simpleStreetSearch;
			cboStreets.Delay = Delay;
			cboStreets.MinimumChars = MinCharactersBeforeSearch;
			cboStreets.InitialText = m_streetInitialText;
			cboStreets.ResultsChunkSize = m_resultsChunkSize;
			cboStreets.Url = m_streetUrl;
			cboStreets.CssClass = "combo";
			cboStreets.ErrorText = ErrorText;
			cboStreets.LoadingImage = m_loadingImage;
			cboStreets.LoadingImageWidth = LoadingImageWidth;
			cboStreets.LoadingImageHeight = LoadingImageHeight;
			cboStreets.LoadingText = m_loadingText;
			cboStreets.LoadingPanelCssClass = LoadingPanelCssClass;
			
			Talbenor.Web.UI.AjaxComboBox cboLocalities = new Talbenor.Web.UI.AjaxComboBox();
			cboLocalities.ID = String.Format("{0}_cboLocalities", ID);
			cboLocalities.Visible = !m_simpleLocalitySearch;
			cboLocalities.Delay = Delay;
			cboLocalities.MinimumChars = MinCharactersBeforeSearch;
			cboLocalities.InitialText = m_localitiesInitialText;
			cboLocalities.ResultsChunkSize = m_resultsChunkSize;
			cboLocalities.Url = m_localityUrl;
			cboLocalities.CssClass = "combo";
			cboLocalities.ErrorText = ErrorText;
			cboLocalities.LoadingImage = m_loadingImage;
			cboLocalities.LoadingImageWidth = LoadingImageWidth;
			cboLocalities.LoadingImageHeight = LoadingImageHeight;
			cboLocalities.LoadingText = m_loadingText;
			cboLocalities.LoadingPanelCssClass = LoadingPanelCssClass;

			Talbenor.Web.UI.AjaxComboBox cboTowns = new Talbenor.Web.UI.AjaxComboBox();
			cboTowns.ID = String.Format("{0}_cboTowns", ID);
			cboTowns.Visible = !m_simpleTownSearch;
			cboTowns.Delay = Delay;
			cboTowns.MinimumChars = MinCharactersBeforeSearch;
			cboTowns.InitialText = m_townInitialText;
			cboTowns.ResultsChunkSize = m_resultsChunkSize;
			cboTowns.Url = m_townUrl;
			cboTowns.CssClass = "combo";
			cboTowns.ErrorText = ErrorText;
			cboTowns.LoadingImage = m_loadingImage;
			cboTowns.LoadingImageWidth = LoadingImageWidth;
			cboTowns.LoadingImageHeight = LoadingImageHeight;
			cboTowns.LoadingText = m_loadingText;
			cboTowns.LoadingPanelCssClass = LoadingPanelCssClass;
			
			Talbenor.Web.UI.AjaxComboBox cboPostcodes = new Talbenor.Web.UI.AjaxComboBox();
			cboPostcodes.ID = String.Format("{0}_cboPostcodes", ID);
			cboPostcodes.Visible = !m_simplePostcodeSearch;
			cboPostcodes.Delay = Delay;
			cboPostcodes.MinimumChars = MinCharactersBeforeSearch;
			cboPostcodes.InitialText = m_postcodeInitialText;
			cboPostcodes.ResultsChunkSize = m_resultsChunkSize;
			cboPostcodes.Url = m_postcodeUrl;
			cboPostcodes.CssClass = "combo";
			cboPostcodes.ErrorText = ErrorText;
			cboPostcodes.LoadingImage = m_loadingImage;
			cboPostcodes.LoadingImageWidth = LoadingImageWidth;
			cboPostcodes.LoadingImageHeight = LoadingImageHeight;
			cboPostcodes.LoadingText = m_loadingText;
			cboPostcodes.LoadingPanelCssClass = LoadingPanelCssClass;

			
			// These text boxes share a row with the combo box of the same field. Each one is
			// visible only when its Simple*Search flag is true.
			TextBox txtStreet = new TextBox();
			txtStreet.ID = String.Format("{0}_txtStreet", ID);
			txtStreet.CssClass = TextBoxCssClass;
			txtStreet.Visible = m_simpleStreetSearch;

			TextBox txtLocality = new TextBox();
			txtLocality.ID = String.Format("{0}_txtLocality", ID);
			txtLocality.CssClass = TextBoxCssClass;
			txtLocality.Visible = m_simpleLocalitySearch;

			TextBox txtTown = new TextBox();
			txtTown.ID = String.Format("{0}_txtTown", ID);
			txtTown.CssClass = TextBoxCssClass;
			txtTown.Visible = m_simpleTownSearch;

			TextBox txtPostcode = new TextBox();
			txtPostcode.ID = String.Format("{0}_txtPostcode", ID);
			txtPostcode.CssClass = TextBoxCssClass;
			txtPostcode.Visible = m_simplePostcodeSearch;

			// These are plain HTML button elements, not server Buttons, so there is no server
			// click event. No type attribute is set, so HTML treats them as submit buttons by
			// default.
			HtmlGenericControl btnSearch = new HtmlGenericControl("button");
			btnSearch.ID = String.Format("{0}_searchButton", ID);
			// GetSearchButtonText may return img markup, hence InnerHtml. Its text is inserted
			// unencoded.
			btnSearch.InnerHtml = GetSearchButtonText();
			btnSearch.Attributes["class"] = !String.IsNullOrEmpty(m_searchButtonCssClass) ? m_searchButtonCssClass : "SearchButton";

			HtmlGenericControl btnClear = new HtmlGenericControl("button");
			btnClear.ID = String.Format("{0}_clearButton", ID);
			btnClear.InnerHtml = GetClearButtonText();
			btnClear.Attributes["class"] = !String.IsNullOrEmpty(m_clearButtonCssClass) ? m_clearButtonCssClass : "ClearButton";


			// Label text is chosen in order: the configured text if it is non-empty, otherwise the
			// built-in default. The same pattern repeats for every field.
			Label lblSubBuilding = new Label();
			lblSubBuilding.Text = "Subbuilding number/name";
			if (!String.IsNullOrEmpty(m_subBuildingText))
				lblSubBuilding.Text = m_subBuildingText;
			lblSubBuilding.CssClass = LabelCssClass;
			subBuildingContainer.Controls.Add(lblSubBuilding);
			subBuildingContainer.Controls.Add(txtSubBuilding);
			// Setting AssociatedControlID makes the Label render as a label element tied to the
			// text box's client ID.
			lblSubBuilding.AssociatedControlID = txtSubBuilding.ID;

			Label lblBuilding = new Label ();
			lblBuilding.Text = "Building number/name";
			if (!String.IsNullOrEmpty(m_buildingText))
				lblBuilding.Text = m_buildingText;
			lblBuilding.CssClass = LabelCssClass;
			buildingContainer.Controls.Add(lblBuilding);
			buildingContainer.Controls.Add(txtBuilding);
			lblBuilding.AssociatedControlID = txtBuilding.ID;
			
			Label lblStreet = new Label();
			lblStreet.Text = "Street";
			if (!String.IsNullOrEmpty(m_streetText))
				lblStreet.Text = m_streetText;
			lblStreet.CssClass = LabelCssClass;
			streetsContainer.Controls.Add(lblStreet);
			streetsContainer.Controls.Add(cboStreets);
			streetsContainer.Controls.Add(txtStreet);
			// The street, locality, town and postcode labels point at their combo box, whichever
			// input is visible.
			lblStreet.AssociatedControlID = cboStreets.ID;

			Label lblLocality = new Label();
			lblLocality.Text = "Locality";
			if (!String.IsNullOrEmpty(m_localityText))
				lblLocality.Text = m_localityText;
			lblLocality.CssClass = LabelCssClass;
			localitiesContainer.Controls.Add(lblLocality);
			localitiesContainer.Controls.Add(cboLocalities);
			localitiesContainer.Controls.Add(txtLocality);
			lblLocality.AssociatedControlID = cboLocalities.ID;
			
			Label lblTown = new Label();
			lblTown.Text = "Town";
			if (!String.IsNullOrEmpty(m_townText))
				lblTown.Text = m_townText;
			lblTown.CssClass = LabelCssClass;
			townsContainer.Controls.Add(lblTown);
			townsContainer.Controls.Add(cboTowns);
			townsContainer.Controls.Add(txtTown);
			lblTown.AssociatedControlID = cboTowns.ID;

			Label lblPostcode = new Label();
			lblPostcode.Text = "Postcode";
			if (!String.IsNullOrEmpty(m_postcodeText))
				lblPostcode.Text = m_postcodeText;
			lblPostcode.CssClass = LabelCssClass;
			postocdeContainer.Controls.Add(lblPostcode);
			postocdeContainer.Controls.Add(cboPostcodes);
			postocdeContainer.Controls.Add(txtPostcode);
			lblPostcode.AssociatedControlID = cboPostcodes.ID;
			
			searchContainer.Controls.Add(btnSearch);
			searchContainer.Controls.Add(btnClear);

			// An empty div with the class "spacer" placed after the two buttons.
			HtmlGenericControl spacer = new HtmlGenericControl("div"); 
			spacer.Attributes.Add("class", "spacer");
			searchContainer.Controls.Add(spacer);

			// Empty span with ID "{ID}_message", the only content of the message panel.
			HtmlGenericControl span = new HtmlGenericControl("span");
			span.ID = String.Format("{0}_message", ID);
			messageContainer.Controls.Add(span);

			HtmlGenericControl span1 = new HtmlGenericControl("span");
			span1.ID = String.Format("{0}_fullmessage", ID);
			span1.InnerHtml = m_fullResultsText;
			span1.Attributes.Add("class", "");
			fullResultsContainer.Controls.Add(span1);

			// Wrapper div that holds the full-results button and its spacer beneath the
			// full-results span.
			HtmlGenericControl div = new HtmlGenericControl("div");
			fullResultsContainer.Controls.Add(div);

			HtmlGenericControl btnFull = new HtmlGenericControl("button");
			btnFull.ID = String.Format("{0}_fullButton", ID);
			btnFull.InnerHtml = FullResultsButtonText; 
			btnFull.Attributes["class"] = !String.IsNullOrEmpty(m_fullResultsButtonCssClass) ? m_fullResultsButtonCssClass : "FullResultsButton";
			div.Controls.Add(btnFull);
			
			HtmlGenericControl spacer1 = new HtmlGenericControl("div"); 
			spacer1.Attributes.Add("class", "spacer");
			div.Controls.Add(spacer1);
		}

		/// <summary>
		/// Maps the layout choice to the outer tag: Divs gives "div" and List gives "ul". Any other
		/// value, such as an out-of-range cast, falls to the default "div".
		/// </summary>
		private string RowContainerTag(RenderAs selectedTag)
		{
			switch (selectedTag)
			{
				case RenderAs.Divs:
					return "div";
				
				case RenderAs.List:
					return "ul";
				
				default:
					return "div";
			
			}
		}

		/// <summary>
		/// Same mapping as RowContainerTag, except List gives "li" for each row.
		/// </summary>
		private string RowTag(RenderAs selectedTag)
		{
			switch (selectedTag)
			{
				case RenderAs.Divs:
					return "div";
				
				case RenderAs.List:
					return "li";
				
				default:
					return "div";
			
			}
		}

		/// <summary>
		/// There are three cases. An image gives an img tag with alt set to the inner text or
		/// "Search", plus an optional class. Otherwise a non-empty inner text is used as is, and
		/// otherwise "Search". Example: image "go.png", no text, style "icon" gives &lt;img
		/// src="go.png" alt="Search" class="icon" /&gt;. None of the values are encoded.
		/// </summary>
		private string GetSearchButtonText()
		{
			if (!String.IsNullOrEmpty(m_searchButtonInnerImage))
			{
				return String.Format(@"<img src=""{0}"" alt=""{1}"" {2} />", 
					m_searchButtonInnerImage,
					(!String.IsNullOrEmpty(m_searchButtonInnerText) ? m_searchButtonInnerText : "Search"),
					(!String.IsNullOrEmpty(m_searchButtonImageStyle) ? String.Format("class=\"{0}\"", m_searchButtonImageStyle) : ""));
			}
			else if (!String.IsNullOrEmpty(m_searchButtonInnerText))
			{
				return m_searchButtonInnerText;
			}
			return "Search";
		}
		/// <summary>
		/// Same three cases as GetSearchButtonText, with "Clear" as the fallback for both the alt
		/// text and the plain text.
		/// </summary>
		private string GetClearButtonText()
		{
			if (!String.IsNullOrEmpty(m_clearButtonInnerImage))
			{
				return String.Format(@"<img src=""{0}"" alt=""{1}"" {2} />", 
					m_clearButtonInnerImage,
					(!String.IsNullOrEmpty(m_clearButtonInnerText) ? m_clearButtonInnerText : "Clear"),
					(!String.IsNullOrEmpty(m_clearButtonImageStyle) ? String.Format("class=\"{0}\"", m_clearButtonImageStyle) : ""));
			}
			else if (!String.IsNullOrEmpty(m_clearButtonInnerText))
			{
				return m_clearButtonInnerText;
			}
			return "Clear";
		}
		
		#endregion
		}
}
