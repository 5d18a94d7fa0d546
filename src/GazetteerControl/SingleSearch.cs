using System.Configuration;

namespace Talbenor.Web.UI.GazetteerControl
{
    /// <summary>
    /// The <c>singlesearch</c> configuration section: the search connector class and the columns the search
    /// controls read from its results. For example:
    /// <code>
    /// &lt;singlesearch class="Talbenor.Web.UI.GazetteerControl.PostGISSingleSearch, Talbenor.Web.UI" connection="gazetteer" table="addresses"&gt;
    ///   &lt;results column="address" /&gt;
    ///   &lt;easting column="x" /&gt;
    ///   &lt;northing column="y" /&gt;
    ///   &lt;additionalColumns&gt;&lt;add column="uprn" alias="UPRN" /&gt;&lt;/additionalColumns&gt;
    /// &lt;/singlesearch&gt;
    /// </code>
    /// </summary>
    public class SingleSearch : ConfigurationSection
    {
        /// <summary>
        /// The assembly-qualified name of the <see cref="ISingleSearch"/> class that searches.
        /// </summary>
        [ConfigurationProperty("class")]
        public string SearchClass
        {
            get { return (string)this["class"]; }
            set { this["class"] = value; }
        }

        /// <summary>
        /// The name of the configuration store's database connection a database connector searches.
        /// </summary>
        [ConfigurationProperty("connection")]
        public string ConnectionName
        {
            get { return (string)this["connection"]; }
            set { this["connection"] = value; }
        }

        /// <summary>
        /// The table (optionally schema-qualified) a database connector searches.
        /// </summary>
        [ConfigurationProperty("table")]
        public string TableName
        {
            get { return (string)this["table"]; }
            set { this["table"] = value; }
        }

        /// <summary>
        /// The column whose text is matched and shown as the result.
        /// </summary>
        [ConfigurationProperty("results")]
        public SearchColumn ResultsColumn
        {
            get { return (SearchColumn)this["results"]; }
        }

        /// <summary>
        /// The column holding the result's easting.
        /// </summary>
        [ConfigurationProperty("easting")]
        public SearchColumn EastingColumn
        {
            get { return (SearchColumn)this["easting"]; }
        }

        /// <summary>
        /// The column holding the result's northing.
        /// </summary>
        [ConfigurationProperty("northing")]
        public SearchColumn NorthingColumn
        {
            get { return (SearchColumn)this["northing"]; }
        }

        /// <summary>
        /// Further columns passed to the client with each result.
        /// </summary>
        public SearchColumn[] AdditionalResultColumns
        {
            get
            {
                SearchColumnCollection columns = AdditionalColumns;
                SearchColumn[] result = new SearchColumn[columns.Count];
                columns.CopyTo(result, 0);
                return result;
            }
        }

        /// <summary>
        /// The <c>additionalColumns</c> element, as configured.
        /// </summary>
        [ConfigurationProperty("additionalColumns")]
        [ConfigurationCollection(typeof(SearchColumn))]
        public SearchColumnCollection AdditionalColumns
        {
            get { return (SearchColumnCollection)this["additionalColumns"]; }
        }
    }

    /// <summary>
    /// A column of a search's results: its name in the table and the alias it is returned under (when set).
    /// </summary>
    public class SearchColumn : ConfigurationElement
    {
        /// <summary>
        /// The column's name in the table.
        /// </summary>
        [ConfigurationProperty("column", IsKey = true)]
        public string ColumnName
        {
            get { return (string)this["column"]; }
            set { this["column"] = value; }
        }

        /// <summary>
        /// The name the column is returned under; the column name when empty.
        /// </summary>
        [ConfigurationProperty("alias")]
        public string Alias
        {
            get { return (string)this["alias"]; }
            set { this["alias"] = value; }
        }
    }

    /// <summary>
    /// The <c>additionalColumns</c> list of a <see cref="SingleSearch"/> section.
    /// </summary>
    public class SearchColumnCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Creates an empty column element.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new SearchColumn();
        }

        /// <summary>
        /// A column is keyed by its column name.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((SearchColumn)element).ColumnName;
        }
    }
}
