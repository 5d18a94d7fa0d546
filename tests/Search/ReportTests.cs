/*
 * Each test adds a connection, a report and a single problem type to the configuration database.
 * It then runs two page requests that share one session. The first request calls GetProblems at
 * Load to fill a list, and the second sends the report callback, which answers from the problems
 * kept in session. Checks cover the list, the script answer, the mail file and the row logged in
 * PostGIS, and the test then deletes that row. ResetReports runs both in the constructor and in
 * Dispose, so report settings do not carry over between tests.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Talbenor.DataAccess;
using Talbenor.Web.UI.Reporting;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Map;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// Report it: the page request fills the problem types from the report configuration, then the report callback
    /// logs the problem with its point into the PostGIS logging table (TALBENOR_PG_PORT, default 5433) and e-mails
    /// the problem's contact through the SMTP sink (tests/app.config mailSettings; messages in
    /// TALBENOR_MAIL_DIR, default /tmp/talbenor-services/mail).
    /// </summary>
    [Collection("Configuration database")]
    public sealed class ReportTests : IDisposable
    {
        /// <summary>
        /// The logging database is stored in the configuration as the connection 'logging', and the
        /// test also queries it directly.
        /// </summary>
        private static readonly string Logging = "Host=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("TALBENOR_PG_PORT") ?? "5433") +
            ";Database=webmap_logging;Username=webmap;Password=webmap";

        private static readonly string MailFolder = Environment.GetEnvironmentVariable("TALBENOR_MAIL_DIR") ?? "/tmp/talbenor-services/mail";

        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public ReportTests()
        {
            Talbenor.Configuration.ConfigurationManager.ResetReports();
        }

        public void Dispose()
        {
            m_db.Dispose();
            Talbenor.Configuration.ConfigurationManager.ResetReports();
        }

        private long AddReport(bool writeToDb)
        {
            // The new connection's ID becomes the report's ConnectionStringID.
            long connection = m_db.Insert("INSERT INTO ConnectionStrings (Name, ConnectionType, ProviderName, ConnectionString) VALUES ('logging', 4, 'Npgsql', @p0)", Logging);
            // The field settings map report fields onto columns of problem_reports, and writeToDb
            // switches the database write on or off.
            long report = m_db.Insert("INSERT INTO ReportIt (Name, SendEmail, SiteEmail, EmailSubject, WriteToDB, ConnectionStringID, TableName, ProblemTypeField, " +
                "ProblemDescriptionField, ProblemSenderEmailField, ProblemLocationXField, ProblemLocationYField, ProblemLocationGeometryField) VALUES ('default', 1, " +
                "'webmap@example.org', 'Reported', @p0, @p1, 'problem_reports', 'problem_type', 'description', 'sender_email', 'location_x', 'location_y', 'geom')",
                writeToDb ? 1 : 0, connection);
            // Returns the problem type's ID, which is both the list value and the first callback
            // parameter. Its EmailSubject is NULL, so the mail subject "Reported" comes from the
            // report.
            return m_db.Insert("INSERT INTO ReportItProblemTypes (ReportID, Text, ContactEmail, EmailSubject) VALUES (@p0, 'Roads', 'roads@example.org', NULL)", report);
        }

        /// <summary>Runs a page request holding the report control, after <paramref name="onLoad"/> at Load.</summary>
        private static string Run(ReportControl report, string query, HttpSessionStateContainer session, Action onLoad = null)
        {
            var page = new Page();
            page.Controls.Add(report);
            if (onLoad != null)
                page.Load += (s, e) => onLoad();
            var request = new Requests("Map.aspx", query, true, session);
            page.ProcessRequest(request.Context);
            request.Context.Response.Flush();
            return request.Body.ToString();
        }

        /// <summary>
        /// The page request runs GetProblems (what the licensed branch runs to fill the problem list), and the
        /// callback then answers from the problems it kept in session.
        /// </summary>
        private static string Report(string[] parameters, out DropDownList types)
        {
            HttpSessionStateContainer session = Requests.NewSession();
            var list = new DropDownList();
            var first = new ReportControl { ID = "RPT", SuccesssMessage = "Thanks" };
            // GetProblems is non-public and is called by reflection with the list it fills.
            Run(first, "", session, () => typeof(ReportControl).GetMethod("GetProblems", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(first, new object[] { list }));
            types = list;
            // A fresh control with the same ID gives the callback the client ID
            // RPT_ReportCallback.
            var report = new ReportControl { ID = "RPT", SuccesssMessage = "Thanks" };
            CallbackRequestTests.Join(report, "ReportCallback", "ReportSubmitCallback_CallBack");
            return Run(report, CallbackRequestTests.Query("RPT_ReportCallback", parameters), session);
        }

        private static string Mail(string text)
        {
            // Single picks the one mail that holds the text, and throws if no mail or more than
            // one mail holds it.
            return Directory.GetFiles(MailFolder).Select(File.ReadAllText).Single(m => m.Contains(text));
        }

        /// <summary>The browser sends its numbers with a decimal point, whatever the server's culture.</summary>
        [Theory]
        [InlineData("en-GB")]
        [InlineData("de-DE")]
        public void ReportIsLoggedWithItsPointAndMailedToTheProblemsContact(string serverCulture)
        {
            long roads = AddReport(true);
            // The GUID makes the description unique, so the mail lookup and the database query
            // find only this run's report.
            string description = "Pothole " + Guid.NewGuid().ToString("N");
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so the callback must still read "430100.5" with
            // its point. The culture is restored in the finally block.
            CultureInfo.CurrentCulture = new CultureInfo(serverCulture);
            string answer;
            DropDownList types;
            try
            {
                // The checks below show that 430100.5 and 290200 become the point, 5000 becomes
                // the scale in the mail link, and 27700 becomes the geometry's SRID.
                answer = Report(new[] { roads.ToString(), description, "someone@example.org", "430100.5", "290200", "3", "5000", "27700" }, out types);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // The list holds the -1 entry first and then the single problem type.
            Assert.Equal(new[] { "-1", roads.ToString() }, types.Items.Cast<ListItem>().Select(i => i.Value));
            Assert.Contains("window['RPT'].reset();alert('Thanks');", answer);
            string mail = Mail(description);
            Assert.Contains("X-Receiver: roads@example.org", mail);
            Assert.Contains("Subject: Reported", mail);
            // The link's ampersands appear as &amp;, the form they take in the HTML mail.
            Assert.Contains("?x=430100.5&amp;y=290200&amp;scale=5000&amp;marklocation=true", mail);
            var db = new DbDatabase();
            using (DbConnection connection = db.GetDbConnection(Logging, "Npgsql"))
            {
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = "SELECT problem_type || ' ' || sender_email || ' ' || ST_AsText(geom) || ' ' || ST_SRID(geom) FROM problem_reports WHERE description = :d";
                command.Parameters.Add(db.GetParameter("d", description, "Npgsql"));
                Assert.Equal("Roads someone@example.org POINT(430100.5 290200) 27700", command.ExecuteScalar());
                // The row is deleted so later runs start without it; deleting by the unique
                // description touches only this run's row.
                command.CommandText = "DELETE FROM problem_reports WHERE description = :d";
                command.ExecuteNonQuery();
            }
        }
    }
}
