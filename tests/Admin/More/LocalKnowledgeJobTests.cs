/*
 * Saves Local Knowledge entries and notice boards through AdminPage's static page methods, then
 * reads them back from the JavaScript config that admin dialogs and controls render, evaluated
 * through AdminHost. Each test adds its own default map and calls AdminHost.NewRequest before
 * loading any control. Rows that an editor needs but no page method here creates, such as
 * templates and icons, are inserted straight into the database.
 */
using System;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Controls.Admin.Dialogs;
using Talbenor.Web.UI.Controls.Admin.LocalKnowledge;
using Talbenor.Web.UI.Controls.Admin.NoticeBoard;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.More
{
    /// <summary>
    /// Local Knowledge entries and the notice boards built on them, saved through
    /// AdminPage and shown again by the admin dialogs' controls.
    /// </summary>
    [Collection("Configuration database")]
    public class LocalKnowledgeJobTests : System.IDisposable
    {
        /// <summary>
        /// A new database for each test instance; Dispose removes its temp folder.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        [Fact]
        public void EntryAddedWithLayerTemplatesIsEditedInTheManageDialog()
        {
            m_db.AddMap("lk", true);
            // Insert returns the new rowid, which becomes the template id passed to the page
            // method below.
            int template = (int)m_db.Insert("INSERT INTO Templates (TemplateName, TemplateHtml) VALUES ('Full', '<p/>')");
            int icon = (int)m_db.Insert("INSERT INTO Icons (Name, IconFile) VALUES ('pin', 'images/pin.png')");
            AdminHost.NewRequest();
            AddLocalKnowledgeDialog add = AdminHost.Load(new AddLocalKnowledgeDialog());
            // A new entry renders addState true and id -1, with the stored template and icon
            // offered for selection.
            Assert.Equal("true|-1|Full|pin", AdminHost.Config(AdminHost.Child<LocalKnowledgeControl>(add).GetConfig(),
                "cfg.addState + '|' + cfg.localKnowledgeId + '|' + cfg.templates[0].TemplateName + '|' + cfg.manageLayerTemplatesConfig.icons[0].name"));

            // Id -1 means add. The same template serves as full, summary and nothing-found
            // template, and the one layer template, also -1, is created with the entry.
            var saved = AdminHost.Wire(AdminPage.AddUpdateLocalKnowledge(-1, "Schools", @"c:\data\schools.swd", template, template, template,
                new[] { new LayerTemplateData { layerTemplateId = -1, overlayName = "Schools", fullTemplateId = template, summaryTemplateId = template, nothingFoundTemplateId = template, iconId = icon } }));
            // localKid holds the id of the new entry; the manage dialog must render this id.
            int id = (int)saved["localKid"];
            Assert.Single((System.Collections.ArrayList)saved["layerTemplates"]);

            ManageLocalKnowledgeDialog manage = AdminHost.Load(new ManageLocalKnowledgeDialog());
            string script = AdminHost.Child<ManageLocalKnowledgeControl>(manage).GetJSObject();
            // Index 0 is used because this entry is the only one in the database.
            string entry = "Talbenor.UI.Admin.LocalKnowledge.ManageLocalKnowledgeControl.localKnowledgeControlsConfig[0]";
            Assert.Equal(id + @"|Schools|c:\data\schools.swd|Schools|" + icon, AdminHost.Eval(script,
                entry + ".localKnowledgeId + '|' + " + entry + ".nameValue + '|' + " + entry + ".swdPathValue + '|' + "
                + entry + ".manageLayerTemplatesConfig.layerTemplates[0].overlayName + '|' + " + entry + ".manageLayerTemplatesConfig.layerTemplates[0].iconId"));
        }

        [Fact]
        public void SetTextsDoNotReplaceTheInUseAndRemoveTexts()
        {
            m_db.AddMap("lktexts", true);
            AdminHost.NewRequest();
            LocalKnowledgeControl control = AdminHost.Load(new LocalKnowledgeControl { LocalKnowledgeId = -1, AddButtonText = "New", IconLabel = "Symbol" });
            // AddButtonText and IconLabel are set, but only the icon label shows up in the output;
            // the in-use and remove texts keep their own values.
            Assert.Equal("This Local Knowledge entry is in use.|Remove|Symbol", AdminHost.Config(control.GetConfig(),
                "cfg.inUseText + '|' + cfg.manageLayerTemplatesConfig.removeButtonLabelText + '|' + cfg.manageLayerTemplatesConfig.iconLabelText"));
        }

        [Fact]
        public void EntryUsedByAMapIsReportedInUseUntilRemoved()
        {
            long mapId = m_db.AddMap("lkuser", true);
            AdminHost.NewRequest();
            var saved = AdminHost.Wire(AdminPage.AddUpdateLocalKnowledge(-1, "Parks", "parks.swd", -1, -1, -1, new LayerTemplateData[0]));
            int id = (int)saved["localKid"];
            // The map is linked to the entry directly in the database, since no page method here
            // does it.
            m_db.Insert("UPDATE Map SET LocalKnowledgeID = @p0 WHERE MapID = @p1", id, mapId);
            Assert.True(AdminPage.CheckIfLocalKnowledgeIsInUse(id));

            // This clears the link on every map, which leaves the entry unused.
            m_db.Insert("UPDATE Map SET LocalKnowledgeID = NULL");
            Assert.False(AdminPage.CheckIfLocalKnowledgeIsInUse(id));
            // Removal succeeds once no map uses the entry.
            Assert.True(AdminPage.RemoveLocalKnowledge(id));
            // No Local Knowledge rows remain after the removal.
            Assert.Empty(Talbenor.Configuration.Util.Utilities.GetConfigConnector().GetLocalKnowledgeData());
        }

        [Fact]
        public void NoticeBoardIsBuiltColumnNoticeLayerAndShownInItsDialog()
        {
            m_db.AddMap("boards", true);
            AdminHost.NewRequest();
            int lk = (int)AdminHost.Wire(AdminPage.AddUpdateLocalKnowledge(-1, "Town", "town.swd", -1, -1, -1, new LayerTemplateData[0]))["localKid"];
            NoticeBoardData board = AdminPage.AddUpdateNoticeBoard(new NoticeBoardData { NoticeBoardID = -1, Name = "Town board", LocalKnowledgeID = lk, EpsgCode = 27700 });
            // A second board under a name already taken is not stored, and the page method says so.
            Assert.ThrowsAny<Exception>(() => AdminPage.AddUpdateNoticeBoard(new NoticeBoardData { NoticeBoardID = -1, Name = "Town board", EpsgCode = 27700 }));
            // Each level is created under the id the level above returned: column under board,
            // notice under column, layer under notice.
            NoticeBoardColumnData column = AdminPage.AddUpdateNoticeBoardColumn(new NoticeBoardColumnData { NoticeBoardColumnID = -1, NoticeBoardID = board.NoticeBoardID });
            NoticeBoardNoticeData notice = AdminPage.AddUpdateNoticeBoardNotice(new NoticeBoardNoticeData { NoticeBoardNoticeID = -1, NoticeBoardColumnID = column.NoticeBoardColumnID, Title = "Bins", TemplateId = -1 });
            NoticeBoardLayerData layer = AdminPage.AddUpdateNoticeBoardLayer(new NoticeBoardLayerData { NoticeBoardLayerID = -1, NoticeBoardNoticeID = notice.NoticeBoardNoticeID, OverlayName = "Bins", Radius = 500, MaxResults = 3 });
            Assert.True(layer.NoticeBoardLayerID > 0);

            NoticeBoardDialog dialog = AdminHost.Load(new NoticeBoardDialog());
            string config = AdminHost.Child<NoticeBoardAdminControl>(dialog).GetConfig();
            // The rendered config nests notices and layers under columns, and lists the Local
            // Knowledge entries a board can use.
            Assert.Equal("Town board|Bins|Bins|500|Town", AdminHost.Config(config,
                "cfg.noticeBoards[0].Name + '|' + cfg.noticeBoards[0].Columns[0].Notices[0].Title + '|' + cfg.noticeBoards[0].Columns[0].Notices[0].Layers[0].OverlayName + '|'"
                + " + cfg.noticeBoards[0].Columns[0].Notices[0].Layers[0].Radius + '|' + cfg.noticeBoardUIConfig.localKnowledge[0].Name"));

            // Parts are removed from the layer upward, the reverse of the order they were built,
            // and each removal reports true.
            Assert.True(AdminPage.RemoveNoticeBoardLayer(layer.NoticeBoardLayerID));
            Assert.True(AdminPage.RemoveNoticeBoardNotice(notice.NoticeBoardNoticeID));
            Assert.True(AdminPage.RemoveNoticeBoardColumn(column.NoticeBoardColumnID));
            Assert.True(AdminPage.RemoveNoticeBoard(board.NoticeBoardID));
            // A freshly loaded dialog renders no boards at all.
            Assert.Equal("0", AdminHost.Config(AdminHost.Child<NoticeBoardAdminControl>(AdminHost.Load(new NoticeBoardDialog())).GetConfig(), "cfg.noticeBoards.length"));
        }
    }
}
