using System;
using System.Collections.Generic;
using System.Globalization;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// Provides a user interface for creating administering and Bookmarks
    /// </summary>
    public sealed class BookmarksControl : AdminControlBase, INamingContainer
    {

        #region Properties and Fields

        private Unit m_mapWidth;
        private Unit m_mapHeight;
        private TextBox m_bookmarkNameTextBox;
        private DropDownList m_existingBookmarkDropDownList;
        private HtmlGenericControl m_updateButton;
        private HtmlGenericControl m_deleteButton;

        private string m_existingBookmarkLabel;
        private string m_bookmarkNameLabel;
        private string m_updateButtonText;
        private string m_deleteButtonText;
        private string m_newBookmarkText;
        private string m_loadingText;
        private string m_confirmDeleteMessage;
        private string m_confirmDialogTitle;
        private string m_confirmOkButtonText;
        private string m_confirmCancelButtonText;

        /// <summary>
        /// Gets or sets the message that is displayed when deleting a bookmark when an extent is in use by one of the layers in the currently loaded map
        /// </summary>
        public string ConfirmDeleteMessage
        {
            get { return m_confirmDeleteMessage; }
            set { m_confirmDeleteMessage = value; }

        }

        /// <summary>
        /// Gets or sets the text that is displayed on the ok button when deleting a bookmark when an extent is in use by one of the layers in the currently loaded map
        /// </summary>
        public string ConfirmOkButtonText
        {
            get { return m_confirmOkButtonText; }
            set { m_confirmOkButtonText = value; }

        }

        /// <summary>
        /// Gets or sets the text that is displayed on the cancel button when deleting a bookmark when an extent is in use by one of the layers in the currently loaded map
        /// </summary>
        public string ConfirmCancelButtonText
        {
            get { return m_confirmCancelButtonText; }
            set { m_confirmCancelButtonText = value; }

        }

        /// <summary>
        /// Gets or sets the dialog title used when deleting a bookmark when an extent is in use by one of the layers in the currently loaded map
        /// </summary>
        public string ConfirmDialogTitle
        {
            get { return m_confirmDialogTitle; }
            set { m_confirmDialogTitle = value; }

        }

        /// <summary>
        /// Gets or sets the label displayed for the existing bookmark drop down list
        /// </summary>
        public string ExistingBookmarkLabel
        {
            get { return m_existingBookmarkLabel; }
            set { m_existingBookmarkLabel = value; }
        }

        /// <summary>
        /// Gets or sets the label displayed for the new boomkark name text box
        /// </summary>
        public string BookmarkNameLabel
        {
            get { return m_bookmarkNameLabel; }
            set { m_bookmarkNameLabel = value; }
        }

        /// <summary>
        /// Gets or sets the text of the update button
        /// </summary>
        public string UpdateButtonText
        {
            get { return m_updateButtonText; }
            set { m_updateButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the text of the delete button
        /// </summary>
        public string DeleteButtonText
        {
            get { return m_deleteButtonText; }
            set { m_deleteButtonText = value; }
        }

        /// <summary>
        /// Gets or sets the text that is placed in the existing bookmark drop down when it is a new bookmark
        /// </summary>
        public string NewBookmarkText
        {
            get { return m_newBookmarkText; }
            set { m_newBookmarkText = value; }
        }

        /// <summary>
        /// Gets or sets the text that is placed in the loading dialog when making changes to a bookmark
        /// </summary>
        public new string LoadingText
        {
            get { return base.LoadingText; }
            set { base.LoadingText = value; }
        }

        /// <summary>
        /// Gets or sets the width of the map used to define the bookmark
        /// </summary>
        public Unit MapWidth
        {
            get { return m_mapWidth; }
            set { m_mapWidth = value; }
        }

        /// <summary>
        /// Gets or sets the height of the map used to define the bookmark
        /// </summary>
        public Unit MapHeight
        {
            get { return m_mapHeight; }
            set { m_mapHeight = value; }
        }

        #endregion

        #region Overriden methods

        public BookmarksControl()
        {
            // Set default map width and height
            m_mapWidth = new Unit(450, UnitType.Pixel);
            m_mapHeight = new Unit(300, UnitType.Pixel);

            ControlClass = "Talbenor.UI.Admin.BookmarksControl";

            ControlScriptCollection.Add("BookmarksControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.BookmarksControl.js");

            // Strings used by javascript post save
            UpdateSuccessText = GetTextFromResources(string.Empty, "LayersAdmin_Bookmarks_Update_Success_Text", "bookmark updated successfully");
            UpdateFailedText = GetTextFromResources(string.Empty, "LayersAdmin_Bookmarks_Update_Failed_Text", "bookmark failed to update");
            AddSuccessText = GetTextFromResources(string.Empty, "LayersAdmin_Bookmarks_Add_Success_Text", "bookmark added successfully");
            AddFailedText = GetTextFromResources(string.Empty, "LayersAdmin_Bookmarks_Add_Failed_Text", "failed to add bookmark");
            RemoveFailedText = GetTextFromResources(string.Empty, "LayersAdmin_Bookmarks_Remove_Failed_Text", "failed to remove bookmark");
            RemoveSuccessText = GetTextFromResources(string.Empty, "LayersAdmin_Bookmarks_Remove_Success_Text", "bookmark removed successfully");

            LoadingText = GetTextFromResources(string.Empty, "LayersAdmin_Saving_Text", "Saving");

        }

        /// <summary>
        /// Gets the JSON config file for the Bookmark Javascript control
        /// </summary>
        public override string GetConfig()
        {
            string config = base.GetConfig();

            var confirmDeleteMessage = GetTextFromResources(m_confirmDeleteMessage, "LayersAdmin_Bookmarks_Confirm_Delete_Text", "are you sure you want to delete this bookemark?");
            var confirmDialogTitle = GetTextFromResources(m_confirmDialogTitle, "LayersAdmin_Bookmarks_Confirm_Delete_Title_Text", "confirm delete");
            var confirmOkButton = GetTextFromResources(m_confirmOkButtonText, "LayersAdmin_Bookmarks_Confirm_Delete_Ok_Button_Text", "ok");
            var confirmCancelButton = GetTextFromResources(m_confirmCancelButtonText, "LayersAdmin_Bookmarks_Confirm_Delete_Cancel_Button_Text", "cancel");

            // The base config is written twice, once on its own and once again inside the inner
            // string, so its properties appear twice in the output.
            return string.Format(
                "{0}, {1}",
                config, string.Format(
                    @"{0},embeddedMapUrl: '{1}', mapName: '{2}', mapId: '{3}', extents: [{4}], confirmDeleteMessage:{5}, confirmDialogTitle:{6}, confirmOkButtonText:{7}, confirmCancelButtonText:{8}",
                    config,Talbenor.Configuration.ConfigurationManager.GetAppSetting("Talbenor.Web.UI.Admin.InitialMapLocation.MapUrl"),
                    Talbenor.Configuration.ConfigurationManager.GetAppSetting("Talbenor.Web.UI.Admin.InitialMapLocation.MapName"),
                    this.ClientID + "MaxExtentMap",
                    GetExtentJSONArray(),
                    GetJsonString(EscapeInvalidJavascriptChars(confirmDeleteMessage)),
                    GetJsonString(EscapeInvalidJavascriptChars(confirmDialogTitle)),
                    GetJsonString(EscapeInvalidJavascriptChars(confirmOkButton)),
                    GetJsonString(EscapeInvalidJavascriptChars(confirmCancelButton))
                    )
            );
        }

        #region CreateChildControls

        /// <summary>
        /// Called to create and populate the HtmlControl children of this control container
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            InstructionText = GetTextFromResources(string.Empty, "LayersAdmin_Bookmarks_InstructionText", "");

            // Get the ucrrently configured bookmarks
            IDBConfigReader configConnector = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
            Talbenor.Configuration.ConfigurationDataSet.BookmarksDataTable bookmarks = configConnector.GetBookmarks(MapName);

            // Create our map div to view the bookmark extent
            HtmlGenericControl mapDiv = new HtmlGenericControl("div");
            mapDiv.ID = "BookmarksMapPlaceHolderDiv";
            // Invariant formatting keeps the decimal point in the CSS width and height whatever
            // the server culture, for example "450px".
            mapDiv.Attributes.Add("style", string.Format("width: {0}; height:{1}; position:relative",
                                MapWidth.ToString(NumberFormatInfo.InvariantInfo),
                                MapHeight.ToString(NumberFormatInfo.InvariantInfo)));
            mapDiv.Attributes.Add("class", "adminEmbeddedMapContainer");
            // The map div is attached through AddFormButtons rather than Controls.Add, so its
            // placement depends on how that method lays out its content.
            AddFormButtons(mapDiv);

            // Create a container for the bookmark form fields
            HtmlGenericControl formFieldsContainer = new HtmlGenericControl("div");
            formFieldsContainer.ID = "bookMarkFormFieldContainer";
            Controls.Add(formFieldsContainer);

            // Create the drop down of existing boomkarks
            m_existingBookmarkDropDownList = new DropDownList();
            {
                m_existingBookmarkDropDownList.ID = "ExistingBookmarksDropDownList";
                m_existingBookmarkDropDownList.DataSource = bookmarks;
                m_existingBookmarkDropDownList.DataTextField = "Name";
                m_existingBookmarkDropDownList.DataValueField = "ExtentID";
                // DataBind has to run before the insert. Binding afterwards would rebuild the item
                // list and drop the "new bookmark" entry.
                m_existingBookmarkDropDownList.DataBind();

                // Insert the new layer option at the top of the list
                ListItem newBookmarkItem = new ListItem();
                {
                    newBookmarkItem.Text = GetTextFromResources(m_newBookmarkText, "LayersAdmin_Bookmarks_NewBookmarkText", "New Bookmark");
                    // The value -1 marks a new bookmark, which the client handles apart from the
                    // ExtentID values of existing bookmarks.
                    newBookmarkItem.Value = "-1";
                }
                m_existingBookmarkDropDownList.Items.Insert(0, newBookmarkItem);
            }

            AddControlWithContainer(
               m_existingBookmarkDropDownList,
               new Label()
               {
                   Text = GetTextFromResources(m_existingBookmarkLabel, "LayersAdmin_Bookmarks_ExistingBookmark", "Existing Bookmark")
               },
               "existingListContainer",
               formFieldsContainer);

            m_bookmarkNameTextBox = new TextBox();
            m_bookmarkNameTextBox.ID = "BookmarkNameTextBox";


            AddControlWithContainer(
               m_bookmarkNameTextBox,
               new Label()
               {
                   Text = GetTextFromResources(m_bookmarkNameLabel, "LayersAdmin_Bookmarks_Title", "Bookmark name")
               },
               "bookmarkNameContainer",
               formFieldsContainer);

            m_deleteButton = new HtmlGenericControl("button");
            m_deleteButton.ID = "DeleteButton";
            m_deleteButton.InnerText = GetTextFromResources(m_deleteButtonText, "LayersAdmin_Bookmarks_DeleteText", "Delete");
            m_deleteButton.Attributes.Add("class", "adminFloatRight");


            m_updateButton = new HtmlGenericControl("button");
            m_updateButton.ID = "UpdateButton";
            m_updateButton.InnerText = GetTextFromResources(m_updateButtonText, "LayersAdmin_Bookmarks_UpdateText", "Update");
            m_updateButton.Attributes.Add("class", "adminFloatLeft");


            // The buttons go in update first, then delete. Their adminFloatLeft and
            // adminFloatRight classes place them on opposite sides.
            AddFormButtons(m_updateButton, m_deleteButton);
        }

        #endregion

        private string GetExtentJSONArray()
        {
            IDBConfigReader configConnector = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
            DataTable allExtents= configConnector.GetAllExtents();

            List<string> extents = new List<string>();
            foreach (DataRow extent in allExtents.Rows)
            {
                // Invariant formatting writes coordinates with a "." decimal separator, so a value
                // such as 1234.5 stays a valid Javascript number in every culture. The ID and the
                // coordinates are written unquoted, so they must be numeric or null.
                extents.Add(string.Format(NumberFormatInfo.InvariantInfo,
                                    @"{{ extentId:{0},extentName:{1}, minX:{2},minY:{3},maxX:{4},maxY:{5} }}",
                                    extent["ExtentID"],
                                    GetJsonString(EscapeInvalidJavascriptChars(Convert.ToString(extent["Name"]))),
                                    extent["MinX"],
                                    extent["MinY"],
                                    extent["MaxX"],
                                    extent["MaxY"]));
            }
            return string.Join(",", extents.ToArray());
        }
        #endregion

    }
}
