/*
 * Reads configuration records from a database through Query and turns each returned DataRow into a
 * data object. The flat readers (icons, watermarks, templates, local knowledge, report-it, notice
 * boards, searches, connections, projections, proxy hosts, print templates) run one query each, or
 * a few for parent and child tables, and return arrays in the SQL order. The builders
 * GetLocalKnowledge, GetReportConfiguration, GetNoticeBoardConfiguration and
 * GetSearchConfigurations call those readers, pick one record by ID or name in memory, and resolve
 * its reference IDs against lookup dictionaries. A NULL reference column becomes -1 through
 * GetRefId. The builders treat -1, or any ID with no matching row, as "none".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Talbenor.Configuration.Configuration;
using Talbenor.Configuration.ConnectionStrings;
using Talbenor.Configuration.Proxy;
using Talbenor.Configuration.Reporting;
using Talbenor.Configuration.Security;

namespace Talbenor.Configuration.Connectors
{
    /// <summary>
    /// Reading of images, templates, local knowledge, report-it, notice boards, searches, connections and site
    /// settings.
    /// </summary>
    public partial class SQLiteConfigReader
    {
        /// <summary>Every icon.</summary>
        /// <returns>The icons.</returns>
        public ImageInfo[] GetIcons()
        {
            // Sorting by Name and then IconID gives icons with equal names a stable order. Each
            // row is mapped by ToIcon.
            return Query("SELECT IconID, Name, IconFile, IconWidth, IconHeight, OffsetX, OffsetY FROM Icons ORDER BY Name, IconID").Rows
                .Cast<DataRow>().Select(ToIcon).ToArray();
        }

        /// <summary>Every watermark image.</summary>
        /// <returns>The watermarks.</returns>
        public ImageInfo[] GetWatermarks()
        {
            // Watermarks reuse ImageInfo with both offsets set to 0. The row's WatermarkID is
            // passed as the last constructor argument, and the display name is set separately from
            // the file name.
            return Query("SELECT WatermarkID, Name, FileName, Width, Height FROM Watermarks ORDER BY Name, WatermarkID").Rows.Cast<DataRow>()
                .Select(r => new ImageInfo(GetString(r, "FileName"), GetInt(r, "Width"), GetInt(r, "Height"), 0, 0, GetInt(r, "WatermarkID")) { ImageName = GetString(r, "Name") })
                .ToArray();
        }

        /// <summary>Every template.</summary>
        /// <returns>The templates, by name.</returns>
        public TemplateData[] GetAllTemplates()
        {
            // Templates with the same name stay apart here because each keeps its TemplateId. The
            // builders below key their output by TemplateName, though, so equal names collapse
            // there.
            return Query("SELECT TemplateID, TemplateName, TemplateHtml FROM Templates ORDER BY TemplateName, TemplateID").Rows.Cast<DataRow>()
                .Select(r => new TemplateData { TemplateId = GetInt(r, "TemplateID"), TemplateName = GetString(r, "TemplateName"), TemplateHtml = GetString(r, "TemplateHtml") })
                .ToArray();
        }

        /// <summary>Every local knowledge configuration.</summary>
        /// <returns>The configurations, by name.</returns>
        public LocalKnowledgeData[] GetLocalKnowledgeData()
        {
            // The three template references go through GetRefId, so a configuration with no
            // template set holds -1 instead of a NULL.
            return Query("SELECT * FROM LocalKnowledge ORDER BY Name, LocalKnowledgeID").Rows.Cast<DataRow>()
                .Select(r => new LocalKnowledgeData
                {
                    LocalKnowledgeID = GetInt(r, "LocalKnowledgeID"),
                    Name = GetString(r, "Name"),
                    SwdPath = GetString(r, "SwdPath"),
                    NothingFoundTemplateId = GetRefId(r, "NothingFoundTemplateID"),
                    FullTemplateId = GetRefId(r, "FullTemplateID"),
                    SummaryTemplateId = GetRefId(r, "SummaryTemplateID")
                }).ToArray();
        }

        /// <summary>The layer templates of a local knowledge configuration.</summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        /// <returns>The layer templates.</returns>
        public LayerTemplateData[] GetLocalKnowledgeLayerTemplates(int localKnowledgeId)
        {
            // Only the layers whose LocalKnowledgeID equals the argument are returned, ordered by
            // LayerTemplateID. An unknown ID gives an empty array.
            return Query("SELECT * FROM LocalKnowledgeLayerTemplates WHERE LocalKnowledgeID = @p0 ORDER BY LayerTemplateID", localKnowledgeId).Rows.Cast<DataRow>()
                .Select(r => new LayerTemplateData
                {
                    layerTemplateId = GetInt(r, "LayerTemplateID"),
                    localKnowledgeId = GetInt(r, "LocalKnowledgeID"),
                    overlayName = GetString(r, "OverlayName"),
                    iconId = GetRefId(r, "IconID"),
                    nothingFoundTemplateId = GetRefId(r, "NothingFoundTemplateID"),
                    fullTemplateId = GetRefId(r, "FullTemplateID"),
                    summaryTemplateId = GetRefId(r, "SummaryTemplateID")
                }).ToArray();
        }

        /// <summary>A local knowledge configuration with its templates and icons, or null.</summary>
        /// <param name="localKnowledgeId">LocalKnowledgeID.</param>
        /// <returns>The configuration or null.</returns>
        public LocalKnowledge GetLocalKnowledge(int localKnowledgeId)
        {
            // The whole LocalKnowledge table is read and searched in memory. An ID with no row
            // returns null before any layer, template or icon query runs.
            LocalKnowledgeData data = GetLocalKnowledgeData().FirstOrDefault(l => l.LocalKnowledgeID == localKnowledgeId);
            if (data == null)
            {
                return null;
            }
            // LayerTemplates is assigned here so that the loop below can walk the same array that
            // the caller receives.
            LocalKnowledge localKnowledge = new LocalKnowledge
            {
                LocalKnowledgeID = data.LocalKnowledgeID,
                Name = data.Name,
                SwdPath = data.SwdPath,
                LayerTemplates = GetLocalKnowledgeLayerTemplates(localKnowledgeId)
            };
            // Templates are looked up by ID. ToDictionary throws ArgumentException if two rows
            // share a TemplateID.
            Dictionary<int, TemplateData> templates = GetAllTemplates().ToDictionary(t => t.TemplateId);
            // This collects every template ID referenced by the configuration and by each of its
            // layers. Unset references are -1 and are dropped later by the ContainsKey filter, not
            // here.
            List<int> used = new List<int> { data.NothingFoundTemplateId, data.FullTemplateId, data.SummaryTemplateId };
            foreach (LayerTemplateData layer in localKnowledge.LayerTemplates)
            {
                used.AddRange(new[] { layer.nothingFoundTemplateId, layer.fullTemplateId, layer.summaryTemplateId });
                // Only a positive icon ID is passed on. Zero or the -1 "none" value becomes null,
                // so GetIcon receives no ID for layers without an icon.
                ImageInfo icon = GetIcon(layer.iconId > 0 ? layer.iconId : (int?)null);
                // A layer is entered in Icons only when it has both an icon and an overlay name,
                // because the overlay name is the dictionary key. When two layers share an overlay
                // name, the later one in LayerTemplateID order replaces the earlier one.
                if (icon != null && !string.IsNullOrEmpty(layer.overlayName))
                {
                    localKnowledge.Icons[layer.overlayName] = icon;
                }
            }
            // Distinct means each referenced template is written only once. The Templates map is
            // keyed by TemplateName, so two referenced templates with the same name leave only the
            // HTML of the one met last. For example, IDs [4, -1, 4, 7] give writes for 4 and then
            // 7.
            foreach (int id in used.Where(templates.ContainsKey).Distinct())
            {
                localKnowledge.Templates[templates[id].TemplateName] = templates[id].TemplateHtml;
            }
            return localKnowledge;
        }

        /// <summary>Every report-it configuration with its problem types.</summary>
        /// <returns>The configurations, by name.</returns>
        public ReportItData[] GetAllReportItConfigurations()
        {
            // All problem types are loaded in one query before the reports, then split per report
            // in memory by ReportID. This costs one pass over the types for each report instead of
            // one query per report.
            DataTable types = Query("SELECT * FROM ReportItProblemTypes ORDER BY ProblemTypeID");
            // The ORDER BY on ProblemTypeID carries through the Where filter, so each report's
            // problemTypes array stays in ID order.
            return Query("SELECT * FROM ReportIt ORDER BY Name").Rows.Cast<DataRow>().Select(r => new ReportItData
            {
                reportId = GetInt(r, "ReportID"),
                name = GetString(r, "Name"),
                sendEmail = GetBool(r, "SendEmail"),
                writeToDB = GetBool(r, "WriteToDB"),
                siteEmail = GetString(r, "SiteEmail"),
                emailSubject = GetString(r, "EmailSubject"),
                overlayName = GetString(r, "OverlayName"),
                iconId = GetRefId(r, "IconID"),
                connectionStringId = GetRefId(r, "ConnectionStringID"),
                tableName = GetString(r, "TableName"),
                problemTypeField = GetString(r, "ProblemTypeField"),
                problemDescriptionField = GetString(r, "ProblemDescriptionField"),
                problemLocationXField = GetString(r, "ProblemLocationXField"),
                problemLocationYField = GetString(r, "ProblemLocationYField"),
                problemSenderEmailField = GetString(r, "ProblemSenderEmailField"),
                problemLocationGeometryField = GetString(r, "ProblemLocationGeometryField"),
                problemImagePathField = GetString(r, "ProblemImagePathField"),
                problemTypes = types.Rows.Cast<DataRow>().Where(t => GetInt(t, "ReportID") == GetInt(r, "ReportID")).Select(t => new ProblemTypeData
                {
                    problemTypeId = GetInt(t, "ProblemTypeID"),
                    text = GetString(t, "Text"),
                    contactEmail = GetString(t, "ContactEmail"),
                    emailSubject = GetString(t, "EmailSubject")
                }).ToArray()
            }).ToArray();
        }

        /// <summary>The report-it configuration of a name, as the report controls use it, or null.</summary>
        /// <param name="reportName">Report name.</param>
        /// <returns>The problems or null.</returns>
        public Problems GetReportConfiguration(string reportName)
        {
            // Every report configuration and its problem types are read, and then the first one
            // whose name equals reportName exactly (ordinal, case-sensitive) is chosen. No match
            // gives null.
            ReportItData report = GetAllReportItConfigurations().FirstOrDefault(r => r.name == reportName);
            if (report == null)
            {
                return null;
            }
            // IconID is handled as in GetLocalKnowledge: a non-positive ID means no icon, and null
            // is passed to GetIcon.
            Problems problems = new Problems
            {
                SendEmail = report.sendEmail,
                WriteToDb = report.writeToDB,
                SiteEmail = report.siteEmail,
                EmailSubject = report.emailSubject,
                LayerName = report.overlayName,
                Icon = GetIcon(report.iconId > 0 ? report.iconId : (int?)null)
            };
            // Problem types are added in ProblemTypeID order, as they were read.
            foreach (ProblemTypeData type in report.problemTypes)
            {
                problems.AddProblem(type.problemTypeId, type.text, type.contactEmail, type.emailSubject);
            }
            // Connection details are looked up only for reports that log to a database. Email-only
            // reports leave CanLogDatabase and DBDetails untouched.
            if (report.writeToDB)
            {
                // An unset ConnectionStringID is -1 and matches no stored connection, so it ends
                // up in the error branch below. The same happens with an ID whose connection row
                // has been deleted.
                DBConnectionBase connection = GetConnectionStrings().FirstOrDefault(c => c.ID == report.connectionStringId);
                if (connection == null)
                {
                    problems.CanLogDatabase = false;
                    // The message names the report so that the caller can show why database
                    // logging is off.
                    problems.ErrorString = string.Format("The report '{0}' has no database connection to log problems to", reportName);
                }
                else
                {
                    problems.CanLogDatabase = true;
                    // The provider and connection string come from the matched connection, and the
                    // table and field names come from the report row. The image path field is read
                    // into ReportItData but is not copied into these details.
                    problems.DBDetails = new ProblemLoggingDBDetails
                    {
                        ProvideName = connection.ProviderName,
                        ConnectionString = connection.ConnectionString,
                        TableName = report.tableName,
                        ProblemTypeField = report.problemTypeField,
                        ProblemDescriptionField = report.problemDescriptionField,
                        ProblemLocationXField = report.problemLocationXField,
                        ProblemLocationYField = report.problemLocationYField,
                        ProblemLocationGeometryField = report.problemLocationGeometryField,
                        problemSenderEmailField = report.problemSenderEmailField
                    };
                }
            }
            return problems;
        }

        /// <summary>The proxy credential stored for a layer, or null.</summary>
        /// <param name="layerId">Layer ID.</param>
        /// <param name="layerType">Layer kind: "wms", "wmsfromcapabilities", "tilecache", "xyz", "wmts"...</param>
        /// <returns>The credential or null.</returns>
        public Credential GetCredentialByLayerId(int layerId, string layerType)
        {
            // The rows are selected by both layer type and layer ID, because the same numeric ID
            // can belong to layers of different kinds.
            DataTable table = Query("SELECT UserName, Password FROM LayerCredentials WHERE LayerType = @p0 AND LayerID = @p1", layerType, layerId);
            if (table.Rows.Count == 0)
            {
                // When nothing matches, a new Credential with no values set is returned rather
                // than null, so callers get an object in both cases.
                return new Credential();
            }
            // If more than one row matches, only the first one returned by the query is used.
            return new Credential { UserName = GetString(table.Rows[0], "UserName"), Password = GetString(table.Rows[0], "Password") };
        }

        /// <summary>Every notice board, with its columns, notices and layers (admin).</summary>
        /// <returns>The notice boards.</returns>
        public NoticeBoardData[] GetNoticeBoardData()
        {
            // The columns, notices and layers are each loaded once and nested in memory by their
            // parent IDs. Their ORDER BY on the index and then the ID decides the display order
            // inside each parent, because the Where filters below keep the order of the source
            // rows.
            DataTable columns = Query("SELECT * FROM NoticeBoardColumns ORDER BY ColumnIndex, NoticeBoardColumnID");
            DataTable notices = Query("SELECT * FROM NoticeBoardNotices ORDER BY NoticeIndex, NoticeBoardNoticeID");
            DataTable layers = Query("SELECT * FROM NoticeBoardLayers ORDER BY LayerIndex, NoticeBoardLayerID");
            // Each board keeps the columns whose NoticeBoardID matches it. Each column keeps the
            // notices whose NoticeBoardColumnID matches, and each notice keeps its own layers.
            // Rows that point at a missing parent are silently left out.
            return Query("SELECT * FROM NoticeBoards ORDER BY Name").Rows.Cast<DataRow>().Select(b => new NoticeBoardData
            {
                NoticeBoardID = GetInt(b, "NoticeBoardID"),
                Name = GetString(b, "Name"),
                LocalKnowledgeID = GetRefId(b, "LocalKnowledgeID"),
                EpsgCode = GetInt(b, "EpsgCode"),
                Columns = columns.Rows.Cast<DataRow>().Where(c => GetInt(c, "NoticeBoardID") == GetInt(b, "NoticeBoardID")).Select(c => new NoticeBoardColumnData
                {
                    NoticeBoardColumnID = GetInt(c, "NoticeBoardColumnID"),
                    NoticeBoardID = GetInt(c, "NoticeBoardID"),
                    ColumnOrder = GetInt(c, "ColumnIndex"),
                    Notices = notices.Rows.Cast<DataRow>().Where(n => GetInt(n, "NoticeBoardColumnID") == GetInt(c, "NoticeBoardColumnID")).Select(n => new NoticeBoardNoticeData
                    {
                        NoticeBoardNoticeID = GetInt(n, "NoticeBoardNoticeID"),
                        NoticeBoardColumnID = GetInt(n, "NoticeBoardColumnID"),
                        Title = GetString(n, "Title"),
                        TemplateId = GetRefId(n, "TemplateID"),
                        NoticeOrder = GetInt(n, "NoticeIndex"),
                        Layers = layers.Rows.Cast<DataRow>().Where(l => GetInt(l, "NoticeBoardNoticeID") == GetInt(n, "NoticeBoardNoticeID")).Select(ToNoticeLayer).ToArray()
                    }).ToArray()
                }).ToArray()
            }).ToArray();
        }

        /// <summary>The notice board of a name, as its control shows it, or null.</summary>
        /// <param name="noticeBoardName">Notice board name.</param>
        /// <returns>The notice board or null.</returns>
        public NoticeBoard.NoticeBoardConfiguration GetNoticeBoardConfiguration(string noticeBoardName)
        {
            // The full notice board tree is built and then searched by exact name. No match
            // returns null before the templates and projections are loaded.
            NoticeBoardData data = GetNoticeBoardData().FirstOrDefault(b => b.Name == noticeBoardName);
            if (data == null)
            {
                return null;
            }
            // As in GetLocalKnowledge, a duplicate TemplateID among the templates would make
            // ToDictionary throw.
            Dictionary<int, TemplateData> templates = GetAllTemplates().ToDictionary(t => t.TemplateId);
            NoticeBoard.NoticeBoardConfiguration board = new NoticeBoard.NoticeBoardConfiguration
            {
                NoticeBoardID = data.NoticeBoardID,
                Name = data.Name,
                LocalKnowledgeID = data.LocalKnowledgeID,
                epsgCode = data.EpsgCode
            };
            // Only projections that have a Definition are offered to the board. They are listed in
            // ProjectionID order.
            board.KnownProjections.Projections = Query("SELECT Name, Definition FROM Projections WHERE Definition IS NOT NULL ORDER BY ProjectionID").Rows
                .Cast<DataRow>().Select(p => new Projection(GetString(p, "Name"), GetString(p, "Definition"))).ToArray();
            // Column order and notice order follow the order already set in GetNoticeBoardData.
            board.Columns = data.Columns.Select(c => new NoticeBoard.NoticeBoardColumn
            {
                NoticeBoardColumnID = c.NoticeBoardColumnID,
                Notices = c.Notices.Select(n =>
                {
                    TemplateData template;
                    // TryGetValue leaves template null when the notice has no template (-1) or
                    // when its ID is unknown. The notice then carries a null TemplateName.
                    templates.TryGetValue(n.TemplateId, out template);
                    if (template != null)
                    {
                        // The board's Templates map is filled as a side effect inside Select. The
                        // ToArray calls force evaluation, so the map is complete before board is
                        // returned. Notices that share a template write the same entry more than
                        // once.
                        board.Templates[template.TemplateName] = template.TemplateHtml;
                    }
                    return new NoticeBoard.NoticeBoardNotice
                    {
                        NoticeBoardNoticeID = n.NoticeBoardNoticeID,
                        Title = n.Title,
                        TemplateName = template == null ? null : template.TemplateName,
                        Layers = n.Layers
                    };
                }).ToArray()
            }).ToArray();
            return board;
        }

        /// <summary>Every stored search (single and OS searches), by map and name.</summary>
        /// <returns>The searches.</returns>
        public SearchDataBase[] GetSearches()
        {
            // Single searches are read first, then OSPlaces searches, then OSOpenNames searches.
            // The result array keeps that grouping, and within each group the rows are ordered by
            // map name.
            List<SearchDataBase> searches = new List<SearchDataBase>();
            // All single-search columns are loaded once and then split per search by SearchID in
            // the loop.
            DataTable columns = Query("SELECT * FROM SingleSearchColumns ORDER BY ColumnIndex, SearchColumnID");
            // The LEFT JOIN keeps searches whose MapID matches no map. Their MapName is then read
            // from a NULL column.
            foreach (DataRow r in Query("SELECT s.*, m.MapName FROM SingleSearches s LEFT JOIN Map m ON m.MapID = s.MapID ORDER BY m.MapName, s.SearchIndex, s.Name").Rows)
            {
                // A search's columns are divided by ColumnType into search, results and order-by
                // lists. A column with any other type value is ignored.
                DataRow[] own = columns.Rows.Cast<DataRow>().Where(c => GetInt(c, "SearchID") == GetInt(r, "SearchID")).ToArray();
                SingleSearchData search = new SingleSearchData
                {
                    ConnectionStringId = GetRefId(r, "ConnectionStringID"),
                    CaseSensitive = GetBool(r, "CaseSensitive"),
                    TableName = GetString(r, "TableName"),
                    EastingColumn = GetString(r, "EastingColumn"),
                    NorthingColumn = GetString(r, "NorthingColumn"),
                    ResultsColumn = GetString(r, "ResultsColumn"),
                    ProjectionId = GetRefId(r, "ProjectionID"),
                    SearchColumns = SearchColumns(own, "search"),
                    ResultsColumns = SearchColumns(own, "results"),
                    OrderByColumns = SearchColumns(own, "orderby")
                };
                // A single search takes its connector class from its own row. OS searches use the
                // kind name instead.
                searches.Add(SetSearchBase(search, r, GetString(r, "ConnectorClass")));
            }
            foreach (string kind in new[] { "OSPlaces", "OSOpenNames" })
            {
                // The table name is built from the fixed kind array, giving OSPlacesSearches and
                // OSOpenNamesSearches, and no caller input reaches it.
                foreach (DataRow r in Query("SELECT s.*, m.MapName FROM " + kind + "Searches s LEFT JOIN Map m ON m.MapID = s.MapID ORDER BY m.MapName, s.Name").Rows)
                {
                    OSSearchData search = new OSSearchData
                    {
                        Type = kind,
                        NorthingProperty = GetString(r, "NorthingProperty"),
                        EastingProperty = GetString(r, "EastingProperty"),
                        ResultProperty = GetString(r, "ResultProperty"),
                        SecondaryResultProperty = GetString(r, "SecondaryResultProperty"),
                        ResultDelimiter = GetString(r, "ResultDelimiter"),
                        ApiKey = GetString(r, "ApiKey"),
                        LocalTypeFilterID = r.Table.Columns.Contains("LocalTypeFilterID") ? GetRefId(r, "LocalTypeFilterID") : -1
                    };
                    searches.Add(SetSearchBase(search, r, kind));
                }
            }
            return searches.ToArray();
        }

        /// <summary>Every search as the search controls configure their client.</summary>
        /// <returns>The searches.</returns>
        public SingleSearchConfigurationBase[] GetSearchConfigurations()
        {
            // Every lookup is loaded once before the loop. Duplicate keys in any of these queries,
            // such as two maps with the same MapName, make ToDictionary throw ArgumentException.
            Dictionary<int, double> resolutions = Query("SELECT ResolutionID, Resolution FROM Resolutions").Rows.Cast<DataRow>()
                .ToDictionary(r => GetInt(r, "ResolutionID"), r => GetDouble(r, "Resolution"));
            Dictionary<int, string> projections = Query("SELECT ProjectionID, Name FROM Projections").Rows.Cast<DataRow>()
                .ToDictionary(r => GetInt(r, "ProjectionID"), r => GetString(r, "Name"));
            Dictionary<int, string> filters = GetOsOpenNameFilterTypes().ToDictionary(f => f.FilterTypeID, f => f.Name);
            Dictionary<int, ImageInfo> icons = GetIcons().ToDictionary(i => i.id);
            Dictionary<string, int> mapDpi = Query("SELECT MapName, DPI FROM Map").Rows.Cast<DataRow>().ToDictionary(r => GetString(r, "MapName"), r => GetInt(r, "DPI"));

            List<SingleSearchConfigurationBase> configurations = new List<SingleSearchConfigurationBase>();
            foreach (SearchDataBase search in GetSearches())
            {
                double resolution;
                double scaleResolution;
                ImageInfo icon;
                int dpi;
                // Missing references fall back to defaults: no icon, a ZoomResolution of 0, and a
                // ZoomScale of 0 when the resolution ID is unknown or -1.
                SingleSearchConfigurationBase configuration = new SingleSearchConfigurationBase
                {
                    SearchID = search.SearchID,
                    Name = search.Name,
                    MapName = search.MapName,
                    SearchClass = search.ConnectorClass,
                    Icon = icons.TryGetValue(search.IconId, out icon) ? icon : null,
                    ZoomResolution = resolutions.TryGetValue(search.ZoomResolutionId, out resolution) ? resolution : 0,
                    ZoomScale = resolutions.TryGetValue(search.ZoomScaleId, out scaleResolution)
                        ? Math.Round(scaleResolution * 39.37 * (search.MapName != null && mapDpi.TryGetValue(search.MapName, out dpi) ? dpi : 96)) : 0
                };
                // At most one of these casts succeeds. A search of any other subtype gets only the
                // base fields and an empty Settings.
                SingleSearchData single = search as SingleSearchData;
                OSSearchData os = search as OSSearchData;
                if (single != null)
                {
                    string projection;
                    // A projection ID that is not in the table leaves Projection null.
                    configuration.Projection = projections.TryGetValue(single.ProjectionId, out projection) ? projection : null;
                    configuration.Settings["caseSensitive"] = single.CaseSensitive;
                }
                else if (os != null)
                {
                    string filter;
                    // OS searches always use EPSG:27700 (British National Grid), whatever the
                    // projection table holds.
                    configuration.Projection = "EPSG:27700";
                    configuration.Settings["apiKey"] = os.ApiKey;
                    configuration.Settings["northingProperty"] = os.NorthingProperty;
                    configuration.Settings["eastingProperty"] = os.EastingProperty;
                    configuration.Settings["resultProperty"] = os.ResultProperty;
                    configuration.Settings["secondaryResultProperty"] = os.SecondaryResultProperty;
                    configuration.Settings["resultDelimiter"] = os.ResultDelimiter;
                    // localTypeFilter is set only when the filter ID resolves. OSPlaces searches
                    // and searches without a filter leave the key out of Settings, instead of
                    // storing a null.
                    if (filters.TryGetValue(os.LocalTypeFilterID, out filter))
                    {
                        configuration.Settings["localTypeFilter"] = filter;
                    }
                }
                configurations.Add(configuration);
            }
            return configurations.ToArray();
        }

        /// <summary>The OS Open Names local type filters.</summary>
        /// <returns>The filters.</returns>
        public List<OSOpenNameFilterType> GetOsOpenNameFilterTypes()
        {
            // The filters are sorted by name. GetSearchConfigurations turns this list into an
            // ID-to-name dictionary.
            return Query("SELECT FilterTypeID, Name FROM OSOpenNameFilterTypes ORDER BY Name").Rows.Cast<DataRow>()
                .Select(r => new OSOpenNameFilterType { FilterTypeID = GetInt(r, "FilterTypeID"), Name = GetString(r, "Name") }).ToList();
        }

        /// <summary>Every database and web-service connection.</summary>
        /// <returns>The connections, by name.</returns>
        public DBConnectionBase[] GetConnectionStrings()
        {
            // The ID is read as a 64-bit value with invariant culture. DBConnectionBase.Create
            // takes the provider name along with the rest of the row to build the connection
            // object.
            return Query("SELECT ConnectionStringID, Name, ProviderName, ConnectionString FROM ConnectionStrings ORDER BY Name").Rows.Cast<DataRow>()
                .Select(r => DBConnectionBase.Create(Convert.ToInt64(r["ConnectionStringID"], CultureInfo.InvariantCulture), GetString(r, "Name"),
                                                     GetString(r, "ProviderName"), GetString(r, "ConnectionString")))
                .ToArray();
        }

        /// <summary>Every coordinate reference system.</summary>
        /// <returns>The CRS values.</returns>
        public CRSValues[] GetCRSValues()
        {
            List<CRSValues> values = new List<CRSValues>();
            foreach (DataRow r in Query("SELECT * FROM Projections ORDER BY ProjectionID").Rows)
            {
                string name = GetString(r, "Name");
                int code;
                // The EPSG code is the text after the first colon, so "EPSG:27700" gives 27700. A
                // name without a colon is parsed whole, because IndexOf returns -1 and
                // Substring(0) is the full string. Projections whose code part is not an integer
                // are skipped.
                if (!int.TryParse(name.Substring(name.IndexOf(':') + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                {
                    continue;
                }
                values.Add(new CRSValues
                {
                    ID = GetInt(r, "ProjectionID"),
                    EPSGCode = code,
                    Units = GetString(r, "Units"),
                    MinX = GetDouble(r, "MinX"),
                    MinY = GetDouble(r, "MinY"),
                    MaxX = GetDouble(r, "MaxX"),
                    MaxY = GetDouble(r, "MaxY"),
                    ReverseAxis = GetBool(r, "ReverseAxis")
                });
            }
            return values.ToArray();
        }

        /// <summary>The hosts the proxy may forward to.</summary>
        /// <returns>The proxy configuration.</returns>
        public ProxyConfiguration GetProxyConfiguration()
        {
            ProxyConfiguration proxy = new ProxyConfiguration();
            // Allowed hosts are listed in host order, one entry per row. Duplicates are kept.
            foreach (DataRow r in Query("SELECT AllowedHostID, Host FROM ProxyAllowedHosts ORDER BY Host").Rows)
            {
                proxy.AllowedHosts.Add(new AllowedHost { ID = GetInt(r, "AllowedHostID"), Host = GetString(r, "Host") });
            }
            return proxy;
        }

        /// <summary>The print layouts offered on a map.</summary>
        /// <param name="mapName">Map name.</param>
        /// <returns>The print templates.</returns>
        public PrintTemplate[] GetPrintTemplatesForMap(string mapName)
        {
            // A template with no MapID is shared by every map and always appears. A template tied
            // to a map appears only when that map's name matches mapName.
            return Query("SELECT t.* FROM PrintTemplates t LEFT JOIN Map m ON m.MapID = t.MapID WHERE t.MapID IS NULL OR m.MapName = @p0 ORDER BY t.Name", mapName)
                .Rows.Cast<DataRow>().Select(r => new PrintTemplate
                {
                    Id = GetInt(r, "PrintTemplateID"),
                    Name = GetString(r, "Name"),
                    FileName = GetString(r, "FileName"),
                    PageWidth = GetDouble(r, "PageWidth"),
                    PageHeight = GetDouble(r, "PageHeight"),
                    Landscape = GetBool(r, "Landscape")
                }).ToArray();
        }

        /// <summary>
        /// This fills the fields that every search kind shares from the joined row. It returns the
        /// same typed instance, so the caller can add it to the list in one expression.
        /// </summary>
        private static T SetSearchBase<T>(T search, DataRow row, string connectorClass) where T : SearchDataBase
        {
            search.SearchID = GetInt(row, "SearchID");
            // MapID and the icon and zoom references become -1 when NULL. The lookups in
            // GetSearchConfigurations then find nothing and fall back to their defaults.
            search.MapID = GetRefId(row, "MapID");
            search.MapName = GetString(row, "MapName");
            search.Name = GetString(row, "Name");
            search.ConnectorClass = connectorClass;
            search.IconId = GetRefId(row, "IconID");
            search.ZoomResolutionId = GetRefId(row, "ZoomResolutionID");
            search.ZoomScaleId = GetRefId(row, "ZoomScaleID");
            return search;
        }

        private static SearchColumnData[] SearchColumns(DataRow[] columns, string columnType)
        {
            // The match on ColumnType is exact and case-sensitive. The column order from the
            // ColumnIndex sort in GetSearches is kept.
            return columns.Where(c => GetString(c, "ColumnType") == columnType)
                .Select(c => new SearchColumnData { ColumnName = GetString(c, "ColumnName"), Alias = GetString(c, "Alias") }).ToArray();
        }

        private static NoticeBoardLayerData ToNoticeLayer(DataRow row)
        {
            // Radius and MaxResults are copied as stored. Nothing here checks their range.
            return new NoticeBoardLayerData
            {
                NoticeBoardLayerID = GetInt(row, "NoticeBoardLayerID"),
                NoticeBoardNoticeID = GetInt(row, "NoticeBoardNoticeID"),
                OverlayName = GetString(row, "OverlayName"),
                Radius = GetDouble(row, "Radius"),
                MaxResults = GetInt(row, "MaxResults")
            };
        }

        /// <summary>A reference column's ID, -1 when NULL (the admin's "none").</summary>
        private static int GetRefId(DataRow row, string column)
        {
            // Callers compare the result with -1 or test for a positive value to decide that a
            // reference is absent. A stored -1 therefore looks the same as NULL.
            return row.IsNull(column) ? -1 : GetInt(row, column);
        }
    }
}
