/*
 * Checks ReportIt administration over a throwaway configuration database. Reports are saved with
 * AdminPage.AddUpdateReportIt, and the edit dialog's client script is run in a Jint engine through
 * AdminHost. Removal is checked to be refused while a map's ReportID points at the report. The
 * field mapping's table and column lookups are checked against a PostGIS database. Each test makes
 * a request current with AdminHost.NewRequest before calling AdminPage, and NewReport supplies one
 * report with a single problem type.
 */
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Controls.Admin.Dialogs;
using Talbenor.Web.UI.Controls.Admin.ReportIt;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.More
{
    /// <summary>
    /// ReportIt admin: a report saved through AdminPage is listed by the dialog's
    /// control, removed unless a map uses it; the field mapping lists a connection's tables and columns.
    /// </summary>
    [Collection("Configuration database")]
    public class ReportItJobTests : System.IDisposable
    {
        /// <summary>
        /// Each test instance creates this database; Dispose drops it.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        private static ReportItData NewReport(string name)
        {
            // A reportId of -1 asks for a new report. The save returns the report with its stored
            // id, which the tests check is greater than zero.
            return new ReportItData
            {
                reportId = -1, name = name, sendEmail = true, siteEmail = "site@example.org", emailSubject = "Fault",
                overlayName = "Faults", iconId = -1, connectionStringId = -1,
                problemTypes = new[] { new ProblemTypeData { problemTypeId = -1, text = "Pothole", emailSubject = "Road", contactEmail = "roads@example.org" } }
            };
        }

        [Fact]
        public void SavedReportIsEditedInTheManageDialog()
        {
            m_db.AddMap("reports", true);
            AdminHost.NewRequest();
            ReportItData saved = AdminPage.AddUpdateReportIt(NewReport("Roads"));
            Assert.True(saved.reportId > 0);

            ManageReportItDialog dialog = AdminHost.Load(new ManageReportItDialog { ID = "reports", Mode = ReportItControl.ControlState.Edit });
            // The dialog's AdminControl builds the client object in script. Eval stubs its
            // constructor, so the properties read below are the config the control passed in.
            string script = dialog.AdminControl.GetJSObject();

            // Comparing constructors checks that the edit dialog builds a ManageReports object and
            // not some other client class.
            Assert.Equal("Talbenor.UI.Admin.ReportIt.ManageReports", AdminHost.Eval(script, "Talbenor.UI.Admin.ReportItAdminControl_Edit.constructor === Talbenor.UI.Admin.ReportIt.ManageReports ? 'Talbenor.UI.Admin.ReportIt.ManageReports' : ''"));
            string report = "Talbenor.UI.Admin.ReportItAdminControl_Edit.reportControlsConfig[0]";
            Assert.Equal("Roads|Pothole|roads@example.org", AdminHost.Eval(script,
                report + ".report.name + '|' + " + report + ".report.problemTypes[0].text + '|' + " + report + ".report.problemTypes[0].contactEmail"));
            Assert.Equal("Pothole", AdminHost.Eval(script, report + ".manageProblemTypesConfig.problemTypes[0].text"));
        }

        [Fact]
        public void AddFormHasItsOwnLabels()
        {
            m_db.AddMap("reportlabels", true);
            AdminHost.NewRequest();
            ReportItControl control = AdminHost.Load(new ReportItControl { Mode = ReportItControl.ControlState.Add, ProblemImagePathFieldDropDownListLabel = "Photo" });
            string config = control.GetConfig();

            // A report id of -1 shows that the add form starts from an unsaved report.
            Assert.Equal("-1", AdminHost.Config(config, "cfg.report.reportId"));
            // Only the image path label was set, so the other two labels show their defaults.
            Assert.Equal("Photo|Log Date Field|Add Problem Type", AdminHost.Config(config,
                "cfg.imagePathFieldDropDownListLabel + '|' + cfg.logDateDropDownListLabel + '|' + cfg.manageProblemTypesConfig.addProblemTypeLabel"));
        }

        [Fact]
        public void ReportInUseIsKeptAndNamesItsMaps()
        {
            long mapId = m_db.AddMap("reportuser", true);
            AdminHost.NewRequest();
            ReportItData saved = AdminPage.AddUpdateReportIt(NewReport("InUse"));
            // The map is pointed at the report directly in the database, so RemoveReportIt finds
            // the report in use.
            m_db.Insert("UPDATE Map SET ReportID = @p0 WHERE MapID = @p1", saved.reportId, mapId);

            var refused = AdminPage.RemoveReportIt(saved.reportId);
            Assert.False(refused.Success);
            // A refused removal lists the names of the maps that use the report.
            Assert.Equal(new[] { "reportuser" }, refused.UsedByMaps);

            // Clearing ReportID on every map lets the second removal succeed and leaves no report
            // configurations.
            m_db.Insert("UPDATE Map SET ReportID = NULL");
            Assert.True(AdminPage.RemoveReportIt(saved.reportId).Success);
            Assert.Empty(Talbenor.Configuration.Util.Utilities.GetConfigConnector().GetAllReportItConfigurations());
        }

        [Fact]
        public void FieldMappingListsTablesAndColumnsOfAConnection()
        {
            // The port comes from TALBENOR_PG_PORT and defaults to 5433 when the variable is
            // unset.
            string postGis = "Host=127.0.0.1;Port=" + (System.Environment.GetEnvironmentVariable("TALBENOR_PG_PORT") ?? "5433") + ";Database=webmap_spatial;Username=webmap;Password=webmap";
            int affected = 0;
            // The table is recreated so its columns are exactly kind, x and geom. The geometry
            // column type needs PostGIS in that database.
            new Talbenor.DataAccess.DbDatabase().RunQuery(postGis, "DROP TABLE IF EXISTS reportit_problems; CREATE TABLE reportit_problems (kind text, x double precision, geom geometry(Point, 27700))", null, ref affected, "Npgsql");
            // Registers the connection under the name "reports", which the lookups below pass to
            // AdminPage.
            m_db.Insert("INSERT INTO ConnectionStrings (Name, ConnectionType, ProviderName, ConnectionString) VALUES ('reports', 4, 'Npgsql', @p0)", postGis);
            AdminHost.NewRequest();
            try
            {
                Assert.Contains("reportit_problems", AdminPage.GetTablesForConnection("reports"));
                // The expected columns are in name order, unlike the table's own order of kind, x,
                // geom.
                Assert.Equal(new[] { "geom", "kind", "x" }, AdminPage.GetColumnsForTable("reports", "reportit_problems"));
            }
            finally
            {
                // The drop runs in finally, so a failed assertion does not leave the table behind.
                // The DROP IF EXISTS above covers a run that stopped before this point.
                new Talbenor.DataAccess.DbDatabase().RunQuery(postGis, "DROP TABLE reportit_problems", null, ref affected, "Npgsql");
            }
        }
    }
}
