using System;
using System.Data;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Typed DataSet of the configuration rows the code reads as tables: maps, add-ins, bookmarks, icons and
    /// resolutions. Only the columns the code uses are declared; the readers fill them from the database.
    /// </summary>
    [Serializable]
    public partial class ConfigurationDataSet : DataSet
    {
        private readonly MapDataTable m_map;
        private readonly AddInsDataTable m_addIns;
        private readonly BookmarksDataTable m_bookmarks;
        private readonly IconsDataTable m_icons;
        private readonly ResolutionsDataTable m_resolutions;

        /// <summary>
        /// Creates the data set with its empty tables.
        /// </summary>
        public ConfigurationDataSet()
        {
            DataSetName = "ConfigurationDataSet";
            m_map = new MapDataTable();
            m_addIns = new AddInsDataTable();
            m_bookmarks = new BookmarksDataTable();
            m_icons = new IconsDataTable();
            m_resolutions = new ResolutionsDataTable();
            Tables.Add(m_map);
            Tables.Add(m_addIns);
            Tables.Add(m_bookmarks);
            Tables.Add(m_icons);
            Tables.Add(m_resolutions);
        }

        /// <summary>The maps.</summary>
        public MapDataTable Map { get { return m_map; } }

        /// <summary>The add-ins.</summary>
        public AddInsDataTable AddIns { get { return m_addIns; } }

        /// <summary>The bookmarks.</summary>
        public BookmarksDataTable Bookmarks { get { return m_bookmarks; } }

        /// <summary>The icons.</summary>
        public IconsDataTable Icons { get { return m_icons; } }

        /// <summary>The resolutions.</summary>
        public ResolutionsDataTable Resolutions { get { return m_resolutions; } }

        /// <summary>
        /// Base of the typed tables: row access by index, row count and typed row creation.
        /// </summary>
        /// <typeparam name="TRow">Row type.</typeparam>
        [Serializable]
        public abstract class ConfigurationTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
        {
            /// <summary>
            /// Creates the named table.
            /// </summary>
            /// <param name="tableName">Table name.</param>
            protected ConfigurationTable(string tableName)
            {
                TableName = tableName;
            }

            /// <summary>Number of rows.</summary>
            public int Count
            {
                get { return Rows.Count; }
            }

            /// <summary>The row at an index.</summary>
            /// <param name="index">Row index.</param>
            /// <returns>The row.</returns>
            public TRow this[int index]
            {
                get { return (TRow)Rows[index]; }
            }

            /// <summary>Adds a column.</summary>
            /// <param name="name">Column name.</param>
            /// <param name="type">Column type.</param>
            /// <returns>The column.</returns>
            protected DataColumn AddColumn(string name, Type type)
            {
                DataColumn column = new DataColumn(name, type);
                Columns.Add(column);
                return column;
            }

            /// <summary>The row type.</summary>
            /// <returns>typeof(TRow).</returns>
            protected override Type GetRowType()
            {
                return typeof(TRow);
            }
        }

        /// <summary>
        /// The maps: MapID, MapName, Description, DefaultMap, AllowAnonymousAccess.
        /// </summary>
        [Serializable]
        public class MapDataTable : ConfigurationTable<MapRow>
        {
            /// <summary>Creates the empty table.</summary>
            public MapDataTable()
                : base("Map")
            {
                MapIDColumn = AddColumn("MapID", typeof(long));
                MapNameColumn = AddColumn("MapName", typeof(string));
                DescriptionColumn = AddColumn("Description", typeof(string));
                DefaultMapColumn = AddColumn("DefaultMap", typeof(bool));
                AllowAnonymousAccessColumn = AddColumn("AllowAnonymousAccess", typeof(bool));
            }

            /// <summary>MapID column.</summary>
            public DataColumn MapIDColumn { get; private set; }

            /// <summary>MapName column.</summary>
            public DataColumn MapNameColumn { get; private set; }

            /// <summary>Description column.</summary>
            public DataColumn DescriptionColumn { get; private set; }

            /// <summary>DefaultMap column.</summary>
            public DataColumn DefaultMapColumn { get; private set; }

            /// <summary>AllowAnonymousAccess column.</summary>
            public DataColumn AllowAnonymousAccessColumn { get; private set; }

            /// <summary>Makes a typed row.</summary>
            /// <param name="builder">Row builder.</param>
            /// <returns>The row.</returns>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new MapRow(builder);
            }

            /// <summary>Makes an empty table of this kind.</summary>
            /// <returns>The table.</returns>
            protected override DataTable CreateInstance()
            {
                return new MapDataTable();
            }
        }

        /// <summary>A map.</summary>
        public class MapRow : DataRow
        {
            private readonly MapDataTable m_table;

            internal MapRow(DataRowBuilder builder)
                : base(builder)
            {
                m_table = (MapDataTable)Table;
            }

            /// <summary>Map ID.</summary>
            public long MapID
            {
                get { return (long)this[m_table.MapIDColumn]; }
                set { this[m_table.MapIDColumn] = value; }
            }

            /// <summary>Map name.</summary>
            public string MapName
            {
                get { return (string)this[m_table.MapNameColumn]; }
                set { this[m_table.MapNameColumn] = value; }
            }

            /// <summary>Map description (empty when not set).</summary>
            public string Description
            {
                get { return IsNull(m_table.DescriptionColumn) ? string.Empty : (string)this[m_table.DescriptionColumn]; }
                set { this[m_table.DescriptionColumn] = value; }
            }

            /// <summary>Whether the map is the default map.</summary>
            public bool DefaultMap
            {
                get { return (bool)this[m_table.DefaultMapColumn]; }
                set { this[m_table.DefaultMapColumn] = value; }
            }

            /// <summary>Whether anonymous users may open the map.</summary>
            public bool AllowAnonymousAccess
            {
                get { return (bool)this[m_table.AllowAnonymousAccessColumn]; }
                set { this[m_table.AllowAnonymousAccessColumn] = value; }
            }

            /// <summary>Whether DefaultMap is NULL.</summary>
            /// <returns>True when NULL.</returns>
            public bool IsDefaultMapNull()
            {
                return IsNull(m_table.DefaultMapColumn);
            }

            /// <summary>Whether AllowAnonymousAccess is NULL.</summary>
            /// <returns>True when NULL.</returns>
            public bool IsAllowAnonymousAccessNull()
            {
                return IsNull(m_table.AllowAnonymousAccessColumn);
            }
        }

        /// <summary>
        /// Add-ins: AddInID, AddInName and, for a map's add-ins, Allowed.
        /// </summary>
        [Serializable]
        public class AddInsDataTable : ConfigurationTable<AddInsRow>
        {
            /// <summary>Creates the empty table.</summary>
            public AddInsDataTable()
                : base("AddIns")
            {
                AddInIDColumn = AddColumn("AddInID", typeof(int));
                AddInNameColumn = AddColumn("AddInName", typeof(string));
                AllowedColumn = AddColumn("Allowed", typeof(bool));
            }

            /// <summary>AddInID column.</summary>
            public DataColumn AddInIDColumn { get; private set; }

            /// <summary>AddInName column.</summary>
            public DataColumn AddInNameColumn { get; private set; }

            /// <summary>Allowed column.</summary>
            public DataColumn AllowedColumn { get; private set; }

            /// <summary>Makes a typed row.</summary>
            /// <param name="builder">Row builder.</param>
            /// <returns>The row.</returns>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AddInsRow(builder);
            }

            /// <summary>Makes an empty table of this kind.</summary>
            /// <returns>The table.</returns>
            protected override DataTable CreateInstance()
            {
                return new AddInsDataTable();
            }
        }

        /// <summary>An add-in.</summary>
        public class AddInsRow : DataRow
        {
            private readonly AddInsDataTable m_table;

            internal AddInsRow(DataRowBuilder builder)
                : base(builder)
            {
                m_table = (AddInsDataTable)Table;
            }

            /// <summary>Add-in ID.</summary>
            public int AddInID
            {
                get { return (int)this[m_table.AddInIDColumn]; }
                set { this[m_table.AddInIDColumn] = value; }
            }

            /// <summary>Add-in (assembly) name.</summary>
            public string AddInName
            {
                get { return (string)this[m_table.AddInNameColumn]; }
                set { this[m_table.AddInNameColumn] = value; }
            }

            /// <summary>Whether the add-in is allowed on the map (false when not read for a map).</summary>
            public bool Allowed
            {
                get { return !IsAllowedNull() && (bool)this[m_table.AllowedColumn]; }
                set { this[m_table.AllowedColumn] = value; }
            }

            /// <summary>Whether Allowed is NULL (the add-in was not read for a map).</summary>
            /// <returns>True when NULL.</returns>
            public bool IsAllowedNull()
            {
                return IsNull(m_table.AllowedColumn);
            }
        }

        /// <summary>
        /// A map's bookmarks: ExtentID, Name, MinX, MinY, MaxX, MaxY.
        /// </summary>
        [Serializable]
        public class BookmarksDataTable : ConfigurationTable<BookmarksRow>
        {
            /// <summary>Creates the empty table.</summary>
            public BookmarksDataTable()
                : base("Bookmarks")
            {
                AddColumn("ExtentID", typeof(int));
                AddColumn("Name", typeof(string));
                AddColumn("MinX", typeof(double));
                AddColumn("MinY", typeof(double));
                AddColumn("MaxX", typeof(double));
                AddColumn("MaxY", typeof(double));
            }

            /// <summary>Makes a typed row.</summary>
            /// <param name="builder">Row builder.</param>
            /// <returns>The row.</returns>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new BookmarksRow(builder);
            }

            /// <summary>Makes an empty table of this kind.</summary>
            /// <returns>The table.</returns>
            protected override DataTable CreateInstance()
            {
                return new BookmarksDataTable();
            }
        }

        /// <summary>A bookmark.</summary>
        public class BookmarksRow : DataRow
        {
            internal BookmarksRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>Extent ID of the bookmark.</summary>
            public int ExtentID { get { return (int)this["ExtentID"]; } }

            /// <summary>Bookmark name.</summary>
            public string Name { get { return (string)this["Name"]; } }

            /// <summary>Minimum X.</summary>
            public double MinX { get { return (double)this["MinX"]; } }

            /// <summary>Minimum Y.</summary>
            public double MinY { get { return (double)this["MinY"]; } }

            /// <summary>Maximum X.</summary>
            public double MaxX { get { return (double)this["MaxX"]; } }

            /// <summary>Maximum Y.</summary>
            public double MaxY { get { return (double)this["MaxY"]; } }
        }

        /// <summary>
        /// Icons: IconID, Name, IconFile, IconWidth, IconHeight, OffsetX, OffsetY.
        /// </summary>
        [Serializable]
        public class IconsDataTable : ConfigurationTable<IconsRow>
        {
            /// <summary>Creates the empty table.</summary>
            public IconsDataTable()
                : base("Icons")
            {
                AddColumn("IconID", typeof(int));
                AddColumn("Name", typeof(string));
                AddColumn("IconFile", typeof(string));
                AddColumn("IconWidth", typeof(int));
                AddColumn("IconHeight", typeof(int));
                AddColumn("OffsetX", typeof(int));
                AddColumn("OffsetY", typeof(int));
            }

            /// <summary>Makes a typed row.</summary>
            /// <param name="builder">Row builder.</param>
            /// <returns>The row.</returns>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new IconsRow(builder);
            }

            /// <summary>Makes an empty table of this kind.</summary>
            /// <returns>The table.</returns>
            protected override DataTable CreateInstance()
            {
                return new IconsDataTable();
            }
        }

        /// <summary>An icon.</summary>
        public class IconsRow : DataRow
        {
            internal IconsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>Icon ID.</summary>
            public int IconID { get { return (int)this["IconID"]; } }

            /// <summary>Icon name.</summary>
            public string Name { get { return (string)this["Name"]; } }

            /// <summary>Image file name.</summary>
            public string IconFile { get { return (string)this["IconFile"]; } }

            /// <summary>Width in pixels.</summary>
            public int IconWidth { get { return (int)this["IconWidth"]; } }

            /// <summary>Height in pixels.</summary>
            public int IconHeight { get { return (int)this["IconHeight"]; } }

            /// <summary>X offset of the anchor in pixels.</summary>
            public int OffsetX { get { return (int)this["OffsetX"]; } }

            /// <summary>Y offset of the anchor in pixels.</summary>
            public int OffsetY { get { return (int)this["OffsetY"]; } }
        }

        /// <summary>
        /// A map's resolutions: ResolutionID, Resolution, in resolution order.
        /// </summary>
        [Serializable]
        public class ResolutionsDataTable : ConfigurationTable<ResolutionsRow>
        {
            /// <summary>Creates the empty table.</summary>
            public ResolutionsDataTable()
                : base("Resolutions")
            {
                AddColumn("ResolutionID", typeof(int));
                AddColumn("Resolution", typeof(double));
            }

            /// <summary>Makes a typed row.</summary>
            /// <param name="builder">Row builder.</param>
            /// <returns>The row.</returns>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ResolutionsRow(builder);
            }

            /// <summary>Makes an empty table of this kind.</summary>
            /// <returns>The table.</returns>
            protected override DataTable CreateInstance()
            {
                return new ResolutionsDataTable();
            }
        }

        /// <summary>A resolution.</summary>
        public class ResolutionsRow : DataRow
        {
            internal ResolutionsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>Resolution ID.</summary>
            public int ResolutionID { get { return (int)this["ResolutionID"]; } }

            /// <summary>Map units per pixel.</summary>
            public double Resolution { get { return (double)this["Resolution"]; } }
        }
    }
}
