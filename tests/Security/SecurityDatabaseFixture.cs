/*
 * Builds a fresh SQLite database in a temp folder by running the repository's security schema
 * script over it. It hands out requests whose OWIN context has the user and role managers
 * registered over that database. xUnit shares one instance across the tests of each class that
 * asks for it, so rows written by one test stay visible to the others. Dispose clears
 * HttpContext.Current and the connection pools, then deletes the folder.
 */
using System;
using System.IO;
using System.Web;
using Mono.Data.Sqlite;
using Talbenor.Web.Security.ClaimsAware;

namespace Talbenor.Web.UI.Tests.Security
{
    /// <summary>
    /// A configuration database made from the shipped security schema in a temp folder, and a
    /// request whose OWIN context holds the managers over it, as IdentityOwinModule sets it up.
    /// </summary>
    public sealed class SecurityDatabaseFixture : IDisposable
    {
        private readonly string m_folder;

        public SecurityDatabaseFixture()
        {
            m_folder = Path.Combine(Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_folder);
            // UploadHandlerTests also reads this connection string when it registers managers for
            // its own requests.
            ConnectionString = "Data Source=" + Path.Combine(m_folder, "webMapLayersConfig.db");

            using (var connection = new SqliteConnection(ConnectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // The whole script runs as one command text, so all its statements execute in
                    // a single ExecuteNonQuery call.
                    command.CommandText = File.ReadAllText(FindRepoFile("site/App_Data/webMapLayersSecurity.sql"));
                    command.ExecuteNonQuery();
                }
            }
        }

        public string ConnectionString { get; private set; }

        /// <summary>
        /// A new request (and HttpContext.Current) with the managers registered.
        /// </summary>
        public HttpContext NewRequest()
        {
            var context = new HttpContext(new HttpRequest("", "http://localhost/Admin.aspx", ""), new HttpResponse(new StringWriter()));
            // HttpContext.Current is set so that code reaching the context statically sees this
            // request.
            HttpContext.Current = context;
            IdentityOwinModule.Register(context, ConnectionString, AuthenticationType.ClaimsAware);
            return context;
        }

        public static string FindRepoFile(string relative)
        {
            // This walks up from the test output folder through each parent until the relative
            // path exists. It throws FileNotFoundException once past the root.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, relative);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            throw new FileNotFoundException(relative);
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            // Pooled connections are released so the database file can be deleted with the folder.
            SqliteConnection.ClearAllPools();
            Directory.Delete(m_folder, true);
        }
    }
}
