/*
 * Serializable result record holding a report id, a success flag and a string array.
 */
using System;

namespace Talbenor.Web.UI.Controls.Admin.Types
{
    [Serializable]
    public class RemoveReportResponse
    {
        public int ReportId { get; set; }
        public string[] UsedByMaps { get; set; }
        public bool Success { get; set; }

    }

}
