using System;
using System.Web;
using System.Web.SessionState;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// search results datatable to csv handler
    /// takes a datatables table as input and writes out a csv file for download
    /// </summary>
    public class SearchByAreaDataToCSVHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public bool IsReusable
        {
            // A new handler instance is created for each request.
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            //get the csv string.
            string csvString = context.Request.Form["csv"];
            // The attachment header makes the browser download the posted text as a file named
            // ExportedSQResults.csv. The content is written back exactly as posted, and a missing
            // "csv" field gives an empty file.
            context.Response.AddHeader("Content-Type", "text/csv");
            context.Response.AddHeader("Content-Disposition", "attachment;filename=ExportedSQResults.csv");
            context.Response.Write(csvString);
        }
    }
}
