/*
 * Serves the address list cached in session as a downloadable CSV file. ProcessRequest reads the
 * DataSet stored under the "addresses" session key. ExportAddressesToCSV then fills a
 * StringBuilder through a StringWriter. Finally, ProcessRequest sets CSV content headers and
 * writes the builder's text as the response body.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Text;
using System.Configuration;
using Talbenor.Web.UI.Common.Util;
using System.Data;
using Talbenor.Util;

namespace Talbenor.Web.UI.GazetteerControl
{
    /// <summary>
    /// Read-only session access lets the handler read the cached DataSet; a new instance is used
    /// per request since IsReusable is false.
    /// </summary>
    public class ExportAddressesHandler : IHttpHandler, IReadOnlySessionState
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            DataSet addresses = (DataSet)context.Session["addresses"];
            StringBuilder csv = new StringBuilder();
            ExportAddressesToCSV(addresses, csv, context);

            context.Response.AddHeader(@"Content-Type", @"text/csv");
            context.Response.AddHeader(@"Content-Disposition", @"attachment;filename=ExportedAddresses.csv");
            context.Response.Write(csv.ToString());
        }

        private void ExportAddressesToCSV(DataSet addresses, StringBuilder csv, HttpContext context)
        {
            System.IO.StringWriter sw = new System.IO.StringWriter(csv);
            // The row count is capped by the Address.Max.Export.Count setting: with 500 and 120
            // rows, 120 are written; with 500 and 900 rows, only the first 500.
            int max = int.Parse(ConfigurationManager.AppSettings["Address.Max.Export.Count"]);
            max = Math.Min(addresses.Tables[0].Rows.Count, max);
            
            try
            {
                sw.WriteLine("Address,x,y,uprn");               
                for (int i = 0; i < max; i++)
                {
                    DataRow address = addresses.Tables[0].Rows[i];

                    // Columns are read by position: a text address, then x, y and uprn as doubles.
                    // A row of other types throws, the error is logged, and rows already written
                    // stay in the output.
                    string add = (string)address[0];
                    double x = (double)address[1];
                    double y = (double)address[2];
                    double uprn = (double)address[3];

                    sw.WriteLine(@"""{0}"",{1},{2},{3}", add, x, y, uprn);
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.WriteError("exporting addresses", ex, Utilities.GetErrorLogFolder());
            }
            finally
            {
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                    sw.Dispose();
                }
            }
        }
    }
}
