/*
 * Models stored connections to several database kinds and to a web service, and converts between a
 * stored provider name plus connection string and typed parts. Create parses the stored string
 * into a DbConnectionStringBuilder. It picks the subclass by comparing the provider name, ignoring
 * case, with each subclass's Provider constant, and reads each part by trying several key aliases.
 * Each subclass rebuilds ConnectionString from its parts through Put, which skips null or empty
 * parts, so those parts drop out on a round trip. Every ProviderName setter falls back to its
 * class's default provider when given null or empty.
 */
using System;
using System.Data.Common;

namespace Talbenor.Configuration.ConnectionStrings
{
    /// <summary>
    /// A stored database (or web service) connection: its name, ADO.NET provider and the
    /// connection string built from its parts.
    /// </summary>
    [Serializable]
    public abstract partial class DBConnectionBase
    {
        /// <summary>The stored id; 0 or less for a new one.</summary>
        public long ID { get; set; }

        /// <summary>The connection's name.</summary>
        public string Name { get; set; }

        /// <summary>The server, file or address connected to.</summary>
        public string DataSource { get; set; }

        /// <summary>The ADO.NET provider invariant name ("Web Service" for web services).</summary>
        public abstract string ProviderName { get; set; }

        /// <summary>The connection string built from the parts.</summary>
        public abstract string ConnectionString { get; }

        /// <summary>
        /// Builds the connection kind that a stored provider name and connection string describe,
        /// with its parts read back from the string.
        /// </summary>
        public static DBConnectionBase Create(long id, string name, string providerName, string connectionString)
        {
            // One builder serves both the parse and every later Get lookup, so Get only sees keys
            // from the stored string.
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            // A null provider becomes empty, matches no constant and ends in the Access branch.
            string provider = providerName ?? string.Empty;
            DBConnectionBase result;
            // The web service is matched first because it reads its address differently and skips
            // the shared DataSource and ProviderName steps below. So its ProviderName stays "Web
            // Service" even when the stored name differs in case.
            if (string.Equals(provider, WebServiceConnection.Provider, StringComparison.OrdinalIgnoreCase))
            {
                WebServiceConnection ws = new WebServiceConnection();
                TryParse(b, connectionString);
                // When parsing yielded no keys (an empty or unparsable string), the whole raw
                // string is taken as the address. Otherwise the address comes from Data Source,
                // then Url, and is null when neither is present.
                ws.DataSource = b.Count > 0 ? Get(b, "Data Source", "Url") : connectionString;
                ws.UserID = Get(b, "User ID", "UID");
                ws.Password = Get(b, "Password", "PWD");
                result = ws;
            }
            else
            {
                // The string is parsed before the kind is chosen because every branch below reads
                // its parts from the same builder.
                TryParse(b, connectionString);
                if (string.Equals(provider, SQLServerConnection.Provider, StringComparison.OrdinalIgnoreCase))
                {
                    result = new SQLServerConnection
                    {
                        InitialCatalog = Get(b, "Initial Catalog", "Database"),
                        UserID = Get(b, "User ID", "UID"),
                        Password = Get(b, "Password", "PWD")
                    };
                }
                else if (string.Equals(provider, OracleConnection.Provider, StringComparison.OrdinalIgnoreCase))
                {
                    // Oracle has no separate database part; the target lives only in Data Source.
                    result = new OracleConnection { UserID = Get(b, "User ID", "UID"), Password = Get(b, "Password", "PWD") };
                }
                else if (string.Equals(provider, PostGisConnection.Provider, StringComparison.OrdinalIgnoreCase))
                {
                    // Parts missing from the string, such as Port, stay null, and the
                    // ConnectionString getter then leaves them out.
                    result = new PostGisConnection
                    {
                        Port = Get(b, "Port"),
                        Database = Get(b, "Database"),
                        UserID = Get(b, "Username", "User ID", "User Id"),
                        Password = Get(b, "Password")
                    };
                }
                else if (string.Equals(provider, SQLiteConnection.Provider, StringComparison.OrdinalIgnoreCase))
                {
                    result = new SQLiteConnection { Password = Get(b, "Password") };
                }
                else
                {
                    // Any provider not matched above, including System.Data.OleDb and unknown
                    // names, becomes an Access connection. The password is read from the Jet key
                    // first, then from plain Password.
                    result = new AccessConnection
                    {
                        Provider = Get(b, "Provider"),
                        UserID = Get(b, "User ID"),
                        Password = Get(b, "Jet OLEDB:Database Password", "Password")
                    };
                }
                // Shared by all database kinds: the first of Data Source, Host or Server found.
                // This lets PostGIS strings, written with Host, read back correctly.
                result.DataSource = Get(b, "Data Source", "Host", "Server");
                // The stored name is kept as given; the subclass setter swaps null or empty for
                // its default. For example, a null provider ends up as System.Data.OleDb on the
                // Access connection.
                result.ProviderName = providerName;
            }
            // The id and name are set last so that every branch, web service included, gets them.
            result.ID = id;
            result.Name = name;
            return result;
        }

