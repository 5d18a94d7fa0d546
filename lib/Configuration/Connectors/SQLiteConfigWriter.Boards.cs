/*
 * Saves and removes notice boards with their columns, notices and layers, and the search
 * definitions of the configuration database: connector-based searches and OS Places or OS Open
 * Names searches. Most single-row writes go through SaveRow, which builds a parameterised INSERT
 * or UPDATE from column name/value pairs. Save and Remove wrap a single write in its own
 * connection and Commit. Searches are read back with ReadOSSearch or ReadSingleSearch; both share
 * ReadSearchBase and the Text and Id helpers, which map a database NULL to null and -1. Copying a
 * search duplicates its row with CopyRows and points the copy at the target map; for a connector
 * search, its column rows are duplicated too.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Talbenor.Configuration.Configuration;

namespace Talbenor.Configuration.Connectors
{
    public partial class SQLiteConfigWriter
    {
        /// <summary>
        /// Inserts (id &lt;= 0) or updates one row of <paramref name="table"/>.
        /// </summary>
        /// <param name="columns">Column name / value pairs (the names are this class's constants).</param>
        /// <returns>The row's id, or 0 when no row has the id.</returns>
        private static int SaveRow(SqliteDb db, string table, string idColumn, int id, params object[] columns)
        {
            // columns holds names and values in turn, and an odd count makes columns[i + 1] throw
            // IndexOutOfRangeException. Example: ("Name", "A", "EpsgCode", 27700) gives names
            // [Name, EpsgCode] and parameters [@Name, "A", @EpsgCode, 27700].
            var names = new List<string>();
            var parameters = new List<object>();
            for (int i = 0; i < columns.Length; i += 2)
            {
                names.Add((string)columns[i]);
                parameters.Add("@" + columns[i]);
                parameters.Add(columns[i + 1]);
            }
            if (id <= 0)
            {
                // For that example the SQL is INSERT INTO NoticeBoards (Name, EpsgCode) VALUES
                // (@Name, @EpsgCode), and the new row's id is whatever Insert returns.
                return db.Insert($"INSERT INTO {table} ({string.Join(", ", names)}) VALUES (@{string.Join(", @", names)})", parameters.ToArray());
            }
            // @RowID is not among the column names the callers here pass, so it does not clash
            // with the SET parameters.
            parameters.Add("@RowID");
            parameters.Add(id);
            // Example: UPDATE NoticeBoards SET Name = @Name, EpsgCode = @EpsgCode WHERE
            // NoticeBoardID = @RowID. When no row has the id, 0 is returned instead of the id.
            return db.Execute($"UPDATE {table} SET {string.Join(", ", names.Select(n => $"{n} = @{n}"))} WHERE {idColumn} = @RowID", parameters.ToArray()) > 0 ? id : 0;
        }

        /// <summary>
        /// Wraps SaveRow in its own connection and commits. It returns SaveRow's result: the new id
        /// after an insert, the same id after an update, or 0 when no row had the id.
        /// </summary>
        private int Save(string table, string idColumn, int id, params object[] columns)
        {
            using (var db = Open())
            {
                id = SaveRow(db, table, idColumn, id, columns);
                db.Commit();
                return id;
            }
        }

        /// <summary>
        /// Deletes one row by id in its own connection and commits; it returns false when no row
        /// had the id. The table and column names are placed into the SQL text.
        /// </summary>
        private bool Remove(string table, string idColumn, int id)
        {
            using (var db = Open())
            {
                int removed = db.Execute($"DELETE FROM {table} WHERE {idColumn} = @ID", "@ID", id);
                db.Commit();
                return removed > 0;
            }
        }

        // ---- Notice boards --------------------------------------------------------------------------

        /// <summary>
        /// Adds (NoticeBoardID &lt;= 0) or updates a notice board.
        /// </summary>
        /// <returns>The board with its id set.</returns>
        public NoticeBoardData AddUpdateNoticeBoard(NoticeBoardData noticeBoard)
        {
            // The result replaces NoticeBoardID, so a board whose id matched no row comes back
            // with id 0.
            noticeBoard.NoticeBoardID = Save("NoticeBoards", "NoticeBoardID", noticeBoard.NoticeBoardID,
                                             "Name", noticeBoard.Name, "LocalKnowledgeID", Ref(noticeBoard.LocalKnowledgeID), "EpsgCode", noticeBoard.EpsgCode);
            return noticeBoard;
        }

        /// <summary>
        /// Adds (NoticeBoardColumnID &lt;= 0) or updates a column of a notice board.
        /// </summary>
        /// <returns>The column with its id set.</returns>
        public NoticeBoardColumnData AddUpdateNoticeBoardColumn(NoticeBoardColumnData column)
        {
            // The ColumnOrder property is stored in the ColumnIndex column.
            column.NoticeBoardColumnID = Save("NoticeBoardColumns", "NoticeBoardColumnID", column.NoticeBoardColumnID,
                                              "NoticeBoardID", column.NoticeBoardID, "ColumnIndex", column.ColumnOrder);
            return column;
        }

        /// <summary>
        /// Adds (NoticeBoardNoticeID &lt;= 0) or updates a notice of a column.
        /// </summary>
        /// <returns>The notice with its id set.</returns>
        public NoticeBoardNoticeData AddUpdateNoticeBoardNotice(NoticeBoardNoticeData notice)
        {
            // NoticeOrder is stored as NoticeIndex. The notice is tied to the column given by
            // NoticeBoardColumnID.
            notice.NoticeBoardNoticeID = Save("NoticeBoardNotices", "NoticeBoardNoticeID", notice.NoticeBoardNoticeID,
                                              "NoticeBoardColumnID", notice.NoticeBoardColumnID, "Title", notice.Title,
                                              "TemplateID", Ref(notice.TemplateId), "NoticeIndex", notice.NoticeOrder);
            return notice;
        }

        /// <summary>
        /// Adds (NoticeBoardLayerID &lt;= 0) or updates a layer a notice searches.
        /// </summary>
        /// <returns>The layer with its id set.</returns>
        public NoticeBoardLayerData AddUpdateNoticeBoardLayer(NoticeBoardLayerData layer)
        {
            // Radius and MaxResults are stored as given; no range is checked here.
            layer.NoticeBoardLayerID = Save("NoticeBoardLayers", "NoticeBoardLayerID", layer.NoticeBoardLayerID,
                                            "NoticeBoardNoticeID", layer.NoticeBoardNoticeID, "OverlayName", layer.OverlayName,
                                            "Radius", layer.Radius, "MaxResults", layer.MaxResults);
            return layer;
        }

        /// <summary>Removes a notice board with its columns, notices and layers.</summary>
        public bool RemoveNoticeBoard(int noticeBoardId) => Remove("NoticeBoards", "NoticeBoardID", noticeBoardId);

        /// <summary>Removes a notice board column with its notices.</summary>
        public bool RemoveNoticeBoardColumn(int columnId) => Remove("NoticeBoardColumns", "NoticeBoardColumnID", columnId);

        /// <summary>Removes a notice with its layers.</summary>
        public bool RemoveNoticeBoardNotice(int noticeId) => Remove("NoticeBoardNotices", "NoticeBoardNoticeID", noticeId);

        /// <summary>Removes a notice layer.</summary>
        public bool RemoveNoticeBoardLayer(int layerId) => Remove("NoticeBoardLayers", "NoticeBoardLayerID", layerId);

        // ---- Searches -------------------------------------------------------------------------------

        /// <summary>The search class the admin gives OS Places searches.</summary>
        public const string OSPlacesClass = "OSPlaces";

        /// <summary>The search class the admin gives OS Open Names searches.</summary>
        public const string OSOpenNamesClass = "OSOpenNames";

        /// <summary>
        /// Adds (SearchID &lt;= 0) or updates a connector-based search with its columns.
        /// </summary>
        /// <returns>The search with its id set.</returns>
        public SingleSearchData AddUpdateSingleSearch(SingleSearchData search)
        {
            using (var db = Open())
            {
                // A map id above zero wins; otherwise a given map name is looked up with GetMapId.
                // Example: MapID -1 with MapName "Town" gives Town's id, while MapID -1 with no
                // name keeps -1.
                int mapId = search.MapID > 0 || search.MapName == null ? search.MapID : GetMapId(db, search.MapName);
                // Runs on this connection rather than through Save, so the search row and its
                // column rows are committed together.
                search.SearchID = SaveRow(db, "SingleSearches", "SearchID", search.SearchID,
                    "MapID", Ref(mapId), "Name", search.Name, "ConnectorClass", search.ConnectorClass,
                    "ConnectionStringID", Ref(search.ConnectionStringId), "TableName", search.TableName, "ResultsColumn", search.ResultsColumn,
                    "EastingColumn", search.EastingColumn, "NorthingColumn", search.NorthingColumn, "ZoomResolutionID", Ref(search.ZoomResolutionId),
                    "ZoomScaleID", Ref(search.ZoomScaleId), "IconID", Ref(search.IconId), "CaseSensitive", search.CaseSensitive,
                    "ProjectionID", Ref(search.ProjectionId));
                // SearchID is 0 when an update found no row; in that case the column rows are left
                // untouched.
                if (search.SearchID > 0)
                {
                    // Column rows are replaced rather than reconciled: all of them are deleted,
                    // then the three lists are written again, each row tagged with its list type.
                    db.Execute("DELETE FROM SingleSearchColumns WHERE SearchID = @ID", "@ID", search.SearchID);
                    SaveSearchColumns(db, search.SearchID, "search", search.SearchColumns);
                    SaveSearchColumns(db, search.SearchID, "results", search.ResultsColumns);
                    SaveSearchColumns(db, search.SearchID, "orderby", search.OrderByColumns);
                }
                db.Commit();
                return search;
            }
        }

        private static void SaveSearchColumns(SqliteDb db, int searchId, string columnType, SearchColumnData[] columns)
        {
            // A null array writes nothing. The loop index becomes ColumnIndex, so each list keeps
            // its order when ReadSingleSearch sorts by ColumnIndex and filters by type.
            for (int i = 0; columns != null && i < columns.Length; i++)
            {
                db.Execute("INSERT INTO SingleSearchColumns (SearchID, ColumnName, Alias, ColumnIndex, ColumnType) VALUES (@ID, @Name, @Alias, @Index, @Type)",
                           "@ID", searchId, "@Name", columns[i].ColumnName, "@Alias", columns[i].Alias, "@Index", i, "@Type", columnType);
            }
        }

        /// <summary>Removes a connector-based search.</summary>
        public bool RemoveSingleSearch(int searchId) => Remove("SingleSearches", "SearchID", searchId);

        /// <summary>Removes an OS Open Names search.</summary>
        public bool RemoveOSSearch(int searchId) => Remove("OSOpenNamesSearches", "SearchID", searchId);

        /// <summary>Removes an OS Places search.</summary>
        public bool RemoveOSPlaces(int searchId) => Remove("OSPlacesSearches", "SearchID", searchId);

        /// <summary>
        /// Adds (add) or updates (searchId) an OS Places or OS Open Names search; localTypeFilterId is
        /// only stored for OS Open Names.
        /// </summary>
        /// <returns>The search as stored.</returns>
        public OSSearchData AddUpdateOSSearch(bool add, string searchClass, string name, int searchId, int mapId, int zoomResolutionId, int iconId, int zoomScaleId, string northingProperty, string eastingProperty, string resultProperty, string apiKey, int localTypeFilterId, string secondaryResultProperty, string resultDelimiter)
        {
            // Any class other than OSOpenNamesClass is written to the OS Places table.
            bool openNames = searchClass == OSOpenNamesClass;
            string table = openNames ? "OSOpenNamesSearches" : "OSPlacesSearches";
            var columns = new List<object>
            {
                "MapID", Ref(mapId), "Name", name, "ZoomResolutionID", Ref(zoomResolutionId), "IconID", Ref(iconId), "ZoomScaleID", Ref(zoomScaleId),
                "NorthingProperty", northingProperty, "EastingProperty", eastingProperty, "ResultProperty", resultProperty, "ApiKey", apiKey,
                "SecondaryResultProperty", secondaryResultProperty, "ResultDelimiter", resultDelimiter
            };
            if (openNames)
            {
                // Only OS Open Names rows get a value for LocalTypeFilterID.
                columns.AddRange(new object[] { "LocalTypeFilterID", Ref(localTypeFilterId) });
            }
            using (var db = Open())
            {
                // When add is true, -1 is passed as the id, which forces an insert whatever
                // searchId holds.
                int id = SaveRow(db, table, "SearchID", add ? -1 : searchId, columns.ToArray());
                // The stored row is read back on the same connection, together with its map name;
                // a result of 0 from SaveRow gives null.
                var search = id > 0 ? ReadOSSearch(db, searchClass, id) : null;
                db.Commit();
                return search;
            }
        }

        /// <summary>
        /// Copies a search (of the given class) to another map.
        /// </summary>
        /// <returns>The copy, or null when there is no such search.</returns>
        public SearchDataBase CopySearch(int searchId, int mapId, string searchClass)
        {
            using (var db = Open())
            {
                SearchDataBase copy = null;
                // Only the two OS class names select an OS table; any other class is treated as a
                // connector-based search.
                if (searchClass == OSPlacesClass || searchClass == OSOpenNamesClass)
                {
                    string table = searchClass == OSOpenNamesClass ? "OSOpenNamesSearches" : "OSPlacesSearches";
                    // The copy's id is read from the result under the original searchId. An empty
                    // result means no row had that id, and copy stays null.
                    var ids = db.CopyRows(table, "SearchID", "SearchID", searchId, searchId);
                    if (ids.Count > 0)
                    {
                        int newId = (int)ids[searchId];
                        // The copy is then moved to the target map; its other columns keep the
                        // original's values.
                        db.Execute($"UPDATE {table} SET MapID = @MapID WHERE SearchID = @ID", "@MapID", mapId, "@ID", newId);
                        copy = ReadOSSearch(db, searchClass, newId);
                    }
                }
                else
                {
                    var ids = db.CopyRows("SingleSearches", "SearchID", "SearchID", searchId, searchId);
                    if (ids.Count > 0)
                    {
                        int newId = (int)ids[searchId];
                        db.Execute("UPDATE SingleSearches SET MapID = @MapID WHERE SearchID = @ID", "@MapID", mapId, "@ID", newId);
                        // The original's column rows are copied too and attached to newId, so the
                        // copy keeps the same search, results and order-by columns.
                        db.CopyRows("SingleSearchColumns", "SearchColumnID", "SearchID", searchId, newId);
                        copy = ReadSingleSearch(db, newId);
                    }
                }
                // Commit runs even when nothing was copied.
                db.Commit();
                return copy;
            }
        }

        private static OSSearchData ReadOSSearch(SqliteDb db, string searchClass, int searchId)
        {
            bool openNames = searchClass == OSOpenNamesClass;
            // The LEFT JOIN keeps searches whose map is missing or NULL; MapName is then null.
            var rows = db.Query($"SELECT s.*, m.MapName FROM {(openNames ? "OSOpenNamesSearches" : "OSPlacesSearches")} s LEFT JOIN Map m ON m.MapID = s.MapID WHERE s.SearchID = @ID",
                                "@ID", searchId);
            if (rows.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = rows.Rows[0];
            // LocalTypeFilterID is set to -1 for OS Places searches, since only OS Open Names rows
            // store it.
            var search = new OSSearchData
            {
                Type = searchClass,
                NorthingProperty = Text(row["NorthingProperty"]),
                EastingProperty = Text(row["EastingProperty"]),
                ResultProperty = Text(row["ResultProperty"]),
                SecondaryResultProperty = Text(row["SecondaryResultProperty"]),
                ResultDelimiter = Text(row["ResultDelimiter"]),
                ApiKey = Text(row["ApiKey"]),
                LocalTypeFilterID = openNames ? Id(row["LocalTypeFilterID"]) : -1
            };
            ReadSearchBase(search, row, searchClass);
            return search;
        }

        private static SingleSearchData ReadSingleSearch(SqliteDb db, int searchId)
        {
            // Expects the row to exist, because Rows[0] throws when there is none; CopySearch
            // calls this only after a copy was made.
            DataRow row = db.Query("SELECT s.*, m.MapName FROM SingleSearches s LEFT JOIN Map m ON m.MapID = s.MapID WHERE s.SearchID = @ID", "@ID", searchId).Rows[0];
            // CaseSensitive is true only for a stored value above zero; a NULL becomes -1 and so
            // gives false.
            var search = new SingleSearchData
            {
                ConnectionStringId = Id(row["ConnectionStringID"]),
                CaseSensitive = Id(row["CaseSensitive"]) > 0,
                TableName = Text(row["TableName"]),
                EastingColumn = Text(row["EastingColumn"]),
                NorthingColumn = Text(row["NorthingColumn"]),
                ResultsColumn = Text(row["ResultsColumn"]),
                ProjectionId = Id(row["ProjectionID"])
            };
            ReadSearchBase(search, row, Text(row["ConnectorClass"]));
            var columns = db.Query("SELECT ColumnName, Alias, ColumnType FROM SingleSearchColumns WHERE SearchID = @ID ORDER BY ColumnIndex", "@ID", searchId).Rows.Cast<DataRow>();
            // The column rows are queried once and then filtered per type. ORDER BY ColumnIndex
            // keeps each list in its stored order, and a type with no rows gives an empty array.
            Func<string, SearchColumnData[]> ofType = type => columns.Where(c => Text(c["ColumnType"]) == type)
                                                                     .Select(c => new SearchColumnData { ColumnName = Text(c["ColumnName"]), Alias = Text(c["Alias"]) }).ToArray();
            search.SearchColumns = ofType("search");
            search.ResultsColumns = ofType("results");
            search.OrderByColumns = ofType("orderby");
            return search;
        }

        /// <summary>
        /// ConnectorClass comes from the caller: the class name for OS searches and the
        /// ConnectorClass column for connector searches.
        /// </summary>
        private static void ReadSearchBase(SearchDataBase search, DataRow row, string searchClass)
        {
            search.SearchID = Id(row["SearchID"]);
            search.MapID = Id(row["MapID"]);
            search.MapName = Text(row["MapName"]);
            search.Name = Text(row["Name"]);
            search.ConnectorClass = searchClass;
            search.IconId = Id(row["IconID"]);
            search.ZoomResolutionId = Id(row["ZoomResolutionID"]);
            search.ZoomScaleId = Id(row["ZoomScaleID"]);
        }

        private static string Text(object value)
        {
            // A database NULL becomes null; any other value is formatted with the invariant
            // culture.
            return value == DBNull.Value ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static int Id(object value)
        {
            // A database NULL becomes -1, in line with the zero-or-less "no id" rule of the
            // add-or-update methods.
            return value == DBNull.Value ? -1 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
