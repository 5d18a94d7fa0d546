using System;
using System.Collections.Generic;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A stored report-it configuration: what problems users can report on a map and where the
    /// reports go (e-mail, a database table).
    /// </summary>
    [Serializable]
    public partial class ReportItData
    {
        /// <summary>Creates a configuration with no problem types.</summary>
        public ReportItData()
        {
            problemTypes = new ProblemTypeData[0];
            iconId = -1;
            connectionStringId = -1;
        }

        /// <summary>The configuration's id; 0 or less for a new one.</summary>
        public int reportId { get; set; }

        /// <summary>The configuration's name.</summary>
        public string name { get; set; }

        /// <summary>Whether reports are e-mailed.</summary>
        public bool sendEmail { get; set; }

        /// <summary>Whether reports are written to the database.</summary>
        public bool writeToDB { get; set; }

        /// <summary>The site's sender address.</summary>
        public string siteEmail { get; set; }

        /// <summary>Default e-mail subject.</summary>
        public string emailSubject { get; set; }

        /// <summary>The layer reports are shown on.</summary>
        public string overlayName { get; set; }

        /// <summary>Icon of reported locations; -1 for none.</summary>
        public int iconId { get; set; }

        /// <summary>Connection the reports are written through; -1 for none.</summary>
        public int connectionStringId { get; set; }

        /// <summary>Table reports are written to.</summary>
        public string tableName { get; set; }

        /// <summary>Column of the problem type.</summary>
        public string problemTypeField { get; set; }

        /// <summary>Column of the description.</summary>
        public string problemDescriptionField { get; set; }

        /// <summary>Column of the location x.</summary>
        public string problemLocationXField { get; set; }

        /// <summary>Column of the location y.</summary>
        public string problemLocationYField { get; set; }

        /// <summary>Column of the sender's e-mail.</summary>
        public string problemSenderEmailField { get; set; }

        /// <summary>Column of the location geometry.</summary>
        public string problemLocationGeometryField { get; set; }

        /// <summary>Column of the image path.</summary>
        public string problemImagePathField { get; set; }

        /// <summary>The problems users can choose.</summary>
        public ProblemTypeData[] problemTypes { get; set; }
    }

    /// <summary>
    /// A problem type of a report-it configuration.
    /// </summary>
    [Serializable]
    public partial class ProblemTypeData
    {
        /// <summary>The type's id; 0 or less for a new one.</summary>
        public int problemTypeId { get; set; }

        /// <summary>The type's text.</summary>
        public string text { get; set; }

        /// <summary>Who is e-mailed about it.</summary>
        public string contactEmail { get; set; }

        /// <summary>E-mail subject; empty for the configuration's.</summary>
        public string emailSubject { get; set; }
    }
}

namespace Talbenor.Configuration.Reporting
{
    /// <summary>
    /// A problem a user can report (or reports): its type, contact and, when reported, the
    /// description and location.
    /// </summary>
    [Serializable]
    public partial class Problem
    {
        /// <summary>The problem type's id.</summary>
        public int ID { get; set; }

        /// <summary>The problem type's text.</summary>
        public string ProblemType { get; set; }

        /// <summary>Who is e-mailed about it.</summary>
        public string ContactEmail { get; set; }

        /// <summary>E-mail subject; empty for the configuration's.</summary>
        public string EmailSubject { get; set; }

        /// <summary>The user's description.</summary>
        public string Description { get; set; }

        /// <summary>Reported location x.</summary>
        public double LocationX { get; set; }

        /// <summary>Reported location y.</summary>
        public double LocationY { get; set; }
    }

    /// <summary>
    /// Where reports are logged: a database table and its columns.
    /// </summary>
    [Serializable]
    public partial class ProblemLoggingDBDetails
    {
        /// <summary>The ADO.NET provider invariant name.</summary>
        public string ProvideName { get; set; }

        /// <summary>The connection string.</summary>
        public string ConnectionString { get; set; }

        /// <summary>The table.</summary>
        public string TableName { get; set; }

        /// <summary>Column of the problem type.</summary>
        public string ProblemTypeField { get; set; }

        /// <summary>Column of the description.</summary>
        public string ProblemDescriptionField { get; set; }

        /// <summary>Column of the location x.</summary>
        public string ProblemLocationXField { get; set; }

        /// <summary>Column of the location y.</summary>
        public string ProblemLocationYField { get; set; }

        /// <summary>Column of the location geometry; empty for none.</summary>
        public string ProblemLocationGeometryField { get; set; }

        /// <summary>Column of the sender's e-mail.</summary>
        public string problemSenderEmailField { get; set; }
    }

    /// <summary>
    /// A report-it configuration as the report controls use it: its problems and where reports go.
    /// </summary>
    [Serializable]
    public partial class Problems : List<Problem>
    {
        /// <summary>Creates a configuration with no problems that can log to its database.</summary>
        public Problems()
        {
            CanLogDatabase = true;
            ErrorString = string.Empty;
        }

        /// <summary>Whether reports are e-mailed.</summary>
        public bool SendEmail { get; set; }

        /// <summary>Whether reports are written to the database.</summary>
        public bool WriteToDb { get; set; }

        /// <summary>Whether the logging database settings are usable.</summary>
        public bool CanLogDatabase { get; set; }

        /// <summary>The last settings error; empty for none.</summary>
        public string ErrorString { get; set; }

        /// <summary>The site's sender address.</summary>
        public string SiteEmail { get; set; }

        /// <summary>Default e-mail subject.</summary>
        public string EmailSubject { get; set; }

        /// <summary>The layer reports are shown on.</summary>
        public string LayerName { get; set; }

        /// <summary>Icon of reported locations.</summary>
        public ImageInfo Icon { get; set; }

        /// <summary>Where reports are logged.</summary>
        public ProblemLoggingDBDetails DBDetails { get; set; }

        /// <summary>Adds a problem type.</summary>
        public void AddProblem(int id, string problemType, string contactEmail, string emailSubject)
        {
            Add(new Problem { ID = id, ProblemType = problemType, ContactEmail = contactEmail, EmailSubject = emailSubject });
        }

        /// <summary>
        /// The problem types for the client: <c>[{ id: 0, problemType: '...' }, ...]</c>.
        /// </summary>
        public string GetProblemsJSON()
        {
            List<string> items = new List<string>();
            foreach (Problem p in this)
            {
                items.Add(new JsObjectBuilder()
                    .Add("id", JsWriter.Num(p.ID))
                    .Add("problemType", JsWriter.Str(p.ProblemType))
                    .ToString());
            }
            return "[" + string.Join(",", items.ToArray()) + "]";
        }
    }
}
