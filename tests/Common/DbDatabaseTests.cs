/*
 * Covers two data helpers. DbDatabase creates a table and runs a parameterised insert against a
 * SQLite file, and ErrorReporter appends errors to a log file. Each test instance gets its own
 * temp folder path, and Dispose deletes that folder only if it exists. The insert builds its SQL
 * from GetDBParameterString placeholders and matching GetParameter objects, so both must use the
 * same names and provider.
 */
using System;
using System.Data.Common;
using System.IO;
using Talbenor.DataAccess;
using Talbenor.Util;
using Xunit;

namespace Talbenor.Web.UI.Tests.Common
{
    /// <summary>
    /// Problem reports are written through DbDatabase with parameters; errors go to a dated log file.
    /// </summary>
    public class DbDatabaseTests : IDisposable
    {
        // Mono's machine.config registers this invariant; the tests' app.config mapping of
        // System.Data.SQLite is not read once System.Web has replaced the configuration system.
        private const string PROVIDER = "Mono.Data.Sqlite";
        /// <summary>
        /// Not created here, because the error test expects WriteError to create it.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "talbenor-common-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_folder))
            {
                Directory.Delete(m_folder, true);
            }
        }

        [Fact]
        public void ParameterisedInsertWritesTheValues()
        {
            Directory.CreateDirectory(m_folder);
            string connectionString = "Data Source=" + Path.Combine(m_folder, "log.db");
            DbDatabase db = new DbDatabase();
            int affected = 0;
            // The DDL takes no parameters; affected is passed by ref and read again after the
            // insert.
            db.RunQuery(connectionString, "create table problems (ptype text, descr text)", null, ref affected, PROVIDER);

            string sql = string.Format("insert into problems (ptype, descr) values ({0}, {1})",
                db.GetDBParameterString("ptype", PROVIDER), db.GetDBParameterString("descr", PROVIDER));
            // The description holds quotes and SQL text; reading it back unchanged shows it was
            // bound as a value and not spliced into the statement.
            DbParameter[] parameters = new DbParameter[]
            {
                db.GetParameter("ptype", "Pothole", PROVIDER),
                db.GetParameter("descr", "it's deep'); drop table problems; --", PROVIDER)
            };
            db.RunQuery(connectionString, sql, parameters, ref affected, PROVIDER);
            Assert.Equal(1, affected);

            // A separate connection from the same helper reads the row back, independently of
            // RunQuery.
            using (DbConnection connection = db.GetDbConnection(connectionString, PROVIDER))
            {
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = "select ptype || '|' || descr from problems";
                // Joining both columns with '|' lets one scalar check both values.
                Assert.Equal("Pothole|it's deep'); drop table problems; --", command.ExecuteScalar());
            }
        }

        [Fact]
        public void ErrorsAreAppendedToALogFileInANewFolder()
        {
            // The folder does not exist yet; both calls must land in one file, in call order.
            ErrorReporter.WriteError("First", new InvalidOperationException("boom"), m_folder);
            ErrorReporter.WriteError("Second", "plain message", m_folder);

            string[] files = Directory.GetFiles(m_folder);
            Assert.Single(files);
            string log = File.ReadAllText(files[0]);
            Assert.True(log.IndexOf("boom", StringComparison.Ordinal) < log.IndexOf("plain message", StringComparison.Ordinal));
            Assert.Contains("First", log);
            // The log entry carries today's date in yyyy-MM-dd form.
            Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd"), log);
        }
    }
}
