using System;
using System.Data;

namespace Talbenor.Web.UI.GazetteerControl
{
    /// <summary>
    /// A search connector for the single-search and quick-search controls, created by reflection from the
    /// <c>singlesearch</c> section's class (a public parameterless constructor). The admin pages find every class
    /// implementing it and offer those not <see cref="Ignore"/>d.
    /// </summary>
    public interface ISingleSearch
    {
        /// <summary>
        /// The items matching <paramref name="filter"/>, from index <paramref name="start"/> up to (not
        /// including) <paramref name="end"/>, as the first table of the set, with the columns the
        /// <c>singlesearch</c> section names (by alias where one is set).
        /// </summary>
        DataSet GetItems(string filter, int start, int end);

        /// <summary>
        /// True when the admin pages should not offer this connector.
        /// </summary>
        bool Ignore { get; }

        /// <summary>
        /// The class that holds this connector's configuration.
        /// </summary>
        Type ConfigurationClass { get; }

        /// <summary>
        /// The resource key of the connector's display name in the admin pages.
        /// </summary>
        string ConnectorResXTag { get; }

        /// <summary>
        /// The tables of the named connection of the configuration store.
        /// </summary>
        string[] GetTables(string connectionName);

        /// <summary>
        /// The columns of <paramref name="table"/> in the named connection of the configuration store.
        /// </summary>
        string[] GetColumns(string connectionName, string table);
    }
}
