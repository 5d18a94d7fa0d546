/*
 * Tests a saved connection setting by actually contacting it: database providers are opened
 * through the inherited GetDbConnection, while a provider named 'web service' in any case is
 * probed with an HTTP request to its DataSource. Failures of either kind are logged through
 * ErrorReporter and returned as false instead of being thrown.
 */
namespace Talbenor.Web.UI.Controls.Admin.DatabaseConnections
{
    using System;
    using System.IO;
    using System.Data.Common;
    using System.Net;
    using Talbenor.Configuration.ConnectionStrings;
    using Talbenor.DataAccess;
    using Talbenor.Util;
    using Talbenor.Web.UI.Common.Util;

    /// <summary>
    /// Class for testing if a {@link Talbenor.Configuration.ConnectionStrings.DBConnectionBase DBConnectionBase} is valid.
    /// </summary>
    public class ConnectionTester : DbDatabase
    {
        /// <summary>
        /// Attempts to create a connection to credentials specified in the database connection setting.
        /// </summary>
        /// <param name="conn">The database connection to test.</param>
        /// <returns>True if the connection was successful, otherwise false.</returns>
        public bool TestConection(DBConnectionBase conn)
        {
            bool result = true;

            // ToLower makes the match case-insensitive, so 'Web Service' and 'WEB SERVICE' both
            // take the HTTP branch.
            if (conn.ProviderName.ToLower() != "web service")
            {
                DbConnection connection = null;

                try
                {
                    connection = base.GetDbConnection(conn.ConnectionString,  conn.ProviderName);
                    // Success means only that Open returned without an exception; no query is run.
                    connection.Open();
                }
                catch(Exception ex)
                {
                    ErrorReporter.WriteError("TestConnection", ex, Utilities.GetErrorLogFolder());
                    result = false;
                }
                finally
                {
                    // Null when GetDbConnection threw, in which case there is nothing to close.
                    if (connection != null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
            }
            else
            {
                WebServiceConnection wsConn = conn as WebServiceConnection;
                try
                {
                    var wsRequest = WebRequest.Create(wsConn.DataSource) as HttpWebRequest;
                    // Credentials are attached only when both user ID and password are non-empty;
                    // with either missing the request is sent without credentials.
                    if (!String.IsNullOrEmpty(wsConn.UserID) && !String.IsNullOrEmpty(wsConn.Password))
                    {
                        wsRequest.Credentials = new NetworkCredential(wsConn.UserID, wsConn.Password);
                    }
                    using (var wsResp = (HttpWebResponse)(wsRequest.GetResponse()))
                    {
                        // Only status 200 counts as success; a 204 reply, for example, returns
                        // false, while error statuses such as 401 make GetResponse throw and end
                        // up in the catch.
                        result =  wsResp.StatusCode == HttpStatusCode.OK;
                    }
                }
                catch (Exception ex)
                {
                    ErrorReporter.WriteError("TestConnection", ex, Utilities.GetErrorLogFolder());
                    result = false;
                }
            }
            return result;
        }
    }
}
