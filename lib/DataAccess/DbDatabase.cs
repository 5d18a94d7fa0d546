namespace Talbenor.DataAccess
{
    using System;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// Data access helpers for classes that talk to a database named by a connection string and an
    /// ADO.NET provider invariant name (registered in the config's system.data/DbProviderFactories).
    /// </summary>
    public class DbDatabase
    {
        /// <summary>
        /// Creates (but does not open) a connection through the provider's factory.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="providerName">The provider's invariant name, e.g. Npgsql or System.Data.SqlClient.</param>
        /// <returns>The unopened connection.</returns>
        public DbConnection GetDbConnection(string connectionString, string providerName)
        {
            DbProviderFactory factory = DbProviderFactories.GetFactory(providerName);
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        /// <summary>
        /// The placeholder for a named parameter in command text, in the provider's syntax:
        /// ":name" for Npgsql and Oracle, "?" for OLE DB, "@name" for the others.
        /// </summary>
        /// <param name="name">The parameter's name.</param>
        /// <param name="providerName">The provider's invariant name.</param>
        public string GetDBParameterString(string name, string providerName)
        {
            switch (GetProviderKind(providerName))
            {
                case ProviderKind.Npgsql:
                case ProviderKind.Oracle:
                    return ":" + name;
                case ProviderKind.OleDb:
                    return "?";
                default:
                    return "@" + name;
            }
        }

        /// <summary>
        /// Creates a parameter through the provider's factory, named to match
        /// <see cref="GetDBParameterString"/>. A null value is sent as DBNull.
        /// </summary>
        /// <param name="name">The parameter's name.</param>
        /// <param name="value">The parameter's value.</param>
        /// <param name="providerName">The provider's invariant name.</param>
        public DbParameter GetParameter(string name, object value, string providerName)
        {
            DbParameter parameter = DbProviderFactories.GetFactory(providerName).CreateParameter();
            switch (GetProviderKind(providerName))
            {
                case ProviderKind.Npgsql:
                case ProviderKind.Oracle:
                case ProviderKind.OleDb:
                    parameter.ParameterName = name;
                    break;
                default:
                    parameter.ParameterName = "@" + name;
                    break;
            }
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        /// <summary>
        /// Runs a command that returns no rows (insert, update, delete) with its parameters on a
        /// new connection, which is closed afterwards.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="commandText">The SQL, with placeholders from <see cref="GetDBParameterString"/>.</param>
        /// <param name="parameters">The parameters, in placeholder order; may be null.</param>
        /// <param name="recordsAffected">Set to the number of rows the command changed.</param>
        /// <param name="providerName">The provider's invariant name.</param>
        public void RunQuery(string connectionString, string commandText, DbParameter[] parameters, ref int recordsAffected, string providerName)
        {
            using (DbConnection connection = GetDbConnection(connectionString, providerName))
            {
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = commandText;
                    command.CommandType = CommandType.Text;
                    if (parameters != null)
                    {
                        foreach (DbParameter parameter in parameters)
                        {
                            command.Parameters.Add(parameter);
                        }
                    }
                    recordsAffected = command.ExecuteNonQuery();
                }
            }
        }

        private enum ProviderKind
        {
            Other,
            Npgsql,
            Oracle,
            OleDb
        }

        private static ProviderKind GetProviderKind(string providerName)
        {
            string name = (providerName ?? string.Empty).ToLowerInvariant();
            if (name == "npgsql")
            {
                return ProviderKind.Npgsql;
            }
            if (name.Contains("oracle"))
            {
                return ProviderKind.Oracle;
            }
            if (name.Contains("oledb"))
            {
                return ProviderKind.OleDb;
            }
            return ProviderKind.Other;
        }
    }
}
