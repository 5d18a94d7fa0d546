/*
 * Builds a bookmarks dialog with two panes: one for browsing, holding a search box, a list area
 * and a create button, and one for creating, holding a name input, a make-home checkbox and OK and
 * Cancel buttons. CreateChildControls builds that tree and keeps the checkbox and both buttons in
 * fields. GetConfig and GetJSObject later read those fields, so the child controls must exist
 * before either is called. GetConfig adds the map's bookmarks, keyed by name, and the dialog's
 * texts to the base configuration. OnPreRender adds this dialog's scripts to the ones the base
 * emits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Configuration;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// Summary description for BookmarkDialog.
    /// </summary>
    [ToolboxData("<{0}:BookmarksDialog runat=server></{0}:BookmarksDialog>")]
    public class BookmarksDialog : DialogBase
    {
        /// <summary>
        /// Display texts set through the matching properties. The search, create-label and create
        /// texts become server label text. The column-head and home-location texts reach only the
        /// client configuration built in GetConfig.
        /// </summary>
        private string m_searchLabelText;
        private string m_columnHeadText;
        private string m_createLabelText;
        private string m_createText;
        private string m_homeLocationText;

        /// <summary>
        /// These are fields rather than locals because GetConfig and GetJSObject need their IDs and
        /// client script after CreateChildControls has run. They stay null until then.
        /// </summary>
        private Talbenor.Web.UI.Controls.Button.CheckBoxRadioButton m_homeCheckbox;
        private Talbenor.Web.UI.Controls.Button.Button m_cancelButton;
        private Talbenor.Web.UI.Controls.Button.Button m_okButton;

        /// <summary>
        /// Sent to the client configuration as sourceElementId.
        /// </summary>
        private string m_buttonId;

        /// <summary>
        /// The class name passed to the base becomes the constructor name in the client statement
        /// that GetJSObject writes, so the browser creates this dialog's own client class rather
        /// than the generic one.
        /// </summary>
        public BookmarksDialog()
            : base("Talbenor.UI.BookmarksDialog")
        {
        }

        public string HomeLocationText
        {
            get { return m_homeLocationText; }
            set { m_homeLocationText = value; }
        }

        /// <summary>
        /// See if we are licenced
        /// </summary>
        /// <returns/>
        public override bool IsLicenced()
        {
            // Calls the inherited two-argument check with a feature string and a version. The
            // result controls script output, rendering, GetJSObject and whether DialogController
            // keeps this dialog.
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        public string CreateText
        {
            get { return m_createText; }
            set { m_createText = value; }
        }

        public string ButtonId
        {
            get { return m_buttonId; }
            set { m_buttonId = value; }
        }

        public string SearchLabelText
        {
            get { return m_searchLabelText; }
            set { m_searchLabelText = value; }
        }

        public string CreateLabelText
        {
            get { return m_createLabelText; }
            set { m_createLabelText = value; }
        }

        public string ColumnHeadText
        {
            get { return m_columnHeadText; }
            set { m_columnHeadText = value; }
        }

        /// <summary>
        /// Becomes the label of the make-home checkbox.
        /// </summary>
        public string MakeHomeLocationText { get; set; }

        /// <summary>
        /// These texts are read only while CreateChildControls builds the children, so setting them
        /// after the children exist changes nothing on the page.
        /// </summary>
        public string CreateBookmarkText { get; set; }
        public string CreateBookmarkButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string OkButtonText { get; set; }

        /// <summary>
        /// Emit client-side javascript we need.
        /// </summary>
        /// <param name="e">
        /// </param>
        protected override void OnPreRender(EventArgs e)
        {
            // The base call comes first, so jQuery and the base dialog scripts are requested
            // before the bookmark scripts below.
            base.OnPreRender(e);

            if (Visible && IsLicenced())
            {
                // json2Mini is emitted in every mode, whereas the three bookmark scripts below are
                // emitted as separate files only when debugging is enabled.
                EmitJavascriptFrom("json2Mini.js", "Talbenor.Web.UI.Script.json2.json2Mini.js");

                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("Bookmark.js", "Talbenor.Web.UI.Controls.Resources.Bookmark.js");
                    EmitJavascriptFrom("BookmarkManager.js", "Talbenor.Web.UI.Controls.Resources.BookmarkManager.js");
                    EmitJavascriptFrom("BookmarksDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.BookmarksDialog.js");
                }
            }
        }

        /// <summary>
        /// Retrieve co-ordinator javascript config
        /// </summary>
        /// <returns>client javascript</returns>
        public override string GetConfig()
        {
            // The base string is a list of key/value pairs without braces. The bookmark keys are
            // appended after a comma, and GetJSObject later wraps the whole string in braces.
            string baseConfig = base.GetConfig();

            // Reads the configuration of the map control named by MapId.
            MapConfiguration mapConfig = this.GetMapConfiguration();

            StringBuilder json = new StringBuilder();
            // A null or empty bookmark array sends the literal null rather than an empty object.
            if (mapConfig.Bookmarks != null && mapConfig.Bookmarks.Length != 0)
            {
                json.Append("{");
                for (int i = 0; i < mapConfig.Bookmarks.Length; i++)
                {
                    // Example: bookmarks A and B build "{'A': x,'B': y," here. The trailing comma
                    // is trimmed below before the closing brace is added. Names are escaped
                    // because they sit inside single quotes.
                    json.AppendFormat("'{0}': {1},", EscapeInvalidJavascriptChars(mapConfig.Bookmarks[i].Name),
                                      mapConfig.Bookmarks[i].GetDialogJson());
                }
                // The array is not empty here, so the loop always leaves a trailing comma, which
                // this step removes.
                if (json[json.Length - 1] == ',')
                    json.Remove(json.Length - 1, 1);
                json.Append("}");
            }
            else
                json.Append("null");

            // This dereferences m_homeCheckbox, m_okButton and m_cancelButton, so it depends on
            // CreateChildControls having created them.
            return string.Format(
                "{0},bookmarks:{1}, sourceElementId:{2}, columnHeadText:{3}, homeLocationText:{4},homeCheckboxButton:{5},okButton:{6},cancelButton:{7}",
                baseConfig,
                json,
                GetJsonString(m_buttonId),
                GetJsonString(EscapeInvalidJavascriptChars(m_columnHeadText)),
                GetJsonString(EscapeInvalidJavascriptChars(m_homeLocationText)),
                m_homeCheckbox.ID,
                m_okButton.ID,
                m_cancelButton.ID);
        }

        public override string GetJSObject()
        {
            string renderJS = "";
            // The child controls' script comes before the base "var ID = new ..." statement, so it
            // runs first in the combined script. The children's script is produced even when the
            // base part is empty because the dialog is hidden or unlicensed.
            renderJS = string.Format("{0}{1}{2}{3}",
                                    m_homeCheckbox.RenderJavascript(),
                                    m_okButton.RenderJavascript(),
                                    m_cancelButton.RenderJavascript(),
                                    base.GetJSObject()
                                    );
            return renderJS;
        }


        /// <summary>
        /// Child IDs are short fixed names. This class is a naming container through DialogBase, so
        /// their client IDs are prefixed with the dialog's own ID, and two bookmark dialogs on one
        /// page do not clash.
        /// </summary>
        protected override void CreateChildControls()
        {
            //bookmarkDisplayContainer
            HtmlGenericControl bookmarkDisplayContainer = new HtmlGenericControl("div") { ID = "bookmarkDisplayContainer" };
            bookmarkDisplayContainer.Attributes.Add("class", "bookmarkDisplayContainer");

            //searchContainer
            HtmlGenericControl searchContainer = new HtmlGenericControl("div") { ID = "searchContainer" };
            searchContainer.Attributes.Add("class", "bookmarkSearchContainer");
            TextBox searchInput = new TextBox { ID = "searchInput", CssClass = "bookmarkSearchInput" };
            // Setting AssociatedControlID makes the label render as an HTML label element tied to
            // the search input.
            Label searchLab = new Label { ID = "searchLabel", AssociatedControlID = searchInput.ID, Text = m_searchLabelText, CssClass = "bookmarkSearchLabel" };

            searchContainer.Controls.Add(searchLab);
            searchContainer.Controls.Add(searchInput);

            //bookmarkContainer
            HtmlGenericControl bookmarkContainer = new HtmlGenericControl("div") { ID = "bookmarkContainer" };
            bookmarkContainer.Attributes.Add("class", "bookmarkContainer");

            //createBookmarkButtonContainer
            HtmlGenericControl createBookmarkButtonContainer = new HtmlGenericControl("div") { ID = "createBookmarkButtonContainer" };
            createBookmarkButtonContainer.Attributes.Add("class", "createBookmarkButtonContainer");

            HtmlGenericControl createBookmarkText = new HtmlGenericControl("span") { ID = "createBookmarkText" };
            // InnerHtml writes its text as raw markup, so only the JavaScript escaping helper
            // processes this text, not HTML encoding.
            createBookmarkText.InnerHtml = EscapeInvalidJavascriptChars(CreateBookmarkText);
            createBookmarkText.Attributes.Add("class", "createBookmarkText");

            // This is a plain HTML button element rather than a server button control, so no
            // server click handling is attached here.
            HtmlGenericControl createBookmarkButton = new HtmlGenericControl("button") { ID = "createBookmarkButton" };
            createBookmarkButton.InnerHtml = EscapeInvalidJavascriptChars(CreateBookmarkButtonText);
            createBookmarkButton.Attributes.Add("class", "createBookmarkButton");

            createBookmarkButtonContainer.Controls.Add(createBookmarkText);
            createBookmarkButtonContainer.Controls.Add(createBookmarkButton);

            bookmarkDisplayContainer.Controls.Add(searchContainer);
            bookmarkDisplayContainer.Controls.Add(bookmarkContainer);
            bookmarkDisplayContainer.Controls.Add(createBookmarkButtonContainer);

            //createBookmarkContainer
            HtmlGenericControl createBookmarkContainer = new HtmlGenericControl("div") { ID = "createBookmarkContainer" };
            createBookmarkContainer.Attributes.Add("class", "createBookmarkContainer");

            //createHelpContainer
            HtmlGenericControl createHelpContainer = new HtmlGenericControl("div") { ID = "createHelpContainer" };
            createHelpContainer.Attributes.Add("class", "bookmarkHelpContainer");
            Label createHelp = new Label() { ID = "createText", Text = m_createText, CssClass = "bookmarkCreateText" };
            createHelpContainer.Controls.Add(createHelp);

            //createInputContainer
            HtmlGenericControl createInputContainer = new HtmlGenericControl("div") { ID = "createInputContainer" };
            createInputContainer.Attributes.Add("class", "bookmarkcreateInputContainer");
            // This checkbox is added to createBookmarkContainer after the input container, so it
            // renders below the name input.
            m_homeCheckbox = new Talbenor.Web.UI.Controls.Button.CheckBoxRadioButton()
                                 {
                                     ID = "createHome",
                                     CssClass = "bookmarkCheckboxContainer",
                                     IconCssClass = "bookmarkCheckboxIcon",
                                     CheckedCssClass = "bookmarkCheckboxChecked",
                                     LabelCssClass = "bookmarkCheckboxLabel",
                                     AllowParentToRender = true,
                                     IsCheckBox = true,
                                     LabelText = MakeHomeLocationText
                                 };

            TextBox createInput = new TextBox { ID = "createInput", CssClass = "bookmarkCreateInput" };
            Label createLab = new Label { ID = "createLabel", AssociatedControlID = createInput.ID, Text = m_createLabelText, CssClass = "bookmarkCreateLabel" };

            createInputContainer.Controls.Add(createLab);
            createInputContainer.Controls.Add(createInput);

            createBookmarkContainer.Controls.Add(createHelpContainer);
            createBookmarkContainer.Controls.Add(createInputContainer);
            createBookmarkContainer.Controls.Add(m_homeCheckbox);

            //createButtonsContainer
            HtmlGenericControl createButtonsContainer = new HtmlGenericControl("div") { ID = "createButtonsContainer" };
            createButtonsContainer.Attributes.Add("class", "createButtonsContainer ui-helper-clearfix");

            //cancel button
            m_cancelButton = new Talbenor.Web.UI.Controls.Button.Button()
                                 {
                                     ID = "bookmarkCancelButton",
                                     AllowParentToRender = true,
                                     LabelText = CancelButtonText,
                                     ShowText = true,
                                     IconCssClass = null,
                                     CssClass = "bookmarkCancelButton ui-corner-all"
                                 };

            //create button
            m_okButton = new Talbenor.Web.UI.Controls.Button.Button()
                             {
                                 ID = "bookmarkOkButton",
                                 AllowParentToRender = true,
                                 LabelText = OkButtonText,
                                 ShowText = true,
                                 IconCssClass = null,
                                 CssClass = "bookmarkOkButton ui-corner-all"
                             };
            createButtonsContainer.Controls.Add(m_cancelButton);
            createButtonsContainer.Controls.Add(m_okButton);

            createBookmarkContainer.Controls.Add(createButtonsContainer);

            // Through DialogBase's Controls override, both panes go into the inner "container"
            // div, not directly into this control.
            this.Controls.Add(bookmarkDisplayContainer);
            this.Controls.Add(createBookmarkContainer);
        }
    }
}
