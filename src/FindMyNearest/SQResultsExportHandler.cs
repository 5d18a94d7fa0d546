/*
 * Streams the search results held in session as a downloadable CSV attachment. ProcessRequest
 * reads the object array under "SQResultData" and the query text under "SQResultQuery", then hands
 * both to ExportSQToCSV. ExportSQToCSV reads each result's OverlayName and Attributes, and each
 * attribute's Name and Value, by reflection through GetPropertyValue. It therefore works with any
 * types that expose those property names.
 */
using Talbenor.Util;
using Talbenor.Web.UI.Common.Util;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Handlers;
using System.Web.SessionState;

namespace Talbenor.Web.UI.FindMyNearest
{
    public class SQResultsExportHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        #region Constructors
        public SQResultsExportHandler()
        {
        }
        #endregion

        #region IHttpHandler Members

        public bool IsReusable
        {
            // Returning false tells ASP.NET to use a new handler instance for each request.
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // If there is no result data in session, nothing is written and the response body is
            // empty.
            if (context.Session["SQResultData"] != null)
            {
                object[] sqResult = (object[])context.Session["SQResultData"];
                string esqDetails = (string)context.Session["SQResultQuery"];
                string sqResultCSV = ExportSQToCSV(sqResult, esqDetails, context);

                // An empty CSV writes nothing. The error text from ExportSQToCSV is not empty, so
                // it is still sent as a text/csv attachment.
                if (!String.IsNullOrEmpty(sqResultCSV))
                {
                    context.Response.AddHeader("Content-Type", "text/csv");
                    context.Response.AddHeader("Content-Disposition", "attachment;filename=ExportedSQResults.csv");
                    context.Response.Write(sqResultCSV);
                    TraceHandler th = new TraceHandler();
                }
            }
        }
        #endregion

        #region Private Methods
        
        /// <summary>
        /// When OverlayName differs from the previous item's, a new block starts with a blank line
        /// (except for the first), the quoted overlay name, the quoted query if there is one, and a
        /// header row of Name values. Every item then adds one row of Value cells. Blocks follow
        /// runs in the array, so overlays A, B, A give three blocks.
        /// </summary>
        private string ExportSQToCSV(object[] source, string query, HttpContext context)
        {
            StringBuilder sb = new StringBuilder();
            string overlayName="";
            if (source != null && source.Length > 0)
            {
                try
                {
                    for (int i = 0; i < source.Length; i++)
                    {
                        int j = 1;
                        string currentOverlayName = GetPropertyValue(source[i], "OverlayName") as string;
                        
                        // overlayName starts as "", so a first item whose OverlayName is "" gets
                        // no block header.
                        if (overlayName != currentOverlayName)
                        {
                            overlayName = currentOverlayName;
                            if (i > 0)
                                sb.Append("\r\n");
                            sb.AppendFormat("\"{0}\"\r\n", overlayName);
                            if (!string.IsNullOrEmpty(query))
                                sb.AppendFormat("\"{0}\"\r\n", query);

                            object[] attributeTitles = GetPropertyValue(source[i], "Attributes") as object[];
                            j = 1;
                            if (attributeTitles != null && attributeTitles.Length > 0)
                            {
                                for (int app = 0; app < attributeTitles.Length; app++)
                                {
                                    // j runs one ahead of app, so every cell but the last ends
                                    // with a comma and the last ends the line. Three attributes
                                    // give "x","y","z" followed by CRLF.
                                    if (j < attributeTitles.Length)
                                        sb.AppendFormat("\"{0}\",", GetPropertyValue(attributeTitles[app], "Name"));
                                    else
                                        sb.AppendFormat("\"{0}\"\r\n", GetPropertyValue(attributeTitles[app], "Name"));
                                    j++;
                                }
                            }
                        }
                        object r = source[i];
                        object[] attributes = GetPropertyValue(source[i], "Attributes") as object[];
                        j = 1;
                        if (attributes != null && attributes.Length > 0)
                        {
                            for (int app = 0; app < attributes.Length; app++)
                            {
                                if (j < attributes.Length)
                                    sb.AppendFormat("\"{0}\",", GetPropertyValue(attributes[app], "Value"));
                                else
                                    sb.AppendFormat("\"{0}\"\r\n", GetPropertyValue(attributes[app], "Value"));
                                j++;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // All CSV built so far is dropped and replaced by the error message, while the
                    // details go to the error log.
                    sb.Clear();
                    sb.Append("An error occured");
                    ErrorReporter.WriteError("ExportSQToCSV", ex.ToString(), Utilities.GetErrorLogFolder());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns null when the object has no public property of that name. AppendFormat then
        /// writes a null value as an empty cell.
        /// </summary>
        private object GetPropertyValue(object src, string propertyName)
        {
            Type t = src.GetType();
            object propertyValue = null;
            if (t != null)
            {
                PropertyInfo pInfo = t.GetProperty(propertyName);
                if (pInfo != null)
                    propertyValue = pInfo.GetValue(src, null);
            }
            return propertyValue;
        }

        #endregion
    }
}