        /// <summary>Adds a part to a connection string when it has a value.</summary>
        internal static void Put(DbConnectionStringBuilder b, string key, string value)
        {
            // Skipping empty values keeps the built string free of parts like "Password=" with no
            // value.
            if (!string.IsNullOrEmpty(value))
            {
                b[key] = value;
            }
        }

        /// <summary>
        /// Leaves the builder empty instead of throwing when the stored string is not valid
        /// key=value text.
        /// </summary>
        private static void TryParse(DbConnectionStringBuilder b, string connectionString)
        {
            try
            {
                b.ConnectionString = connectionString ?? string.Empty;
            }
            catch (ArgumentException)
            {
                // Clearing guarantees Count is 0 after a failed parse, so the web service branch
                // falls back to the raw string and every Get returns null.
                b.Clear();
            }
        }

        /// <summary>
        /// Keys are tried in the order given and the first non-null value wins. For example, Get(b,
        /// "Initial Catalog", "Database") on "Database=maps" returns "maps". The result is null
        /// when no key is present.
        /// </summary>
        private static string Get(DbConnectionStringBuilder b, params string[] keys)
        {
            foreach (string key in keys)
            {
                object value;
                if (b.TryGetValue(key, out value) && value != null)
                {
                    return Convert.ToString(value);
                }
            }
            return null;
        }
    }

    /// <summary>A Microsoft Access database through OLE DB.</summary>
    [Serializable]
    public partial class AccessConnection : DBConnectionBase
    {
        /// <summary>The ADO.NET provider.</summary>
        public const string OleDbProvider = "System.Data.OleDb";
        /// <summary>
        /// Starts at the OLE DB provider, so a new Access connection has a provider name before one
        /// is assigned.
        /// </summary>
        private string m_providerName = OleDbProvider;

        /// <summary>The OLE DB provider, e.g. "Microsoft.ACE.OLEDB.12.0".</summary>
        public string Provider { get; set; }

        /// <summary>The user.</summary>
        public string UserID { get; set; }

        /// <summary>The database password.</summary>
        public string Password { get; set; }

        /// <inheritdoc />
        public override string ProviderName
        {
            get { return m_providerName; }
            // Null or empty falls back to the OLE DB provider, so ProviderName is never empty.
            set { m_providerName = string.IsNullOrEmpty(value) ? OleDbProvider : value; }
        }

        /// <summary><c>Provider=...;Data Source=...;User ID=...;Jet OLEDB:Database Password=...</c>.</summary>
        public override string ConnectionString
        {
            get
            {
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                Put(b, "Provider", Provider);
                Put(b, "Data Source", DataSource);
                Put(b, "User ID", UserID);
                // The password is written under the Jet key. Create reads this key first when it
                // parses the string back.
                Put(b, "Jet OLEDB:Database Password", Password);
                return b.ConnectionString;
            }
        }
    }

    /// <summary>A SQL Server database.</summary>
    [Serializable]
    public partial class SQLServerConnection : DBConnectionBase
    {
        /// <summary>The ADO.NET provider.</summary>
        public const string Provider = "System.Data.SqlClient";
        private string m_providerName = Provider;

        /// <summary>The database.</summary>
        public string InitialCatalog { get; set; }

        /// <summary>The user.</summary>
        public string UserID { get; set; }

        /// <summary>The password.</summary>
        public string Password { get; set; }

        /// <inheritdoc />
        public override string ProviderName
        {
            get { return m_providerName; }
            // The same fallback rule as the other kinds: null or empty gives this class's Provider
            // constant.
            set { m_providerName = string.IsNullOrEmpty(value) ? Provider : value; }
        }

        /// <summary><c>Data Source=...;Initial Catalog=...;User ID=...;Password=...</c>.</summary>
        public override string ConnectionString
        {
            get
            {
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                // Parts are appended in this order, and an empty part is left out entirely instead
                // of written blank.
                Put(b, "Data Source", DataSource);
                Put(b, "Initial Catalog", InitialCatalog);
                Put(b, "User ID", UserID);
                Put(b, "Password", Password);
                return b.ConnectionString;
            }
        }
    }

