/*
 * Shows the current location's text, with an optional set-home button and an optional hidden link
 * to the notice board page, and creates a matching client object. Property values drive both the
 * markup built in CreateChildControls and the configuration built in GetConfig.
 * ShowNoticeBoardLink feeds both, while the set-home texts only shape the markup. Nothing renders
 * and no scripts are emitted when the control is hidden or unlicensed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Talbenor.Web.UI.Controls.NoticeBoard
{
	[ToolboxData("<{0}:NoticeBoardCurrentLocation runat=server></{0}:NoticeBoardCurrentLocation>")]
	public class NoticeBoardCurrentLocation : ControlBase, System.Web.UI.INamingContainer
	{
		#region Properties

		public string CurrentLocationTitleText { get; set; }

		public bool ShowNoticeBoardLink { get; set; }

		public bool ShowSetHomeLocation { get; set; }

		public string HomeLocationButtonText { get; set; }

		public string HomeLocationText { get; set; }

		public string NoticeBoardLinkText { get; set; }

		public string NoticeBoardURL { get; set; }

		public Location CurrentLocation { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Only NoticeBoardURL gets a default, noticeboard.aspx; the boolean switches start false,
		/// so neither optional section appears unless it is set.
		/// </summary>
		public NoticeBoardCurrentLocation()
		{
			NoticeBoardURL = "noticeboard.aspx";
		}

		/// <summary>
		/// Wraps the children in a div carrying the server ID and the CSS class.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			if (this.Visible && IsLicenced())
			{
				writer.Write("<div id=\"{0}\" class=\"{1}\" >", this.ID, this.CssClass);
				this.RenderChildren(writer);
				writer.Write("</div>");
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (this.Visible && IsLicenced())
			{
				EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
				EmitJavascriptFrom("json2Mini.js", "Talbenor.Web.UI.Script.json2.json2Mini.js");

				if (System.Web.HttpContext.Current.IsDebuggingEnabled)
				{
					EmitJavascriptFrom("NoticeBoardCurrentLocation.js",
						"Talbenor.Web.UI.Controls.NoticeBoard.Resources.NoticeBoardCurrentLocation.js");
				}

				//create javascript instance 
				string scriptblock = String.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\nTalbenor.{0} = new Talbenor.UI.NoticeBoard.NoticeBoardCurrentLocation({{ {1} }} );\r\n//]]\r\n</script>",
					this.ID,
					GetConfig());

				RenderJavascript(this.ID, scriptblock);
			}
		}

		/// <summary>
		/// Location.ToString() is inserted bare, so it must already be a script value; a null
		/// location or an empty string becomes the literal null. The boolean is lower-cased to give
		/// true or false.
		/// </summary>
		protected virtual string GetConfig()
		{
			string location = null;
			if (CurrentLocation != null)
			{
				location = CurrentLocation.ToString();
			}

			return String.Format(
				"id:'{0}', prefix:'{1}',noticeBoardURL:{2},showNoticeBoardLink:{3}, currentLocation:{4}",
				this.ID,
				this.ClientID,
				GetJsonString(this.NoticeBoardURL),
				this.ShowNoticeBoardLink.ToString().ToLower(),
				String.IsNullOrEmpty(location) ? "null" : location);
		}

		/// <summary>
		/// Builds the markup and adds the finished container to the control last. Without a
		/// CurrentLocation, the text span is left empty.
		/// </summary>
		protected override void CreateChildControls()
		{
			HtmlGenericControl container = new HtmlGenericControl("div") { ID = "currentLocationContainer" };
			container.Attributes.Add("class", "currentLocationContainer");

			HtmlGenericControl currentLocationTitle = new HtmlGenericControl("span") { ID = "currentLocationTitle" };
			currentLocationTitle.Attributes.Add("class", "currentLocationTitle");
			currentLocationTitle.InnerHtml = CurrentLocationTitleText;

			HtmlGenericControl currentLocationContainer = new HtmlGenericControl("span") { ID = "currentLocationText" };
			currentLocationContainer.Attributes.Add("class", "currentLocationText");

			if (this.CurrentLocation != null)
			{
				currentLocationContainer.InnerHtml = this.CurrentLocation.Text;
			}

			container.Controls.Add(currentLocationTitle);
			container.Controls.Add(currentLocationContainer);

			if (this.ShowSetHomeLocation)
			{
				HtmlGenericControl setHomeContainer = new HtmlGenericControl("div") { ID = "setHomeContainer" };
				setHomeContainer.Attributes.Add("class", "setHomeContainer");

				// The button text is set as inner markup from HomeLocationButtonText.
				HtmlButton setHomeButton = new HtmlButton() { ID = "setHomeButton", InnerHtml = this.HomeLocationButtonText };
				setHomeButton.Attributes.Add("class", "setHomeButton");

				HtmlGenericControl setHomeText = new HtmlGenericControl("span") { ID = "setHomeText" };
				setHomeText.Attributes.Add("class", "setHomeText");
				setHomeText.InnerHtml = this.HomeLocationText;

				HtmlGenericControl endFloatContainer = new HtmlGenericControl("div");
				endFloatContainer.Attributes.Add("class", "spacer");

				setHomeContainer.Controls.Add(setHomeButton);
				setHomeContainer.Controls.Add(setHomeText);
				setHomeContainer.Controls.Add(endFloatContainer);
				container.Controls.Add(setHomeContainer);
			}

			if (this.ShowNoticeBoardLink)
			{
				HtmlGenericControl noticeBoardLinkContainer = new HtmlGenericControl("div") { ID = "noticeBoardLinkContainer" };
				noticeBoardLinkContainer.Attributes.Add("class", "noticeBoardLinkContainer");

				// The link starts with the hidden class, targets the window named noticeBoard and
				// gets no NavigateUrl here; the URL reaches the client only through GetConfig.
				HyperLink noticeBoardLink = new HyperLink()
				{
					ID = "noticeBoardLink",
					CssClass = "noticeBoardLink hidden",
					Target = "noticeBoard",
					Text = this.NoticeBoardLinkText
				};

				noticeBoardLinkContainer.Controls.Add(noticeBoardLink);
				container.Controls.Add(noticeBoardLinkContainer);
			}

			this.Controls.Add(container);
		}
		#endregion


		/// <summary>
		/// Uses the same product key and version check as the other notice board controls; both
		/// Render and OnPreRender depend on it.
		/// </summary>
		public override bool IsLicenced()
		{
			return IsLicenced("GeognoSIS|Webmap|NB", "9.0");
		}
	}
}
