/*
 * Extends the general quick search with a geolocation button, an activity indicator and texts for
 * geolocation outcomes. The base class methods run first in pre-render and child creation, and
 * then this class adds its own script files and controls. GetConfig rebuilds the whole quick
 * search configuration from the inherited properties and the configured searches, optionally
 * timing two phases in the page trace. It then appends the geolocation texts.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.Controls.Search;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;


namespace Talbenor.Web.UI.Controls.NoticeBoard
{
	[ToolboxData("<{0}:NoticeBoardQuickSearch runat=server></{0}:NoticeBoardQuickSearch>")]
	public class NoticeBoardQuickSearch : Talbenor.Web.UI.Controls.Search.QuickSearch
	{
		#region Properties

		public bool ShowGeolocation { get; set; }

		public string GeolocateImageURL { get; set; }

		public string GeolocateImageAltText { get; set; }

		public string GeolocateTooltipText { get; set; }

		public string GeolocateCurrentText { get; set; }

		public string GeolocateFailedText { get; set; }

		public string GeolocateUncapableText { get; set; }

		public string ErrorDialogTitleText { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Lets a subclass pass its own client script type name to the base; the parameterless form
		/// uses the notice board quick search name.
		/// </summary>
		public NoticeBoardQuickSearch(string controlName)
			: base(controlName) { }

		public NoticeBoardQuickSearch()
			: base("Talbenor.UI.NoticeBoard.NoticeBoardQuickSearch")
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Base pre-render runs first. The JSON helper script is then emitted for visible,
			// licensed controls, and the two separate script files only when debugging is on.
			if (this.Visible && IsLicenced())
			{
				EmitJavascriptFrom("json2Mini.js",
						"Talbenor.Web.UI.Script.json2.json2Mini.js");

				//on debug, render the external script blocks for the geolocate button and the notice board quick search
				if (System.Web.HttpContext.Current.IsDebuggingEnabled)
				{
					EmitJavascriptFrom("NoticeBoardGeolocate.js",
						"Talbenor.Web.UI.Controls.NoticeBoard.Resources.GeoLocateButton.js");

					EmitJavascriptFrom("NoticeBoardQuickSearch.js",
						"Talbenor.Web.UI.Controls.NoticeBoard.Resources.NoticeBoardQuickSearch.js");
				}
			}
		}

		protected override void CreateChildControls()
		{
			// The base call must come first, because it builds InputContainer, whose last child is
			// the reference point for the insertions below.
			base.CreateChildControls();

			// Geolocation controls are added only for visible, licensed controls with
			// ShowGeolocation set, and the visibility is judged when the child controls are
			// created.
			if (this.Visible && IsLicenced())
			{
				if (ShowGeolocation)
				{
					// add our control to the child controls of the input container
					HtmlInputImage geoLocateImage = new HtmlInputImage() { ID = "geolocate", Src = GeolocateImageURL, Alt = GeolocateImageAltText };
					geoLocateImage.Attributes.Add("class", "geolocateButton");
                    //we need to add it above the results control which is the last thing we add to the inputcontainer in our base class
                    InputContainer.Controls.AddAt(InputContainer.Controls.Count - 1, geoLocateImage);

					// The activity box starts hidden and holds a single spinner div.
					HtmlGenericControl geoLocateActivity = new HtmlGenericControl("div") { ID = "geolocate_activity" };
					geoLocateActivity.Attributes.Add("class", "geolocateActivityContainer hidden");

					HtmlGenericControl activitySpinner = new HtmlGenericControl("div");
					activitySpinner.Attributes.Add("class", "geolocateActivity");
					geoLocateActivity.Controls.Add(activitySpinner);

					// Inserting at Count - 1 each time keeps the results control last. With [text
					// box, results], the image goes to index 1 and the activity box to index 2,
					// giving [text box, geolocate, activity, results].
					InputContainer.Controls.AddAt(InputContainer.Controls.Count - 1, geoLocateActivity);
				}
			}
		}

		/// <summary>
		/// Timing runs only when page tracing is enabled; the stopwatch is created, started,
		/// stopped and read under that same condition each time.
		/// </summary>
		protected override string GetConfig()
		{
			Stopwatch sw = null;
			if (this.Context.Trace.IsEnabled)
				sw = Stopwatch.StartNew();

			//Get all the searches definitions from configuration. This comes out as list of JSON
			IEnumerable<Talbenor.Configuration.SingleSearchConfigurationBase> searches = ConfigurationManager.GetQuickSearches();

			if (this.Context.Trace.IsEnabled)
			{
				sw.Stop();
				this.Context.Trace.Write(this.ID, String.Format("Quick Search GetConfig - get search config from db took {0} ms", sw.ElapsedMilliseconds));
			}

			// Start resumes without resetting, so the second trace figure also includes the time
			// taken by the configuration fetch.
			if (this.Context.Trace.IsEnabled)
				sw.Start();

			string searches_config = "null";
			if (searches != null && searches.Any())
			{
				StringBuilder sb = new StringBuilder();
				foreach (SingleSearchConfigurationBase search in searches)
				{
					sb.AppendFormat("{0},", search.GetJSON());
				}
				// Entries are joined with trailing commas and the last comma is removed, so "a,b,"
				// becomes "a,b".
				if (sb[sb.Length - 1] == ',')
					sb.Remove(sb.Length - 1, 1);

				searches_config = GetJsonArray(sb.ToString());
			}

			// A ResultDialogHeightFactor of -1 is written as null. Other values use the invariant
			// culture, so 0.5 stays 0.5 instead of 0,5 under a comma-decimal culture.
			String control_config = string.Format(
				"id:'{0}', initialText:{2}, controlPrefix:'{3}', delay:{4}, minCharsBeforeSearch:{5}, nothingFoundText: {6}, searches:{7}, serviceUrl:{8}, extraResultsToFetch:{9}, initialAmountOfResultsToFetch:{10}, footerid:{11}, errorText:{12}, moreDataText:{13}, resultSelectedEventHandler: {14}, dialogTitle:{15}, searchingText:{16}, dialogControllerID:{17}, menuId:{18}, resultClearEventHandler:{19}, resultDialogHeightFactor:{20}, clearButtonImage:{21},closeButtonImageUrl:{22},loadingImageUrl:{23}",
				this.ID,
				string.Empty,
				GetJsonString(EscapeInvalidJavascriptChars(InitialText)),
				this.ClientID,
				GetJsonInt(Delay.ToString()),
				GetJsonInt(MinimumCharactersBeforeSearch.ToString()),
				GetJsonString(EscapeInvalidJavascriptChars(NothingFoundText)),
				searches_config,
				GetJsonString(ServiceUrl),
				GetJsonInt(ExtraResultsToFetch.ToString()),
				GetJsonInt(InitialAmountOfResultsToFetch.ToString()),
				GetJsonString(FooterId),
				GetJsonString(EscapeInvalidJavascriptChars(ErrorText)),
				GetJsonString(EscapeInvalidJavascriptChars(MoreDataText)),
				GetJsonFunction(ClientSideResultSelected),
				GetJsonString(EscapeInvalidJavascriptChars(ResultsDialogTitle)),
				GetJsonString(EscapeInvalidJavascriptChars(SearchingText)),
				GetJsonString(DialogControllerID),
				GetJsonString(MenuId),
				GetJsonFunction(ClientSideResultCleared),
				ResultDialogHeightFactor == -1 ? "null" : ResultDialogHeightFactor.ToString(System.Globalization.CultureInfo.InvariantCulture),
				GetJsonString(ClearButtonText),
				GetJsonString(CloseButtonImageUrl),
				GetJsonString(LoadingImageUrl));

			if (this.Context.Trace.IsEnabled)
			{
				sw.Stop();
				this.Context.Trace.Write(this.ID, String.Format("Quick Search GetConfig - rendering config took {0} ms", sw.ElapsedMilliseconds));
			}

			// The geolocation texts are appended after the quick search settings and escaped the
			// same way as the other free texts.
			return String.Format("{0},geolocateCurrentText:{1},geolocateFailedText:{2},geolocateUncapableText:{3}, errorDialogTitleText:{4}, geolocateTooltipText:{5}",
				control_config,
				GetJsonString(EscapeInvalidJavascriptChars(GeolocateCurrentText)),
				GetJsonString(EscapeInvalidJavascriptChars(GeolocateFailedText)),
				GetJsonString(EscapeInvalidJavascriptChars(GeolocateUncapableText)),
				GetJsonString(EscapeInvalidJavascriptChars(ErrorDialogTitleText)),
				GetJsonString(EscapeInvalidJavascriptChars(GeolocateTooltipText)));
		}
		#endregion

		/// <summary>
		/// Uses the same product key and version check as the other notice board controls;
		/// pre-render and child creation both depend on it.
		/// </summary>
		public override bool IsLicenced()
		{
			return IsLicenced("GeognoSIS|Webmap|NB", "9.0");
		}
	}
}
