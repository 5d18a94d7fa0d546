using System;
using System.Collections.Generic;

namespace Talbenor.Configuration
{
    /// <summary>
    /// What every stored search of a map has.
    /// </summary>
    [Serializable]
    public partial class SearchDataBase
    {
        /// <summary>Creates a search with no icon, zoom level or projection (-1).</summary>
        public SearchDataBase()
        {
            IconId = -1;
            ZoomResolutionId = -1;
            ZoomScaleId = -1;
        }

        /// <summary>The search's id; -1 for a new one.</summary>
        public int SearchID { get; set; }

        /// <summary>The map it belongs to.</summary>
        public int MapID { get; set; }

        /// <summary>The map's name.</summary>
        public string MapName { get; set; }

        /// <summary>The search's name.</summary>
        public string Name { get; set; }

        /// <summary>The class (type name) that runs the search.</summary>
        public string ConnectorClass { get; set; }

        /// <summary>Icon of results; -1 for none.</summary>
        public int IconId { get; set; }

        /// <summary>Resolution zoomed to on a result; -1 for none.</summary>
        public int ZoomResolutionId { get; set; }

        /// <summary>Scale zoomed to on a result; -1 for none.</summary>
        public int ZoomScaleId { get; set; }
    }

    /// <summary>
    /// A column of a single search and the name it is shown under.
    /// </summary>
    [Serializable]
    public partial class SearchColumnData
    {
        /// <summary>The column's name.</summary>
        public string ColumnName { get; set; }

        /// <summary>The name shown.</summary>
        public string Alias { get; set; }
    }

    /// <summary>
    /// A stored search of a database table (or web service) through a search connector.
    /// </summary>
    [Serializable]
    public partial class SingleSearchData : SearchDataBase
    {
        /// <summary>Creates a search with no columns.</summary>
        public SingleSearchData()
        {
            ConnectionStringId = -1;
            ProjectionId = -1;
            SearchColumns = new SearchColumnData[0];
            ResultsColumns = new SearchColumnData[0];
            OrderByColumns = new SearchColumnData[0];
        }

        /// <summary>The connection searched; -1 for none.</summary>
        public int ConnectionStringId { get; set; }

        /// <summary>Whether matching is case sensitive.</summary>
        public bool CaseSensitive { get; set; }

        /// <summary>The table searched.</summary>
        public string TableName { get; set; }

        /// <summary>Column of result eastings.</summary>
        public string EastingColumn { get; set; }

        /// <summary>Column of result northings.</summary>
        public string NorthingColumn { get; set; }

        /// <summary>Column of the result text.</summary>
        public string ResultsColumn { get; set; }

        /// <summary>Projection of the coordinates; -1 for the map's.</summary>
        public int ProjectionId { get; set; }

        /// <summary>Columns matched.</summary>
        public SearchColumnData[] SearchColumns { get; set; }

        /// <summary>Extra columns shown with results.</summary>
        public SearchColumnData[] ResultsColumns { get; set; }

        /// <summary>Columns results are ordered by.</summary>
        public SearchColumnData[] OrderByColumns { get; set; }
    }

    /// <summary>
    /// A quick search as the search controls configure their client: <see cref="GetJSON"/>.
    /// </summary>
    [Serializable]
    public partial class SingleSearchConfigurationBase
    {
        /// <summary>Creates a search with no settings.</summary>
        public SingleSearchConfigurationBase()
        {
            Settings = new Dictionary<string, object>();
        }

        /// <summary>The search's id.</summary>
        public int SearchID { get; set; }

        /// <summary>The search's name.</summary>
        public string Name { get; set; }

        /// <summary>The map it belongs to.</summary>
        public string MapName { get; set; }

        /// <summary>The class (type name) that runs the search.</summary>
        public string SearchClass { get; set; }

        /// <summary>Icon of results; null for none.</summary>
        public ImageInfo Icon { get; set; }

        /// <summary>Resolution zoomed to on a result; 0 for none.</summary>
        public double ZoomResolution { get; set; }

        /// <summary>Scale zoomed to on a result; 0 for none.</summary>
        public double ZoomScale { get; set; }

        /// <summary>EPSG code of result coordinates.</summary>
        public string Projection { get; set; }

        /// <summary>Further settings of the kind of search (string, number or boolean values).</summary>
        public Dictionary<string, object> Settings { get; set; }

        /// <summary>
        /// The search for the client:
        /// <c>{ searchId: 1, name: '...', searchClass: '...', icon: {...}, zoomResolution: 0.5, ... }</c>.
        /// </summary>
        public virtual string GetJSON()
        {
            JsObjectBuilder b = new JsObjectBuilder()
                .Add("searchId", JsWriter.Num(SearchID))
                .Add("name", JsWriter.Str(Name))
                .Add("mapName", JsWriter.Str(MapName))
                .Add("searchClass", JsWriter.Str(SearchClass))
                .Add("icon", Icon == null ? "null" : Icon.ToJSON())
                .Add("zoomResolution", JsWriter.Num(ZoomResolution))
                .Add("zoomScale", JsWriter.Num(ZoomScale))
                .Add("projection", JsWriter.Str(Projection));
            if (Settings != null)
            {
                foreach (KeyValuePair<string, object> s in Settings)
                {
                    string value;
                    if (s.Value is bool)
                    {
                        value = JsWriter.Bool((bool)s.Value);
                    }
                    else if (s.Value is int)
                    {
                        value = JsWriter.Num((int)s.Value);
                    }
                    else if (s.Value is double)
                    {
                        value = JsWriter.Num((double)s.Value);
                    }
                    else
                    {
                        value = JsWriter.Str(s.Value == null ? null : Convert.ToString(s.Value, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    b.Add(JsWriter.Identifier(s.Key), value);
                }
            }
            return b.ToString();
        }
    }

    /// <summary>
    /// A filter of OS Open Names results by local type.
    /// </summary>
    [Serializable]
    public partial class OSOpenNameFilterType
    {
        /// <summary>The filter's id.</summary>
        public int FilterTypeID { get; set; }

        /// <summary>The local type name, e.g. "Postcode".</summary>
        public string Name { get; set; }
    }
}

namespace Talbenor.Configuration.Configuration
{
    /// <summary>
    /// A stored search of an Ordnance Survey API (OS Places or OS Open Names).
    /// </summary>
    [Serializable]
    public partial class OSSearchData : Talbenor.Configuration.SearchDataBase
    {
        /// <summary>"OSPlaces" or "OSOpenNames".</summary>
        public string Type { get; set; }

        /// <summary>Result property of the northing.</summary>
        public string NorthingProperty { get; set; }

        /// <summary>Result property of the easting.</summary>
        public string EastingProperty { get; set; }

        /// <summary>Result property shown.</summary>
        public string ResultProperty { get; set; }

        /// <summary>Second result property shown.</summary>
        public string SecondaryResultProperty { get; set; }

        /// <summary>Text between the result properties.</summary>
        public string ResultDelimiter { get; set; }

        /// <summary>The API key.</summary>
        public string ApiKey { get; set; }

        /// <summary>OS Open Names local type filter; -1 for none.</summary>
        public int LocalTypeFilterID { get; set; }
    }
}
