/*
 * Writes report-it, local knowledge and HTML template configuration to the SQLite configuration
 * database. Each public method opens its own connection with Open, runs its statements on it, and
 * calls Commit once at the end. Add-or-update methods insert when the id is zero or less and
 * otherwise update by id. Child lists (problem types, layer templates) are reconciled in three
 * steps: rows matching both their id and their parent are updated, the rest are inserted, and then
 * DeleteOthers removes the parent's rows that were not in the list. Remove methods either refuse,
 * as when a map still uses a report, or set other tables' references to NULL before deleting the
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Talbenor.Configuration.Configuration.Exceptions;

namespace Talbenor.Configuration.Connectors
{
    public partial class SQLiteConfigWriter
    {
        // ---- Report it ------------------------------------------------------------------------------

        /// <summary>
        /// Adds (reportId &lt;= 0) or updates a report-it configuration with its problem types; problem
        /// types missing from the report are removed.
        /// </summary>
        /// <returns>The report, with its id and its problem types' ids set.</returns>
        public ReportItData AddUpdateReportIt(ReportItData report)
        {
            // All statements of this method run on this one connection, and Commit is called once,
            // after the report and all its problem types have been written.
            using (var db = Open())
            {
                // The array holds flat name/value pairs. @ReportID and its value must stay the
                // last two entries, because the INSERT drops them with Take(Length - 2) and
                // ReportID is not one of its columns.
                var values = new object[]
                {
                    "@Name", report.name, "@OverlayName", report.overlayName, "@IconID", Ref(report.iconId), "@SendEmail", report.sendEmail,
                    "@SiteEmail", report.siteEmail, "@EmailSubject", report.emailSubject, "@WriteToDB", report.writeToDB,
                    "@ConnectionStringID", Ref(report.connectionStringId), "@TableName", report.tableName,
                    "@ProblemTypeField", report.problemTypeField, "@ProblemDescriptionField", report.problemDescriptionField,
                    "@ProblemSenderEmailField", report.problemSenderEmailField, "@ProblemLocationXField", report.problemLocationXField,
                    "@ProblemLocationYField", report.problemLocationYField, "@ProblemLocationGeometryField", report.problemLocationGeometryField,
                    "@ProblemImagePathField", report.problemImagePathField, "@ReportID", report.reportId
                };
                // An id of zero or less means the report is new. The id that Insert returns is
                // stored on the report, and the problem types below are saved under it.
                if (report.reportId <= 0)
                {
                    report.reportId = db.Insert(
                        "INSERT INTO ReportIt (Name, OverlayName, IconID, SendEmail, SiteEmail, EmailSubject, WriteToDB, ConnectionStringID, TableName, ProblemTypeField, " +
                        "ProblemDescriptionField, ProblemSenderEmailField, ProblemLocationXField, ProblemLocationYField, ProblemLocationGeometryField, ProblemImagePathField) " +
                        "VALUES (@Name, @OverlayName, @IconID, @SendEmail, @SiteEmail, @EmailSubject, @WriteToDB, @ConnectionStringID, @TableName, @ProblemTypeField, " +
                        "@ProblemDescriptionField, @ProblemSenderEmailField, @ProblemLocationXField, @ProblemLocationYField, @ProblemLocationGeometryField, @ProblemImagePathField)",
                        values.Take(values.Length - 2).ToArray());
                }
                else
                {
                    db.Execute(
                        "UPDATE ReportIt SET Name = @Name, OverlayName = @OverlayName, IconID = @IconID, SendEmail = @SendEmail, SiteEmail = @SiteEmail, " +
                        "EmailSubject = @EmailSubject, WriteToDB = @WriteToDB, ConnectionStringID = @ConnectionStringID, TableName = @TableName, " +
                        "ProblemTypeField = @ProblemTypeField, ProblemDescriptionField = @ProblemDescriptionField, ProblemSenderEmailField = @ProblemSenderEmailField, " +
                        "ProblemLocationXField = @ProblemLocationXField, ProblemLocationYField = @ProblemLocationYField, " +
                        "ProblemLocationGeometryField = @ProblemLocationGeometryField, ProblemImagePathField = @ProblemImagePathField WHERE ReportID = @ReportID",
                        values);
                }

                // Collects the ids of the problem types that stay; DeleteOthers below deletes
                // every other problem type of this report. A null problemTypes list leaves this
                // empty, so all existing problem types of the report are removed.
                var kept = new List<object>();
                foreach (var problem in report.problemTypes ?? new ProblemTypeData[0])
                {
                    var problemValues = new object[]
                    {
                        "@ReportID", report.reportId, "@Text", problem.text, "@ContactEmail", problem.contactEmail,
                        "@EmailSubject", problem.emailSubject, "@ProblemTypeID", problem.problemTypeId
                    };
                    // A problem type is inserted when it has no id or when the update matches no
                    // row. The WHERE clause also requires this report's id, so an id that belongs
                    // to another report is not overwritten but replaced by a new row. Example:
                    // problemTypeId 12 stored under report 3 but sent with report 5 updates
                    // nothing and gets a fresh id.
                    if (problem.problemTypeId <= 0 ||
                        db.Execute("UPDATE ReportItProblemTypes SET Text = @Text, ContactEmail = @ContactEmail, EmailSubject = @EmailSubject " +
                                   "WHERE ProblemTypeID = @ProblemTypeID AND ReportID = @ReportID", problemValues) == 0)
                    {
                        // The new id is written back onto the problem type object, so the returned
                        // report carries it. Take drops @ProblemTypeID, the last pair, which the
                        // INSERT does not use.
                        problem.problemTypeId = db.Insert("INSERT INTO ReportItProblemTypes (ReportID, Text, ContactEmail, EmailSubject) VALUES (@ReportID, @Text, @ContactEmail, @EmailSubject)",
                                                          problemValues.Take(problemValues.Length - 2).ToArray());
                    }
                    kept.Add(problem.problemTypeId);
                }
                // Runs only after every kept id is known, including ids of rows inserted just
                // above, so those new rows are not deleted.
                DeleteOthers(db, "ReportItProblemTypes", "ProblemTypeID", "ReportID", report.reportId, kept);
                db.Commit();
                // Returns the same object that was passed in, with reportId and the problem type
                // ids filled in.
                return report;
            }
        }

        /// <summary>
        /// Deletes the rows of <paramref name="table"/> under <paramref name="parentId"/> whose id is not kept.
        /// </summary>
        private static void DeleteOthers(SqliteDb db, string table, string idColumn, string parentColumn, object parentId, List<object> keptIds)
        {
            // The table and column names are put straight into the SQL text; only the parent value
            // is a parameter. The callers here pass fixed names.
            foreach (DataRow row in db.Query($"SELECT {idColumn} FROM {table} WHERE {parentColumn} = @Parent", "@Parent", parentId).Rows)
            {
                long id = Convert.ToInt64(row[0], CultureInfo.InvariantCulture);
                // Both sides are converted to Int64 because the kept ids arrive as boxed ints
                // while the query may return another numeric type, and boxed values of different
                // types do not compare equal. Example: kept {5, 7} with stored ids 5, 6, 7 deletes
                // only 6.
                if (!keptIds.Any(k => Convert.ToInt64(k, CultureInfo.InvariantCulture) == id))
                {
                    db.Execute($"DELETE FROM {table} WHERE {idColumn} = @ID", "@ID", id);
                }
            }
        }

        /// <summary>
        /// Removes a report-it configuration and its problem types.
        /// </summary>
        /// <exception cref="ReportInUseException">A map uses the report; nothing is removed.</exception>
        public bool RemoveReportIt(int reportId)
        {
            using (var db = Open())
            {
                // Lists, sorted by name, the names of the maps that point at this report; they go
                // into the exception.
                var maps = db.Query("SELECT MapName FROM Map WHERE ReportID = @ReportID ORDER BY MapName", "@ReportID", reportId)
                             .Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0], CultureInfo.InvariantCulture)).ToArray();
                if (maps.Length > 0)
                {
                    // Thrown before any DELETE runs, so nothing is deleted.
                    throw new ReportInUseException(maps);
                }
                int removed = db.Execute("DELETE FROM ReportIt WHERE ReportID = @ReportID", "@ReportID", reportId);
                db.Commit();
                // False when no report had this id.
                return removed > 0;
            }
        }

        // ---- Local knowledge and templates ----------------------------------------------------------

        /// <summary>
        /// Adds (localKnowledgeId &lt;= 0) or updates a local knowledge set-up, and makes its layer
        /// templates those given (updating those with an id, adding the others, removing the rest).
        /// </summary>
        /// <returns>The id of the local knowledge set-up.</returns>
        public int AddUpdateLocalKnowledge(int localKnowledgeId, string name, string swdPath, int nothingFoundTemplateId, int fullTemplateId, int summaryTemplateId, LayerTemplateData[] layerTemplates)
        {
            using (var db = Open())
            {
                // The INSERT receives every pair, including @ID, which it does not use; the UPDATE
                // needs @ID for its WHERE clause.
                var values = new object[]
                {
                    "@Name", name, "@SwdPath", swdPath, "@NothingFound", Ref(nothingFoundTemplateId), "@Full", Ref(fullTemplateId),
                    "@Summary", Ref(summaryTemplateId), "@ID", localKnowledgeId
                };
                // A new set-up's id replaces the parameter, so the layer templates below are
                // stored under it and it is the value returned.
                if (localKnowledgeId <= 0)
                {
                    localKnowledgeId = db.Insert("INSERT INTO LocalKnowledge (Name, SwdPath, NothingFoundTemplateID, FullTemplateID, SummaryTemplateID) " +
                                                 "VALUES (@Name, @SwdPath, @NothingFound, @Full, @Summary)", values);
                }
                else
                {
                    db.Execute("UPDATE LocalKnowledge SET Name = @Name, SwdPath = @SwdPath, NothingFoundTemplateID = @NothingFound, FullTemplateID = @Full, " +
                               "SummaryTemplateID = @Summary WHERE LocalKnowledgeID = @ID", values);
                }

                var kept = new List<object>();
                // A null array keeps nothing, so every layer template of this set-up is removed.
                foreach (var template in layerTemplates ?? new LayerTemplateData[0])
                {
                    var templateValues = new object[]
                    {
                        "@LK", localKnowledgeId, "@OverlayName", template.overlayName, "@IconID", Ref(template.iconId),
                        "@NothingFound", Ref(template.nothingFoundTemplateId), "@Full", Ref(template.fullTemplateId),
                        "@Summary", Ref(template.summaryTemplateId), "@ID", template.layerTemplateId
                    };
                    int id = template.layerTemplateId;
                    // As for problem types, a template is inserted when its id is zero or less, or
                    // when no row matches both the template id and this set-up.
                    if (id <= 0 ||
                        db.Execute("UPDATE LocalKnowledgeLayerTemplates SET OverlayName = @OverlayName, IconID = @IconID, NothingFoundTemplateID = @NothingFound, " +
                                   "FullTemplateID = @Full, SummaryTemplateID = @Summary WHERE LayerTemplateID = @ID AND LocalKnowledgeID = @LK", templateValues) == 0)
                    {
                        // The new id goes only into the local list; the LayerTemplateData object
                        // passed in does not receive it.
                        id = db.Insert("INSERT INTO LocalKnowledgeLayerTemplates (LocalKnowledgeID, OverlayName, IconID, NothingFoundTemplateID, FullTemplateID, SummaryTemplateID) " +
                                       "VALUES (@LK, @OverlayName, @IconID, @NothingFound, @Full, @Summary)", templateValues);
                    }
                    kept.Add(id);
                }
                DeleteOthers(db, "LocalKnowledgeLayerTemplates", "LayerTemplateID", "LocalKnowledgeID", localKnowledgeId, kept);
                db.Commit();
                return localKnowledgeId;
            }
        }

        /// <summary>
        /// Removes a local knowledge set-up and its layer templates; maps and notice boards that used
        /// it are left without one.
        /// </summary>
        public bool RemoveLocalKnowledge(int localKnowledgeId)
        {
            using (var db = Open())
            {
                // References from Map and NoticeBoards are set to NULL first, so no row keeps an
                // id that is about to be deleted. These updates run even when no set-up has the
                // id.
                db.Execute("UPDATE Map SET LocalKnowledgeID = NULL WHERE LocalKnowledgeID = @ID", "@ID", localKnowledgeId);
                db.Execute("UPDATE NoticeBoards SET LocalKnowledgeID = NULL WHERE LocalKnowledgeID = @ID", "@ID", localKnowledgeId);
                int removed = db.Execute("DELETE FROM LocalKnowledge WHERE LocalKnowledgeID = @ID", "@ID", localKnowledgeId);
                db.Commit();
                return removed > 0;
            }
        }

        /// <summary>
        /// Adds (TemplateId &lt;= 0) or updates an HTML template.
        /// </summary>
        /// <returns>The template with its id set.</returns>
        public TemplateData AddUpdateTemplate(TemplateData template)
        {
            using (var db = Open())
            {
                // A null HTML body is stored as an empty string. @ID is passed to the INSERT as
                // well, but only the UPDATE uses it.
                var values = new object[] { "@Name", template.TemplateName, "@Html", template.TemplateHtml ?? string.Empty, "@ID", template.TemplateId };
                if (template.TemplateId <= 0)
                {
                    // The id of the new row is written back onto the template that is returned.
                    template.TemplateId = db.Insert("INSERT INTO Templates (TemplateName, TemplateHtml) VALUES (@Name, @Html)", values);
                }
                else
                {
                    db.Execute("UPDATE Templates SET TemplateName = @Name, TemplateHtml = @Html WHERE TemplateID = @ID", values);
                }
                db.Commit();
                return template;
            }
        }

        /// <summary>
        /// Removes an HTML template; whatever used it is left without one.
        /// </summary>
        public bool RemoveTemplate(int templateId)
        {
            using (var db = Open())
            {
                // Each entry is a Table:Column pair for a column that can hold a template id. Each
                // such column is set to NULL wherever it points at this template, before the
                // template row itself is deleted.
                foreach (var use in new[] { "LocalKnowledge:NothingFoundTemplateID", "LocalKnowledge:FullTemplateID", "LocalKnowledge:SummaryTemplateID",
                                            "LocalKnowledgeLayerTemplates:NothingFoundTemplateID", "LocalKnowledgeLayerTemplates:FullTemplateID",
                                            "LocalKnowledgeLayerTemplates:SummaryTemplateID", "NoticeBoards:TemplateID", "NoticeBoardNotices:TemplateID" })
                {
                    var parts = use.Split(':');
                    // parts[0] is the table and parts[1] the column; both come from the fixed list
                    // above and are placed into the SQL text.
                    db.Execute($"UPDATE {parts[0]} SET {parts[1]} = NULL WHERE {parts[1]} = @ID", "@ID", templateId);
                }
                int removed = db.Execute("DELETE FROM Templates WHERE TemplateID = @ID", "@ID", templateId);
                db.Commit();
                return removed > 0;
            }
        }
    }
}
