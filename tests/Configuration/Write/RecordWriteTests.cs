/*
 * Writes report-it settings, templates, local knowledge with its layer templates, and notice
 * boards through the write connector, then reads them back through the read connector. Each save
 * returns the record with its new ids filled in. Later calls pass those ids back to update the
 * same rows or to attach child rows. The tests also check what removal does to dependent records:
 * a report is refused while a map still uses it, a removed template leaves its users with -1, and
 * a notice board's child rows are deleted with it.
 */
using System;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;
using Xunit;

namespace Talbenor.Web.UI.Tests.Configuration.Write
{
    /// <summary>
    /// Report-it, local knowledge, templates and notice boards as AdminPage writes them, read back
    /// through the read side.
    /// </summary>
    [Collection("Configuration database")]
    public class RecordWriteTests : IDisposable
    {
        private readonly ConfigDatabase m_db = new ConfigDatabase();
        private readonly IDBConfigWriter m_writer;
        private readonly IDBConfigReader m_reader;

        /// <summary>
        /// Each test gets a fresh database holding one default map, "main", that a report can be
        /// linked to.
        /// </summary>
        public RecordWriteTests()
        {
            m_db.AddMap("main", true);
            m_writer = Utilities.GetWriterConfigConnector();
            m_reader = Utilities.GetConfigConnector();
        }

        public void Dispose()
        {
            m_db.Dispose();
        }

        [Fact]
        public void AReportKeepsItsProblemTypesInStepWithTheLastSave()
        {
            var report = m_writer.AddUpdateReportIt(new ReportItData
            {
                name = "Potholes",
                sendEmail = true,
                siteEmail = "roads@127.0.0.1",
                problemTypes = new[] { new ProblemTypeData { text = "Pothole" }, new ProblemTypeData { text = "Kerb" } }
            });
            Assert.True(report.reportId > 0);
            // The returned report carries ids for both problem types; the id of the second,
            // "Kerb", is kept for the update below.
            int kept = report.problemTypes[1].problemTypeId;

            report.name = "Roads";
            // Saving only the kept problem type under a new text must drop "Pothole" and rename
            // "Kerb" in place, keeping its id.
            report.problemTypes = new[] { new ProblemTypeData { problemTypeId = kept, text = "Broken kerb" } };
            m_writer.AddUpdateReportIt(report);

            var stored = m_reader.GetAllReportItConfigurations().Single();
            Assert.Equal("Roads", stored.name);
            Assert.True(stored.sendEmail);
            Assert.Equal(new[] { kept }, stored.problemTypes.Select(p => p.problemTypeId));
            Assert.Equal("Broken kerb", stored.problemTypes[0].text);
        }

        [Fact]
        public void AReportAMapUsesIsNotRemoved()
        {
            int reportId = m_writer.AddUpdateReportIt(new ReportItData { name = "Potholes" }).reportId;
            // Linking the report to main puts it in use.
            m_db.Insert("UPDATE Map SET ReportID = @p0 WHERE MapName = 'main'", reportId);

            // Removal is refused with the names of the maps using the report, and the report stays
            // stored.
            var refused = Assert.Throws<ReportInUseException>(() => m_writer.RemoveReportIt(reportId));
            Assert.Equal(new[] { "main" }, refused.UsedByMaps);
            Assert.Single(m_reader.GetAllReportItConfigurations());

            // Once no map refers to the report, removing it succeeds.
            m_db.Insert("UPDATE Map SET ReportID = NULL");
            Assert.True(m_writer.RemoveReportIt(reportId));
            Assert.Empty(m_reader.GetAllReportItConfigurations());
        }

