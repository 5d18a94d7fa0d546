using System;
using System.Collections.Generic;
using System.Data;

namespace Talbenor.Configuration
{
    /// <summary>
    /// An add-in (optional component) as stored for a map: whether it is allowed there.
    /// </summary>
    [Serializable]
    public partial class AddIn
    {
        /// <summary>Creates an empty add-in.</summary>
        public AddIn()
        {
        }

        /// <summary>
        /// Reads an add-in from a row of the add-ins table (columns AddInID, AddInName and, when
        /// present, Allowed); a row without an Allowed column (or a null one) counts as allowed.
        /// </summary>
        public AddIn(DataRow row)
        {
            AddInID = Convert.ToInt32(row["AddInID"]);
            Name = row["AddInName"] == DBNull.Value ? null : Convert.ToString(row["AddInName"]);
            Allowed = true;
            if (row.Table.Columns.Contains("Allowed") && row["Allowed"] != DBNull.Value)
            {
                Allowed = Convert.ToBoolean(row["Allowed"]);
            }
        }

        /// <summary>The add-in's id.</summary>
        public int AddInID { get; set; }

        /// <summary>The add-in's (type) name.</summary>
        public string Name { get; set; }

        /// <summary>The name shown to administrators.</summary>
        public string FriendlyName { get; set; }

        /// <summary>Whether the add-in is allowed on the map.</summary>
        public bool Allowed { get; set; }

        /// <summary>
        /// The add-in's members, without braces: <c>addInId:1, name:'x', friendlyName:'X', allowed:true</c>.
        /// </summary>
        public string GetJSON()
        {
            return string.Format("addInId:{0}, name:{1}, friendlyName:{2}, allowed:{3}",
                JsWriter.Num(AddInID), JsWriter.Str(Name), JsWriter.Str(FriendlyName), JsWriter.Bool(Allowed));
        }
    }

    /// <summary>
    /// A host the proxy may forward requests to.
    /// </summary>
    [Serializable]
    public partial class AllowedHost
    {
        /// <summary>The row's id.</summary>
        public int ID { get; set; }

        /// <summary>The host name (or address).</summary>
        public string Host { get; set; }

        /// <summary><c>{ id: 1, host: 'maps.example.org' }</c>.</summary>
        public string GetJSONObject()
        {
            return new JsObjectBuilder()
                .Add("id", JsWriter.Num(ID))
                .Add("host", JsWriter.Str(Host))
                .ToString();
        }
    }

    /// <summary>
    /// A coordinate reference system's settings: units, valid extent and axis order.
    /// </summary>
    [Serializable]
    public partial class CRSValues
    {
        /// <summary>The row's id; 0 or less for a new one.</summary>
        public int ID { get; set; }

        /// <summary>The EPSG code, e.g. 27700.</summary>
        public int EPSGCode { get; set; }

        /// <summary>OpenLayers units, e.g. "m".</summary>
        public string Units { get; set; }

        /// <summary>Left of the valid extent.</summary>
        public double MinX { get; set; }

        /// <summary>Bottom of the valid extent.</summary>
        public double MinY { get; set; }

        /// <summary>Right of the valid extent.</summary>
        public double MaxX { get; set; }

        /// <summary>Top of the valid extent.</summary>
        public double MaxY { get; set; }

        /// <summary>Whether the axis order is y,x.</summary>
        public bool ReverseAxis { get; set; }
    }

    /// <summary>
    /// A print template of a map.
    /// </summary>
    [Serializable]
    public partial class PrintTemplate
    {
        /// <summary>The template's id.</summary>
        public int Id { get; set; }

        /// <summary>The template's name.</summary>
        public string Name { get; set; }

        /// <summary>The template file (relative to the application).</summary>
        public string FileName { get; set; }

        /// <summary>Paper width in millimetres.</summary>
        public double PageWidth { get; set; }

        /// <summary>Paper height in millimetres.</summary>
        public double PageHeight { get; set; }

        /// <summary>Whether the page is landscape.</summary>
        public bool Landscape { get; set; }
    }
}

namespace Talbenor.Configuration.Proxy
{
    /// <summary>
    /// The proxy's settings: the hosts it may forward to.
    /// </summary>
    [Serializable]
    public partial class ProxyConfiguration
    {
        /// <summary>Creates a configuration allowing no hosts.</summary>
        public ProxyConfiguration()
        {
            AllowedHosts = new List<Talbenor.Configuration.AllowedHost>();
        }

        /// <summary>The hosts requests may be forwarded to.</summary>
        public List<Talbenor.Configuration.AllowedHost> AllowedHosts { get; set; }

        /// <summary>
        /// Whether requests to the given host may be forwarded (host names compared ignoring case).
        /// </summary>
        public bool IsAllowed(string host)
        {
            if (string.IsNullOrEmpty(host) || AllowedHosts == null)
            {
                return false;
            }
            foreach (Talbenor.Configuration.AllowedHost h in AllowedHosts)
            {
                if (h != null && string.Equals(h.Host, host, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

namespace Talbenor.Configuration.Security
{
    /// <summary>
    /// The proxy user name and stored (encrypted) password of a layer.
    /// </summary>
    [Serializable]
    public partial class Credential
    {
        /// <summary>The user name.</summary>
        public string UserName { get; set; }

        /// <summary>The password as stored (encrypted).</summary>
        public string Password { get; set; }

        /// <summary>
        /// The password in clear text, decrypted with the key the configuration writer encrypted
        /// it with; empty when none is stored.
        /// </summary>
        public string GetDecryptedPassword()
        {
            if (string.IsNullOrEmpty(Password))
            {
                return string.Empty;
            }
            string clear = Password;
            OnDecryptPassword(ref clear);
            return clear;
        }

        /// <summary>
        /// Implemented beside the writer's encryption: replaces the stored value with the clear
        /// password.
        /// </summary>
        partial void OnDecryptPassword(ref string password);
    }
}