    /// <summary>An Oracle database.</summary>
    [Serializable]
    public partial class OracleConnection : DBConnectionBase
    {
        /// <summary>The ADO.NET provider.</summary>
        public const string Provider = "System.Data.OracleClient";
        private string m_providerName = Provider;

        /// <summary>The user.</summary>
        public string UserID { get; set; }

        /// <summary>The password.</summary>
        public string Password { get; set; }

        /// <inheritdoc />
        public override string ProviderName
        {
            get { return m_providerName; }
            set { m_providerName = string.IsNullOrEmpty(value) ? Provider : value; }
        }

        /// <summary><c>Data Source=...;User ID=...;Password=...</c>.</summary>
        public override string ConnectionString
        {
            get
            {
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                // The user and password keys match the first aliases Create tries, so a built
                // string parses back into the same parts.
                Put(b, "Data Source", DataSource);
                Put(b, "User ID", UserID);
                Put(b, "Password", Password);
                return b.ConnectionString;
            }
        }
    }

    /// <summary>A PostgreSQL/PostGIS database through Npgsql.</summary>
    [Serializable]
    public partial class PostGisConnection : DBConnectionBase
    {
        /// <summary>The ADO.NET provider.</summary>
        public const string Provider = "Npgsql";
        private string m_providerName = Provider;

        /// <summary>The port; empty for 5432.</summary>
        public string Port { get; set; }

        /// <summary>The database.</summary>
        public string Database { get; set; }

        /// <summary>The user.</summary>
        public string UserID { get; set; }

        /// <summary>The password.</summary>
        public string Password { get; set; }

        /// <inheritdoc />
        public override string ProviderName
        {
            get { return m_providerName; }
            set { m_providerName = string.IsNullOrEmpty(value) ? Provider : value; }
        }

        /// <summary><c>Host=...;Port=...;Database=...;Username=...;Password=...</c>.</summary>
        public override string ConnectionString
        {
            get
            {
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                // The address is written as Host rather than Data Source; Create finds it through
                // its Host alias.
                Put(b, "Host", DataSource);
                // An empty Port is omitted from the string.
                Put(b, "Port", Port);
                Put(b, "Database", Database);
                // The user is written as Username, the first alias Create tries for PostGIS.
                Put(b, "Username", UserID);
                Put(b, "Password", Password);
                return b.ConnectionString;
            }
        }
    }

    /// <summary>A SQLite database file.</summary>
    [Serializable]
    public partial class SQLiteConnection : DBConnectionBase
    {
        /// <summary>The ADO.NET provider.</summary>
        public const string Provider = "System.Data.SQLite";
        private string m_providerName = Provider;

        /// <summary>The database password; empty for none.</summary>
        public string Password { get; set; }

        /// <inheritdoc />
        public override string ProviderName
        {
            get { return m_providerName; }
            set { m_providerName = string.IsNullOrEmpty(value) ? Provider : value; }
        }

        /// <summary><c>Data Source=...;Password=...</c>.</summary>
        public override string ConnectionString
        {
            get
            {
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                Put(b, "Data Source", DataSource);
                // Put leaves out an empty password, so a file without one yields just "Data
                // Source=...".
                Put(b, "Password", Password);
                return b.ConnectionString;
            }
        }
    }

    /// <summary>A web service (its address and credentials).</summary>
    [Serializable]
    public partial class WebServiceConnection : DBConnectionBase
    {
        /// <summary>The provider name that marks web services.</summary>
        public const string Provider = "Web Service";
        /// <summary>
        /// Starts at "Web Service", the value Create compares against to recognise this kind.
        /// </summary>
        private string m_providerName = Provider;

        /// <summary>The user.</summary>
        public string UserID { get; set; }

        /// <summary>The password.</summary>
        public string Password { get; set; }

        /// <inheritdoc />
        public override string ProviderName
        {
            get { return m_providerName; }
            set { m_providerName = string.IsNullOrEmpty(value) ? Provider : value; }
        }

        /// <summary><c>Data Source=...;User ID=...;Password=...</c>.</summary>
        public override string ConnectionString
        {
            get
            {
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                // The address is written under Data Source, the first key Create reads back before
                // Url.
                Put(b, "Data Source", DataSource);
                Put(b, "User ID", UserID);
                Put(b, "Password", Password);
                return b.ConnectionString;
            }
        }
    }
}
