using System;
using System.Data.Common;
using Talbenor.Configuration.Reporting;
using Talbenor.DataAccess;
using Talbenor.Web.UI.Reporting;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// A reported problem is logged with its point into the PostGIS logging table the CI starts
    /// (TALBENOR_PG_PORT, default 5433, database webmap_logging).
    /// </summary>
    public class ReportLoggerTests
    {
        private static readonly string Logging = "Host=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("TALBENOR_PG_PORT") ?? "5433") +
            ";Database=webmap_logging;Username=webmap;Password=webmap";

        [Fact]
        public void ProblemIsLoggedWithItsPoint()
        {
            string description = "Pothole " + Guid.NewGuid().ToString("N");
            var details = new ProblemLoggingDBDetails
            {
                ProvideName = "Npgsql", ConnectionString = Logging, TableName = "problem_reports",
                ProblemTypeField = "problem_type", ProblemDescriptionField = "description", ProblemLocationXField = "location_x",
                ProblemLocationYField = "location_y", problemSenderEmailField = "sender_email", ProblemLocationGeometryField = "geom"
            };
            var problem = new Problem { ProblemType = "Roads", Description = description, LocationX = 430100.5, LocationY = 290200 };

            new ReportLogger().LogProblem(problem, details, "someone@example.org", 27700);

            var db = new DbDatabase();
            using (DbConnection connection = db.GetDbConnection(Logging, "Npgsql"))
            {
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = "SELECT problem_type || ' ' || sender_email || ' ' || ST_AsText(geom) || ' ' || ST_SRID(geom) FROM problem_reports WHERE description = :d";
                command.Parameters.Add(db.GetParameter("d", description, "Npgsql"));
                Assert.Equal("Roads someone@example.org POINT(430100.5 290200) 27700", command.ExecuteScalar());
                command.CommandText = "DELETE FROM problem_reports WHERE description = :d";
                command.ExecuteNonQuery();
            }
        }
    }
}
