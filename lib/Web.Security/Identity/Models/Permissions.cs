namespace Talbenor.Web.Security.ClaimsAware.Identity.Models
{
    /// <summary>
    /// A map allowed or denied to a user or role (the admin permissions editor sends and reads
    /// these; a map with no entry is unset).
    /// </summary>
    public class ApplicationMap
    {
        /// <summary>
        /// The map's MapID in the configuration database.
        /// </summary>
        public int MapId { get; set; }

        /// <summary>
        /// The map's name, which the map-permission claim carries.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// True when allowed, false when denied.
        /// </summary>
        public bool Allowed { get; set; }
    }

    /// <summary>
    /// An add-in allowed or denied to a user or role (an add-in with no entry is unset).
    /// </summary>
    public class ApplicationAddIn
    {
        /// <summary>
        /// The add-in's AddInID in the configuration database, which the add-in claim carries.
        /// </summary>
        public int AddInId { get; set; }

        /// <summary>
        /// The add-in's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// True when allowed, false when denied.
        /// </summary>
        public bool Allowed { get; set; }
    }
}
