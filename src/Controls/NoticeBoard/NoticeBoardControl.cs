/*
 * Renders a notice board whose layout comes from a named configuration record: columns of notices,
 * each with a title bar, close and collapse buttons and an empty content area. CreateChildControls
 * and OnPreRender each fetch the configuration by NoticeBoardName. When the record is missing,
 * both log an error and the control gets no columns and no script instance. Otherwise pre-render
 * emits jQuery, jQuery UI, the projection library and projection definitions, then a script that
 * creates a client object from GetConfig. Render wraps the children in one div only when the
 * control is visible and licensed.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;

namespace Talbenor.Web.UI.Controls.NoticeBoard
{
	[ToolboxData("<{0}:NoticeBoardControl runat=server></{0}:NoticeBoardControl>")]
	public class NoticeBoardControl : ControlBase, INamingContainer
	{
		/// <summary>
		/// Defaults are the board named "default", the LocalKnowledge.asmx service and
		/// non-collapsible notices; page markup can override each one after construction.
		/// </summary>
		public NoticeBoardControl() 
		{
			NoticeBoardName = "default";
			WebServiceUrl = "LocalKnowledge.asmx";
			CollapsibleNotices = false;
		}

		public string NoticeBoardName { get; set; }

		public string WebServiceUrl { get; set; }

		public Location CurrentLocation { get; set; }

		public string GetOverlaysErrorText { get; set; }

		public string ErrorText { get; set; }

		public string LoadingLayersText { get; set; }

		public string QueryingLayersText { get; set; }

		public bool CollapsibleNotices { set; get; }

		public string NoticeCloseButtonImageurl { get; set; }

		public string NoticeCollapseImageurl { get; set; }

		public string NoticeExpandImageurl { get; set; }

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if( this.Visible && IsLicenced() )
			{
				EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
				EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js"); 
				EmitJavascriptFrom("talbenorOpenLayersPRJ", "Talbenor.Web.UI.Script.proj4js.proj4js-compressed.js");

				Talbenor.Configuration.NoticeBoard.NoticeBoardConfiguration noticeBoardConfiguration = Talbenor.Configuration.ConfigurationManager.GetNoticeBoardConfiguration(NoticeBoardName);
				if (noticeBoardConfiguration != null)
				{
					// An epsgCode of -1 skips this step. Otherwise the definition is emitted only
					// when an embedded one exists for that code, under a per-code key, so code
					// 1234 uses the key talbenorOpenLayersPRJ1234.
					if (noticeBoardConfiguration.epsgCode != -1 && noticeBoardConfiguration.KnownProjections.EmbeddedProjections.ContainsKey(noticeBoardConfiguration.epsgCode.ToString()))
					{
						EmitJavascriptFrom(string.Format("talbenorOpenLayersPRJ{0}", noticeBoardConfiguration.epsgCode), noticeBoardConfiguration.KnownProjections.EmbeddedProjections[noticeBoardConfiguration.epsgCode.ToString()], noticeBoardConfiguration.KnownProjections.GetType());
					}
					// The definition keyed "3857" is emitted unconditionally and looked up without
					// a ContainsKey check, so the configuration must provide it.
					EmitJavascriptFrom("talbenorOpenLayersPRJ3857", noticeBoardConfiguration.KnownProjections.EmbeddedProjections["3857"], noticeBoardConfiguration.KnownProjections.GetType());

					if(System.Web.HttpContext.Current.IsDebuggingEnabled)
					{
						//render external scripts
						EmitJavascriptFrom("AjaxLoading.js",
							"Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");
						EmitJavascriptFrom("Templates.Binder.js",
							"Talbenor.Web.UI.Controls.Templates.Resources.Templates.Binder.js");
						EmitJavascriptFrom("NoticeBoardControl.js",
							"Talbenor.Web.UI.Controls.NoticeBoard.Resources.NoticeBoardControl.js");
					}

					//create javascript instance 
					string scriptblock = String.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\nTalbenor.{0} = new Talbenor.UI.NoticeBoard.NoticeBoardControl({{ {1} }} );\r\n//]]\r\n</script>",
						this.ID,
						GetConfig());

					// The client object becomes the property Talbenor.board1 for a control with
					// the ID board1. Unlike MobileSearchDialog, the return value here is ignored
					// and there is no fallback registration.
					RenderJavascript(this.ID, scriptblock);
				}
				else
				{
					// A missing board is logged to the error folder rather than thrown, so the
					// page still renders without the board's client object.
					Talbenor.Util.ErrorReporter.WriteError("NoticeBoardControl OnPreRender",
						String.Format("A noticeboard called '{0}' cannot be found in the configuration database", NoticeBoardName),
						Common.Util.Utilities.GetErrorLogFolder());	
				}
			}
		}

		/// <summary>
		/// Called only from OnPreRender after the configuration was found to be non-null, yet it
		/// fetches the record again and dereferences it directly. Any new caller must therefore
		/// make sure the board exists.
		/// </summary>
		private string GetConfig()
		{
			Talbenor.Configuration.NoticeBoard.NoticeBoardConfiguration noticeBoardConfiguration = Talbenor.Configuration.ConfigurationManager.GetNoticeBoardConfiguration(NoticeBoardName);

			// With no location, the pair x:null,y:null is emitted; with one, the key
			// currentLocation holds Location.ToString() as written, so that output must already be
			// a valid script value.
			string location = "x:null,y:null";
			if (CurrentLocation != null)
			{
				location = String.Format(CultureInfo.InvariantCulture.NumberFormat, "currentLocation:{0}", CurrentLocation.ToString());
			}

			// id, prefix and webServiceUrl are wrapped in single quotes without escaping, while
			// the texts go through GetJsonString. CollapsibleNotices is lower-cased because
			// bool.ToString gives True or False, which are not script literals; epsgCode and the
			// two IDs are written bare.
			return String.Format(
				"id:'{0}', prefix:'{1}', webServiceUrl:'{2}', binder: new Talbenor.Binder( {{ templates: {3} }} ), localKnowledgeID:{4}, noticeBoardID:{5}, notices:{6}, {7}, errorText:{8}, loadingLayersText:{9}, queryingLayersText:{10},epsgCode:{11},collapsibleNotices:{12},noticeBoardName:{13}, collapseImageUrl:{14}, expandImageUrl:{15}",
				this.ID,
				this.ClientID,
				this.WebServiceUrl,
				noticeBoardConfiguration.GetTemplateJSON(),
				noticeBoardConfiguration.LocalKnowledgeID,
				noticeBoardConfiguration.NoticeBoardID,
				noticeBoardConfiguration.GetNoticeJSON(),
				location,
				GetJsonString(EscapeInvalidJavascriptChars(ErrorText)),
				GetJsonString(EscapeInvalidJavascriptChars(LoadingLayersText)),
				GetJsonString(EscapeInvalidJavascriptChars(QueryingLayersText)),
				noticeBoardConfiguration.epsgCode,
				CollapsibleNotices.ToString().ToLower(),
				GetJsonString(NoticeBoardName),
				GetJsonString(NoticeCollapseImageurl),
				GetJsonString(NoticeExpandImageurl));
		}

		/// <summary>
		/// Writes the wrapper div with the server ID, not the ClientID, plus the CSS class. When
		/// the control is invisible or unlicensed, nothing at all is written, children included.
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

		/// <summary>
		/// Builds the layout from the same named configuration. Child IDs derive from the column
		/// index and the notice ID, and because this is a naming container, their client IDs are
		/// prefixed per control instance.
		/// </summary>
		protected override void CreateChildControls()
		{

			Talbenor.Configuration.NoticeBoard.NoticeBoardConfiguration noticeBoardConfiguration = Talbenor.Configuration.ConfigurationManager.GetNoticeBoardConfiguration(NoticeBoardName);

			if (noticeBoardConfiguration != null)
			{
				// The error container starts with the hidden class and holds GetOverlaysErrorText
				// as markup; nothing in this class removes the hidden class.
				HtmlGenericControl errorContainer = new HtmlGenericControl("div") { ID = "errorContainer" };
				errorContainer.Attributes.Add("class", "noticeboardErrorContainer hidden");
				this.Controls.Add(errorContainer);

				HtmlGenericControl errorText = new HtmlGenericControl("span") { ID = "errorText" };
				errorText.Attributes.Add("class", "noticeboardErrorText ui-state-error");
				errorText.InnerHtml = GetOverlaysErrorText;
				errorContainer.Controls.Add(errorText);

				if (noticeBoardConfiguration.Columns != null && noticeBoardConfiguration.Columns.Length > 0)
				{
					for (int i = 0; i < noticeBoardConfiguration.Columns.Length; i++)
					{
						//set up column
						string columnid = String.Format("noticeBoardColumn_{0}", i);
						// Columns are numbered from zero, so the third column gets the ID and
						// class noticeBoardColumn_2.
						HtmlGenericControl column = new HtmlGenericControl("div") { ID = columnid };
						column.Attributes.Add("class", String.Format("noticeBoardColumn {0}", columnid));
						this.Controls.Add(column);

						if (noticeBoardConfiguration.Columns[i].Notices != null && noticeBoardConfiguration.Columns[i].Notices.Length > 0)
						{
							for (int j = 0; j < noticeBoardConfiguration.Columns[i].Notices.Length; j++)
							{
								//set up notice container
								string noticeid = String.Format("notice_{0}", noticeBoardConfiguration.Columns[i].Notices[j].NoticeBoardNoticeID);
								// Notice IDs come from NoticeBoardNoticeID, not from position: ID
								// 42 gives notice_42, noticeTitle_42, noticeTitleText_42,
								// noticeTitleClose_42, noticeTitleCollapse_42 and
								// noticeContent_42. Notice IDs must therefore be unique within the
								// board.
								HtmlGenericControl notice = new HtmlGenericControl("div") { ID = noticeid };
								notice.Attributes.Add("class", String.Format("noticeboardnotice {0}", noticeid));
								column.Controls.Add(notice);

								// set up notice title
								string noticetitleid = String.Format("noticeTitle_{0}", noticeBoardConfiguration.Columns[i].Notices[j].NoticeBoardNoticeID);
								HtmlGenericControl noticeTitle = new HtmlGenericControl("div") { ID = noticetitleid };
								noticeTitle.Attributes.Add("class", String.Format("noticeTitle {0}", noticetitleid));

								string noticetitletextid = String.Format("noticeTitleText_{0}", noticeBoardConfiguration.Columns[i].Notices[j].NoticeBoardNoticeID);
								HtmlGenericControl noticeTitleText = new HtmlGenericControl("span") { ID = noticetitletextid };
								noticeTitleText.Attributes.Add("class", String.Format("noticeTitleText {0}", noticetitletextid));
								// The title is set as inner markup, not as encoded text.
								noticeTitleText.InnerHtml = noticeBoardConfiguration.Columns[i].Notices[j].Title;

								string noticetitlecloseid = String.Format("noticeTitleClose_{0}", noticeBoardConfiguration.Columns[i].Notices[j].NoticeBoardNoticeID);
								HtmlInputImage noticeTitleCloseButton = new HtmlInputImage() { ID = noticetitlecloseid, Src = NoticeCloseButtonImageurl }; 
								noticeTitleCloseButton.Attributes.Add("class", String.Format("noticeTitleCloseButton {0}", noticetitlecloseid));

								string noticeTitleCollapseId = String.Format("noticeTitleCollapse_{0}", noticeBoardConfiguration.Columns[i].Notices[j].NoticeBoardNoticeID);
								HtmlInputImage noticeTitleCollapseButton = new HtmlInputImage() { ID = noticeTitleCollapseId, Src = NoticeCollapseImageurl };
								// The collapse button carries only the shared noticeTitleUpButton
								// class, without the ID-specific class its siblings get.
								noticeTitleCollapseButton.Attributes.Add("class", "noticeTitleUpButton");

								// Title text, close button and collapse button are added in that
								// order, which fixes their order in the rendered title bar.
								noticeTitle.Controls.Add(noticeTitleText);
								noticeTitle.Controls.Add(noticeTitleCloseButton);
								noticeTitle.Controls.Add(noticeTitleCollapseButton);
								notice.Controls.Add(noticeTitle);

								// set up object to hold content we are adding
								HtmlGenericControl noticeContent = new HtmlGenericControl("div") { ID = string.Format("noticeContent_{0}", noticeBoardConfiguration.Columns[i].Notices[j].NoticeBoardNoticeID) };
								noticeContent.Attributes.Add("class", "noticeContent");
								notice.Controls.Add(noticeContent);
							}

							// A spacer div ends each column that has notices; a column with none
							// gets no spacer. One more spacer follows all the columns when at
							// least one column exists.
							HtmlGenericControl endFloatContainer = new HtmlGenericControl("div");
							endFloatContainer.Attributes.Add("class", "spacer");
							column.Controls.Add(endFloatContainer);
						}
					}

					HtmlGenericControl outerFloatContainer = new HtmlGenericControl("div");
					outerFloatContainer.Attributes.Add("class", "spacer");
					this.Controls.Add(outerFloatContainer);
				}
			}
			else
			{
				Talbenor.Util.ErrorReporter.WriteError("NoticeBoardControl CreateChildControls",
					String.Format("A noticeboard called '{0}' cannot be found in the configuration database", NoticeBoardName),
					Common.Util.Utilities.GetErrorLogFolder());
			}
		}

		/// <summary>
		/// Uses the same product key and version check as the other notice board controls; Render,
		/// OnPreRender and the script emission all depend on it.
		/// </summary>
		public override bool IsLicenced()
		{
			return IsLicenced("GeognoSIS|Webmap|NB", "9.0");
		}
	}
}
