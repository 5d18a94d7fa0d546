/*
 * Configures a full-width search dialog whose behaviour runs in client script; the server side
 * collects settings, builds the child markup and hands a configuration object to that script.
 * Properties hold texts, URLs, timings and fetch counts, and the constructor fills in defaults for
 * the timings, counts, service URL and clear button image. During pre-render, the separate script
 * files are emitted if the control is visible and licensed and debugging is on. A script block
 * wrapping GetJSObject's output is then registered. The GetConfig override extends the base
 * configuration with these settings, the configured quick searches and a position object.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;

using Talbenor.Web.UI.Controls.Dialog;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls;

namespace Talbenor.Web.UI.Controls.NoticeBoard
{
	[ToolboxData( "<{0}:MobileSearchDialog runat=server></{0}:MobileSearchDialog>" ), 
	ToolboxItem( true )]
	public class MobileSearchDialog : DialogBase
	{
		private string m_initialText;
		private int m_delay;
		private int m_minCharsBeforeSearch;
		private string m_nothingFoundText;
		private string m_serviceUrl;
		private int m_initialAmountOfResultsToFetch;
		private int m_extraResultsToFetch;
		private string m_errorText;
		private string m_moreDataText;
		private string m_clientSideResultSelected;
		private string m_searchingText;

		public string ClearButtonImageUrl { get; set; }

		public string SearchingText 
		{ 
			get { return m_searchingText; } 
			set { m_searchingText = value; } 
		}

		/// <summary>
		/// Returns an empty string instead of null, so readers of the property never see null;
		/// GetConfig reads the backing field directly instead.
		/// </summary>
		public string ClientSideResultSelected 
		{ 
			get 
			{ 
				if(String.IsNullOrEmpty(m_clientSideResultSelected))
				{
					return "";
				}
				else
					return m_clientSideResultSelected;

			} 
			set { m_clientSideResultSelected = value; } 
		}

		public string MoreDataText 
		{ 
			get { return m_moreDataText; } 
			set { m_moreDataText = value; } 
		}

		public string ErrorText 
		{ 
			get { return m_errorText; } 
			set { m_errorText = value; } 
		}

		public int InitialAmountOfResultsToFetch 
		{
			get { return m_initialAmountOfResultsToFetch; }
			set { m_initialAmountOfResultsToFetch = value; }
		}

		public int ExtraResultsToFetch 
		{
			get { return m_extraResultsToFetch; }
			set { m_extraResultsToFetch = value; }
		}

		public string ServiceUrl 
		{ 
			get { return m_serviceUrl; } 
			set { m_serviceUrl = value; } 
		}

		public string NothingFoundText 
		{ 
			get { return m_nothingFoundText; } 
			set { m_nothingFoundText = value; } 
		}

		public int MinimumCharactersBeforeSearch
		{ 
			get { return m_minCharsBeforeSearch; } 
			set { m_minCharsBeforeSearch = value; } 
		}

		public string InitialText 
		{ 
			get { return m_initialText; } 
			set { m_initialText = value; } 
		}

		public int Delay 
		{
			get { return m_delay; }
			set { m_delay = value; }
		}

		public string LoadingImageUrl { get; set; }

		public string DialogPositionElementID { get; set; }

		public string DialogAtPosition { get; set; }

		public string DialogMyPosition { get; set; }

		/// <summary>
		/// Passes the client script type name to the base dialog. The zero and null checks see
		/// freshly defaulted fields here, so they set a delay of 1000, a minimum of 3 characters,
		/// an initial fetch of 15, extra fetches of 10 and the service URL; property values set
		/// later replace them.
		/// </summary>
		public MobileSearchDialog()
			: base("Talbenor.UI.NoticeBoard.MobileSearchDialog")
		{
			m_delay = (m_delay == 0) ? 1000:m_delay;
			m_serviceUrl = (m_serviceUrl == null) ? "quicksearch.asmx":m_serviceUrl;
			m_minCharsBeforeSearch = (m_minCharsBeforeSearch == 0) ? 3:m_minCharsBeforeSearch;
			m_initialAmountOfResultsToFetch = (m_initialAmountOfResultsToFetch == 0) ? 15:m_initialAmountOfResultsToFetch;
			m_extraResultsToFetch = (m_extraResultsToFetch == 0) ? 10:m_extraResultsToFetch;
			ClearButtonImageUrl = "img/close_button.png";

			// Set here so each instance starts full width with a height factor of 1.
			DialogWidth = DialogWidthEnum.Fullwidth;
			DialogHeightFactor = 1;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Separate script files are emitted only when the control is visible, licensed and the
			// application runs with debugging enabled; otherwise no script files are emitted here.
			if( this.Visible && IsLicenced() )
			{
				if(System.Web.HttpContext.Current.IsDebuggingEnabled)
				{
					//render external script
					EmitJavascriptFrom("MobileSearchDialog.js",
						"Talbenor.Web.UI.Controls.NoticeBoard.Resources.MobileSearchDialog.js");

					EmitJavascriptFrom("AjaxLoading.js",
						"Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");

					EmitJavascriptFrom("SearchUI.js", 
						"Talbenor.Web.UI.Controls.Search.Resources.SearchUI.js");

					EmitJavascriptFrom("Search.js", 
						"Talbenor.Web.UI.Controls.Search.Resources.Search.js");
				}
			}

			// The instance script block is built even when the control is hidden or unlicensed,
			// since it sits outside the check above.
			string scriptblock = String.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n{0}\r\n//]]\r\n</script>", GetJSObject());

			// When RenderJavascript returns false, the block is registered with the page under the
			// control ID, keyed on the ControlBase type. It is registered only once, so a second
			// pass with the same ID does not duplicate it.
			if (!RenderJavascript(this.ID, scriptblock))
			{
				if (!this.Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), this.ID))
					this.Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), this.ID, scriptblock);
			}
		}

		/// <summary>
		/// Builds the script configuration as comma-separated key/value pairs that follow the base
		/// configuration. Each quick search contributes its own JSON; when there are none, or the
		/// lookup returns null, searches stays the literal null.
		/// </summary>
		public override string GetConfig()
		{
			//Get all the searches definitions from configuration. This comes out as list of JSON
			IEnumerable<SingleSearchConfigurationBase> searches = ConfigurationManager.GetQuickSearches();
			string searches_config = "null";
			string dialogPositionElement = "null";
			string myPosition = "null";
			string atPosition = "null";
			if(searches != null && searches.Any())
			{
				StringBuilder sb = new StringBuilder();
				foreach(SingleSearchConfigurationBase search in searches)
				{
					// Every entry is followed by a comma, so two searches give "a,b," and the trim
					// below leaves "a,b" before it is wrapped as an array.
					sb.AppendFormat("{0},", search.GetJSON());
				}
				if(sb[sb.Length - 1] == ',')
					sb.Remove(sb.Length - 1, 1);

				searches_config = GetJsonArray(sb.ToString());
			}
			// Without an element ID the position target stays the literal null; with "map" it
			// becomes the jQuery lookup $('#map').
			if(!String.IsNullOrEmpty(DialogPositionElementID))
			{
				dialogPositionElement = String.Format("$('#{0}')", DialogPositionElementID);
			}
			if(!String.IsNullOrEmpty(DialogMyPosition))
			{
				myPosition = DialogMyPosition;
			}
			if(!String.IsNullOrEmpty(DialogAtPosition))
			{
				atPosition = DialogAtPosition;
			}

			// my and at are wrapped in quotes, so an unset value becomes the string 'null' while
			// of stays bare. Example: ID "map", DialogMyPosition "left top" and DialogAtPosition
			// unset give position: { my :'left top', at:'null', of:$('#map') }.
			var positionConfig = String.Format("position: {{ my :'{0}', at:'{1}', of:{2} }}", myPosition, atPosition, dialogPositionElement);

			// Free texts pass through EscapeInvalidJavascriptChars before quoting, while the
			// service URL and image URLs are quoted without it. The position object goes last, so
			// its text closes the configuration.
			return string.Format( "{0},delay:{1}, minCharsBeforeSearch:{2}, nothingFoundText: {3}, searches:{4}, serviceUrl:{5}, extraResultsToFetch:{6}, initialAmountOfResultsToFetch:{7}, errorText:{8}, moreDataText:{9}, resultSelectedEventHandler: {10}, searchingText:{11}, clearButtonImage:{12},loadingImageUrl:{13}, initialText:{14}, {15}",
				base.GetConfig(),
				GetJsonInt(Delay.ToString()),
				GetJsonInt(MinimumCharactersBeforeSearch.ToString()),
				GetJsonString(EscapeInvalidJavascriptChars(m_nothingFoundText)),
				searches_config,
				GetJsonString(m_serviceUrl),
				GetJsonInt(m_extraResultsToFetch.ToString()),
				GetJsonInt(m_initialAmountOfResultsToFetch.ToString()),
				GetJsonString(EscapeInvalidJavascriptChars(m_errorText)),
				GetJsonString(EscapeInvalidJavascriptChars(m_moreDataText)),
				GetJsonFunction(m_clientSideResultSelected),
				GetJsonString(EscapeInvalidJavascriptChars(m_searchingText)),
				GetJsonString(ClearButtonImageUrl),
				GetJsonString(LoadingImageUrl),
				GetJsonString(EscapeInvalidJavascriptChars(m_initialText)),
				positionConfig);
		}

		/// <summary>
		/// Builds the static markup: a container holding a single-line text box prefilled with
		/// InitialText, followed by a sibling results container. Both containers are added directly
		/// to this control, in that order.
		/// </summary>
		protected override void CreateChildControls()
		{
			//Create a div to contain the search box elements
			HtmlGenericControl searchboxContainer = new HtmlGenericControl("div")
			{
				ID = "searchBoxContainer"
			};

			searchboxContainer.Attributes.Add("class", "searchBoxContainer");
			this.Controls.Add(searchboxContainer);

			TextBox searchTextBox = new TextBox { 
				ID="searchTextBox", 
				CssClass="searchTextBox", 
				Text=InitialText, 
				TextMode = TextBoxMode.SingleLine
			};

			searchboxContainer.Controls.Add(searchTextBox);

			HtmlGenericControl resultsContainers = new HtmlGenericControl("div") { ID = "resultsContainer" };
			resultsContainers.Attributes.Add("class", "resultsContainer");
			this.Controls.Add(resultsContainers);
		}

		/// <summary>
		/// Uses the same product key and version strings as the other notice board controls;
		/// OnPreRender relies on it to decide whether to emit the script files.
		/// </summary>
		public override bool IsLicenced()
		{
			return IsLicenced("GeognoSIS|Webmap|NB", "9.0");
		}
	}
}