        [Fact]
        public void LocalKnowledgeKeepsItsLayerTemplatesAndRemovingATemplateLeavesItsUsersWithout()
        {
            int summary = m_writer.AddUpdateTemplate(new TemplateData { TemplateName = "Summary", TemplateHtml = "<b>{name}</b>" }).TemplateId;
            int full = m_writer.AddUpdateTemplate(new TemplateData { TemplateName = "Full", TemplateHtml = "<p/>" }).TemplateId;
            var layers = new[]
            {
                new LayerTemplateData { overlayName = "Schools", summaryTemplateId = summary, fullTemplateId = full, iconId = -1, nothingFoundTemplateId = -1 },
                new LayerTemplateData { overlayName = "Parks", summaryTemplateId = summary, fullTemplateId = -1, iconId = -1, nothingFoundTemplateId = -1 }
            };
            // -1 creates the record and returns its id; -1 icon and template ids mean none.
            int id = m_writer.AddUpdateLocalKnowledge(-1, "Near me", "maps/town.swd", -1, full, summary, layers);
            var schools = m_reader.GetLocalKnowledgeLayerTemplates(id).Single(t => t.overlayName == "Schools");

            schools.overlayName = "Primary schools";
            // Saving with the id updates the same record; passing only the schools entry drops
            // Parks, while the kept entry keeps its id under its new name.
            Assert.Equal(id, m_writer.AddUpdateLocalKnowledge(id, "Near me", "maps/town.swd", -1, full, summary, new[] { schools }));
            var stored = m_reader.GetLocalKnowledgeLayerTemplates(id).Single();
            Assert.Equal(schools.layerTemplateId, stored.layerTemplateId);
            Assert.Equal("Primary schools", stored.overlayName);

            // full is still the record's full template and the schools entry's, yet removing it
            // succeeds, and the record's FullTemplateId then reads -1.
            Assert.True(m_writer.RemoveTemplate(full));
            Assert.Equal(new[] { "Summary" }, m_reader.GetAllTemplates().Select(t => t.TemplateName));
            Assert.Equal(-1, m_reader.GetLocalKnowledgeData().Single().FullTemplateId);

            Assert.True(m_writer.RemoveLocalKnowledge(id));
            Assert.Empty(m_reader.GetLocalKnowledgeData());
        }

        [Fact]
        public void ANoticeBoardIsBuiltFromColumnsNoticesAndLayersAndRemovedWithThem()
        {
            // Each level is created with -1 or no id of its own and takes its parent's id from the
            // record the previous call returned.
            var board = m_writer.AddUpdateNoticeBoard(new NoticeBoardData { NoticeBoardID = -1, Name = "Planning", EpsgCode = 27700 });
            var column = m_writer.AddUpdateNoticeBoardColumn(new NoticeBoardColumnData { NoticeBoardID = board.NoticeBoardID, ColumnOrder = 1 });
            var notice = m_writer.AddUpdateNoticeBoardNotice(new NoticeBoardNoticeData { NoticeBoardColumnID = column.NoticeBoardColumnID, Title = "Applications", TemplateId = -1 });
            var layer = m_writer.AddUpdateNoticeBoardLayer(new NoticeBoardLayerData { NoticeBoardNoticeID = notice.NoticeBoardNoticeID, OverlayName = "Applications", Radius = 500, MaxResults = 10 });

            notice.Title = "New applications";
            // Saving the notice with its own id updates it rather than adding a second notice.
            m_writer.AddUpdateNoticeBoardNotice(notice);

            var stored = m_reader.GetNoticeBoardData().Single();
            Assert.Equal("Planning", stored.Name);
            var storedNotice = stored.Columns.Single().Notices.Single();
            Assert.Equal("New applications", storedNotice.Title);
            Assert.Equal(500, storedNotice.Layers.Single().Radius);
            Assert.Equal(layer.NoticeBoardLayerID, storedNotice.Layers.Single().NoticeBoardLayerID);

            Assert.True(m_writer.RemoveNoticeBoardLayer(layer.NoticeBoardLayerID));
            // Removing the board deletes its columns and notices with it, so the later column
            // removal finds nothing and returns false.
            Assert.True(m_writer.RemoveNoticeBoard(board.NoticeBoardID));
            Assert.Empty(m_reader.GetNoticeBoardData());
            Assert.Equal(0, WriteDb.Count("SELECT COUNT(*) FROM NoticeBoardNotices"));
            Assert.False(m_writer.RemoveNoticeBoardColumn(column.NoticeBoardColumnID));
        }
    }
}
