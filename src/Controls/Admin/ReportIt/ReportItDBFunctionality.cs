/*
 * Looks up a configured database connection by name and reads table and column names from it
 * through ADO.NET schema collections. Each public method resolves the connection and opens it. It
 * then asks the provider's Restrictions collection which restriction slots the Tables or Columns
 * collection accepts, and fills only the slot it recognises. Finally it queries the schema, closes
 * the connection and returns the names sorted. Unfilled slots stay null, which GetSchema treats as
 * no restriction on that position.
 */
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Talbenor.Web.UI.Controls.Admin.ReportIt
{
    /// <summary>
    /// Class containing methods that can be used to obtain the dynamically created database 
    /// tables and columns for displayed ReportIt data.
    /// </summary>
    public class ReportItDBFunctionality : DbDatabase
    {
        /// <summary>
        /// Searches the configured connections linearly by exact, case-sensitive name. If several
        /// connections share the name the last one wins, and null is returned when none matches.
        /// The two-argument base.GetDbConnection used below is a separate overload.
        /// </summary>
        private DBConnectionBase GetDbConnection(string connName)
        {
            DBConnectionBase dbConn = null;
            Configuration.ConnectionStrings.DBConnectionBase[] dbConnectionStrings = Configuration.ConfigurationManager.GetConnectionStrings();
            foreach(Configuration.ConnectionStrings.DBConnectionBase connection in dbConnectionStrings)
            {
                if(connection.Name == connName)
                {
                    dbConn = connection;
                } 
            }

            return dbConn;            
        }

        public string[] GetAvailableTables(string connName)
        {
            List<string> tables = new List<string>();
            Configuration.ConnectionStrings.DBConnectionBase dbConnBase = GetDbConnection(connName);
            DbConnection conn = base.GetDbConnection(dbConnBase.ConnectionString, dbConnBase.ProviderName);
            conn.Open();

            // Restriction rows come in the provider's slot order, so array index i lines up with
            // the position GetSchema expects.
            DataRow[] restrictions = GetRestrictions(conn, "Tables");
            string[] tableRestrictions = new string[restrictions.Length];
            for(int i = 0; i<restrictions.Length; i++)
            {
                // Only the table_type slot is set, to TABLE, which limits the listing to rows of
                // that type on providers that offer the slot.
                if(restrictions[i]["RestrictionName"].ToString().ToLower() == "table_type")
                {
                    tableRestrictions[i] = "TABLE";
                }
            }

            DataTable tablesSchema = conn.GetSchema("Tables", tableRestrictions);
            foreach (DataRow row in tablesSchema.Rows)
            {
                tables.Add(row["TABLE_NAME"].ToString());
            }

            // Closed before sorting, because the names have already been copied into the list.
            conn.Close();

            //Alphabetically sort the table schema
            tables.Sort(delegate(string x, String y)
            {
                    return x.CompareTo(y);
            });

            return tables.ToArray();
        }

        private DataRow[] GetRestrictions(DbConnection connection, string collectionName)
        {
            DataTable restrictionsSchema = connection.GetSchema(DbMetaDataCollectionNames.Restrictions);
            // Selects the rows of the Restrictions metadata collection for one collection, for
            // example Tables or Columns.
            return restrictionsSchema.Select("CollectionName='" + collectionName + "'");
        }

        public string[] GetAvailableColumns(string connName, string tableName)
        {
            List<string> columns = new List<string>();
            
            var dbConnBase = GetDbConnection(connName);
            DbConnection conn = base.GetDbConnection(dbConnBase.ConnectionString, dbConnBase.ProviderName);

            conn.Open();

            DataRow[] restrictions = GetRestrictions(conn, "Columns");
            string[] columnRestrictions = new string[restrictions.Length];

            for (int i = 0; i<restrictions.Length; i++ )
            {
                // Npgsql names the table restriction of its Columns collection "TableName".
                if(restrictions[i]["RestrictionName"].ToString().ToLower() == "table" || restrictions[i]["RestrictionName"].ToString().ToLower()== "table_name" || restrictions[i]["RestrictionName"].ToString().ToLower() == "tablename")
                {
                    columnRestrictions[i] = tableName;
                }
            }

            DataTable columnsSchema = conn.GetSchema("Columns", columnRestrictions);

            foreach (DataRow row in columnsSchema.Rows)
            {
                columns.Add(row["COLUMN_NAME"].ToString());
            }

            conn.Close();

            //Alphabetically sort the column names
            columns.Sort(delegate(string x, String y)
            {
                return x.CompareTo(y);
            });

            return columns.ToArray();
        }
    }
}
