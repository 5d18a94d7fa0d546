/*
 * Writes one reported problem as a row in a configured database table. LogProblem picks an INSERT
 * template by the provider name in the logging details. It fills in the table and column names
 * from those details and the placeholder names from the inherited GetDBParameterString. It then
 * builds five parameters with GetParameter and passes the command text and parameters to the
 * inherited RunQuery. Type, description, X, Y and sender email travel as parameters, while the
 * PostgreSQL, SQL Server and Oracle templates write the point geometry into the SQL text itself.
 */
using System;
using System.Linq;


namespace Talbenor.Web.UI.Reporting
{
    public class ReportLogger : Talbenor.DataAccess.DbDatabase
    {

        public ReportLogger()
        {

        }
        /// <summary>
        /// The Sender argument, not the Problem, supplies the sender email value, and srid is
        /// written into the geometry expression of the spatial templates.
        /// </summary>
        public void LogProblem(Talbenor.Configuration.Reporting.Problem ProblemToLog, Talbenor.Configuration.Reporting.ProblemLoggingDBDetails dbDetails, string Sender, Int32 srid)
        {
            // The same provider name drives the template choice, the placeholder text and the
            // parameter objects, so all three stay consistent with each other.
            string provideName = dbDetails.ProvideName;
            Int32 intRecordAffected = 0;
            string cmdStringWithParams = string.Empty;
            // The name is compared in lower case, so "Npgsql" matches here. InvariantCulture keeps
            // the inlined double coordinates in dot-decimal form: 12.5 and 3.4 give "POINT(12.5
            // 3.4)", not "12,5" as under a comma-decimal culture, which would break the WKT text.
            if (provideName.ToLower() == "npgsql")
                cmdStringWithParams = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Insert Into {0} ({1}, {2}, {3}, {4}, {5},{6}) values ({7}, {8}, {9}, {10},{11},ST_GeomFromText('POINT({12} {13})', {14}))", new object[] {dbDetails.TableName, dbDetails.ProblemTypeField,dbDetails.ProblemDescriptionField,dbDetails.ProblemLocationXField,dbDetails.ProblemLocationYField,dbDetails.problemSenderEmailField,dbDetails.ProblemLocationGeometryField,
                    GetDBParameterString(dbDetails.ProblemTypeField,provideName),GetDBParameterString(dbDetails.ProblemDescriptionField,provideName),GetDBParameterString(dbDetails.ProblemLocationXField,provideName),
                    GetDBParameterString(dbDetails.ProblemLocationYField,provideName),GetDBParameterString(dbDetails.problemSenderEmailField,provideName),ProblemToLog.LocationX,ProblemToLog.LocationY,srid});
            // This branch matches by substring, so any provider name containing "oledb" qualifies.
            // Its template has no geometry column and no inlined coordinates, so only the five
            // parameterized columns are written.
            if (provideName.ToLower().Contains("oledb"))
                cmdStringWithParams = string.Format("Insert Into {0} ({1}, {2}, {3}, {4}, {5}) values ({6},{7}, {8}, {9}, {10})", new object[] {dbDetails.TableName, dbDetails.ProblemTypeField,dbDetails.ProblemDescriptionField,dbDetails.ProblemLocationXField,dbDetails.ProblemLocationYField,dbDetails.problemSenderEmailField,
                    GetDBParameterString(dbDetails.ProblemTypeField,provideName),GetDBParameterString(dbDetails.ProblemDescriptionField,provideName),GetDBParameterString(dbDetails.ProblemLocationXField,provideName),
                    GetDBParameterString(dbDetails.ProblemLocationYField,provideName),GetDBParameterString(dbDetails.problemSenderEmailField,provideName)});
            // The SQL Server branch builds the point with geometry::STGeomFromText from the same
            // WKT text and srid layout as the PostgreSQL branch.
            if (provideName.ToLower() == "system.data.sqlclient")
                cmdStringWithParams = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Insert Into {0} ({1}, {2}, {3}, {4}, {5},{6}) values ({7}, {8}, {9}, {10},{11},geometry::STGeomFromText('POINT({12} {13})', {14}))", new object[] {dbDetails.TableName, dbDetails.ProblemTypeField,dbDetails.ProblemDescriptionField,dbDetails.ProblemLocationXField,dbDetails.ProblemLocationYField,dbDetails.problemSenderEmailField,dbDetails.ProblemLocationGeometryField,
                    GetDBParameterString(dbDetails.ProblemTypeField,provideName),GetDBParameterString(dbDetails.ProblemDescriptionField,provideName),GetDBParameterString(dbDetails.ProblemLocationXField, provideName),GetDBParameterString(dbDetails.ProblemLocationYField,provideName),
                    GetDBParameterString(dbDetails.problemSenderEmailField,provideName),ProblemToLog.LocationX,ProblemToLog.LocationY,srid});
            // Oracle takes the srid before the coordinates. For that reason the argument list puts
            // srid at {12} and X, Y at {13} and {14}, unlike the other two geometry branches.
            if (provideName.ToLower() == "system.data.oracleclient")
                cmdStringWithParams = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Insert Into {0} ({1}, {2}, {3}, {4}, {5},{6}) values ({7}, {8}, {9}, {10},{11},SDO_GEOMETRY(2001,{12},SDO_POINT_TYPE({13}, {14}, NULL),NULL,NULL))", new object[] {dbDetails.TableName, dbDetails.ProblemTypeField,dbDetails.ProblemDescriptionField,dbDetails.ProblemLocationXField,dbDetails.ProblemLocationYField,dbDetails.problemSenderEmailField,dbDetails.ProblemLocationGeometryField,
                    GetDBParameterString(dbDetails.ProblemTypeField,provideName) ,GetDBParameterString(dbDetails.ProblemDescriptionField,provideName),GetDBParameterString(dbDetails.ProblemLocationXField,provideName),GetDBParameterString(dbDetails.ProblemLocationYField,provideName),GetDBParameterString(dbDetails.problemSenderEmailField,provideName),srid,ProblemToLog.LocationX,ProblemToLog.LocationY});

            // The array order matches the placeholder order in every template: type, description,
            // X, Y, then sender email. The geometry column has no parameter because its values are
            // already in the SQL text.
            System.Data.Common.DbParameter[] sqlParams = new System.Data.Common.DbParameter[5];
            sqlParams[0] = GetParameter(dbDetails.ProblemTypeField, ProblemToLog.ProblemType, provideName);
            sqlParams[1] = GetParameter(dbDetails.ProblemDescriptionField, ProblemToLog.Description, provideName);
            // X and Y go into their own columns as parameters, and the spatial templates also
            // repeat them inside the geometry expression.
            sqlParams[2] = GetParameter(dbDetails.ProblemLocationXField, ProblemToLog.LocationX, provideName);
            sqlParams[3] = GetParameter(dbDetails.ProblemLocationYField, ProblemToLog.LocationY, provideName);
            sqlParams[4] = GetParameter(dbDetails.problemSenderEmailField, Sender, provideName);
            //Execute the SQL command
            RunQuery(dbDetails.ConnectionString, cmdStringWithParams, sqlParams, ref intRecordAffected, provideName);
        }
    }
}
