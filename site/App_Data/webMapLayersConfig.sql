-- Schema of the configuration database webMapLayersConfig.db (SQLite), with the lookup rows the admin
-- drop-downs need. The start and the tests create the database file from this text:
--     sqlite3 webMapLayersConfig.db < webMapLayersConfig.sql
-- One table a record kind. Booleans are INTEGER 0/1. Every ...ID INTEGER PRIMARY KEY is SQLite's rowid.
-- Overlay tables carry MapID, OverlayIndex (the order set by SaveLayersOrder) and the ID column that
-- AdminPage.GetColumnForTable names for that table.

PRAGMA foreign_keys = ON;

------------------------------------------------------------------------------------------------------
-- Lookups
------------------------------------------------------------------------------------------------------

-- Projections: the projection drop-downs (Key = Name, Value = ProjectionID), the map's projection and
-- display projection, and the CRS values managed by the admin (Definition = proj4 text).
CREATE TABLE Projections (
    ProjectionID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE,
    Units TEXT NOT NULL DEFAULT 'm',
    Definition TEXT
);

CREATE TABLE ImageFormats (
    ImageFormatID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE
);

CREATE TABLE TransitionEffects (
    TransitionEffectID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE
);

CREATE TABLE PhotometricInterpretations (
    PhotometricInterpretationID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE
);

-- Bing imagery set: Name is what the admin drop-down shows, the ID is what AddUpdateBingLayer stores.
CREATE TABLE BingOverlayTypes (
    BingOverlayTypeID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE
);

-- Google layer type: Name is shown, TypeValue is the map type the client uses.
CREATE TABLE GoogleLayerTypes (
    GoogleLayerTypeID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE,
    TypeValue TEXT NOT NULL
);

CREATE TABLE LineDashStyles (
    LineDashStyleID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE,
    ImageUrl TEXT
);

CREATE TABLE OSOpenNameFilterTypes (
    FilterTypeID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE
);

-- Page controls a map can hide (ControlID = the server control ID on the map page).
CREATE TABLE Controls (
    ControlID TEXT PRIMARY KEY,
    Name TEXT NOT NULL
);

------------------------------------------------------------------------------------------------------
-- Images: icons and watermarks
------------------------------------------------------------------------------------------------------

CREATE TABLE Icons (
    IconID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    IconFile TEXT NOT NULL,
    IconWidth INTEGER NOT NULL DEFAULT 0,
    IconHeight INTEGER NOT NULL DEFAULT 0,
    OffsetX INTEGER NOT NULL DEFAULT 0,
    OffsetY INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Watermarks (
    WatermarkID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    FileName TEXT NOT NULL,
    Width INTEGER NOT NULL DEFAULT 0,
    Height INTEGER NOT NULL DEFAULT 0
);

------------------------------------------------------------------------------------------------------
-- Templates, local knowledge, report-it, connections
------------------------------------------------------------------------------------------------------

CREATE TABLE Templates (
    TemplateID INTEGER PRIMARY KEY,
    TemplateName TEXT NOT NULL,
    TemplateHtml TEXT NOT NULL DEFAULT ''
);

-- Database and web-service connections. ConnectionType: 1 Access, 2 SQL Server, 3 Oracle, 4 PostGIS,
-- 5 SQLite, 6 Web service (the admin type drop-down).
CREATE TABLE ConnectionStrings (
    ConnectionStringID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE,
    ConnectionType INTEGER NOT NULL,
    ProviderName TEXT,
    ConnectionString TEXT NOT NULL DEFAULT ''
);

CREATE TABLE LocalKnowledge (
    LocalKnowledgeID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    SwdPath TEXT,
    NothingFoundTemplateID INTEGER REFERENCES Templates(TemplateID),
    FullTemplateID INTEGER REFERENCES Templates(TemplateID),
    SummaryTemplateID INTEGER REFERENCES Templates(TemplateID)
);

CREATE TABLE LocalKnowledgeLayerTemplates (
    LayerTemplateID INTEGER PRIMARY KEY,
    LocalKnowledgeID INTEGER NOT NULL REFERENCES LocalKnowledge(LocalKnowledgeID) ON DELETE CASCADE,
    OverlayName TEXT NOT NULL,
    IconID INTEGER REFERENCES Icons(IconID),
    NothingFoundTemplateID INTEGER REFERENCES Templates(TemplateID),
    FullTemplateID INTEGER REFERENCES Templates(TemplateID),
    SummaryTemplateID INTEGER REFERENCES Templates(TemplateID)
);

CREATE TABLE ReportIt (
    ReportID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE,
    OverlayName TEXT,
    IconID INTEGER REFERENCES Icons(IconID),
    SendEmail INTEGER NOT NULL DEFAULT 0,
    SiteEmail TEXT,
    EmailSubject TEXT,
    WriteToDB INTEGER NOT NULL DEFAULT 0,
    ConnectionStringID INTEGER REFERENCES ConnectionStrings(ConnectionStringID),
    TableName TEXT,
    ProblemTypeField TEXT,
    ProblemDescriptionField TEXT,
    ProblemSenderEmailField TEXT,
    ProblemLocationXField TEXT,
    ProblemLocationYField TEXT,
    ProblemLocationGeometryField TEXT,
    ProblemImagePathField TEXT
);

CREATE TABLE ReportItProblemTypes (
    ProblemTypeID INTEGER PRIMARY KEY,
    ReportID INTEGER NOT NULL REFERENCES ReportIt(ReportID) ON DELETE CASCADE,
    Text TEXT NOT NULL,
    ContactEmail TEXT,
    EmailSubject TEXT
);

------------------------------------------------------------------------------------------------------
-- Extents, styles
------------------------------------------------------------------------------------------------------

-- Named extents: a map's maximum (restricted) extent and its bookmarks.
CREATE TABLE Extents (
    ExtentID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    MinX REAL NOT NULL,
    MinY REAL NOT NULL,
    MaxX REAL NOT NULL,
    MaxY REAL NOT NULL
);

-- A named set of styles (a map's drawing styles, or a WFS layer's).
CREATE TABLE StyleMaps (
    StyleMapID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE
);

-- Intent: 0 drawing, 1 marker, 2 highlight ...; StyleType: 0 layer, 1 font (the model's enums).
CREATE TABLE Styles (
    StyleID INTEGER PRIMARY KEY,
    StyleMapID INTEGER NOT NULL REFERENCES StyleMaps(StyleMapID) ON DELETE CASCADE,
    Intent INTEGER NOT NULL,
    StyleType INTEGER NOT NULL,
    LineColour TEXT NOT NULL DEFAULT '#0000ff',
    FillColour TEXT NOT NULL DEFAULT '#0000ff',
    LineDashStyleID INTEGER REFERENCES LineDashStyles(LineDashStyleID),
    IconID INTEGER REFERENCES Icons(IconID),
    StrokeOpacity REAL NOT NULL DEFAULT 1,
    FillOpacity REAL NOT NULL DEFAULT 0.4,
    LineWidth INTEGER NOT NULL DEFAULT 2,
    TextColour TEXT NOT NULL DEFAULT '#000000',
    FontFamily TEXT NOT NULL DEFAULT 'Arial',
    FontSize INTEGER NOT NULL DEFAULT 12,
    PointRadius INTEGER NOT NULL DEFAULT 6,
    UNIQUE (StyleMapID, Intent, StyleType)
);

------------------------------------------------------------------------------------------------------
-- Maps
------------------------------------------------------------------------------------------------------

CREATE TABLE Map (
    MapID INTEGER PRIMARY KEY,
    MapName TEXT NOT NULL UNIQUE,
    Description TEXT,
    DefaultMap INTEGER,
    AllowAnonymousAccess INTEGER,
    EnableKineticPan INTEGER NOT NULL DEFAULT 1,
    DPI INTEGER NOT NULL DEFAULT 96,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    DisplayProjectionID INTEGER REFERENCES Projections(ProjectionID),
    ProxyHost TEXT,
    InitialX REAL,
    InitialY REAL,
    InitialScale REAL,
    InitialResolution REAL,
    ShowMarker INTEGER NOT NULL DEFAULT 0,
    MarkerIconID INTEGER REFERENCES Icons(IconID),
    MaxExtentID INTEGER REFERENCES Extents(ExtentID),
    EmbeddableMapIconID INTEGER REFERENCES Icons(IconID),
    LocalKnowledgeID INTEGER REFERENCES LocalKnowledge(LocalKnowledgeID),
    SearchByAreaIconID INTEGER REFERENCES Icons(IconID),
    ZoomToCoordinateIconID INTEGER REFERENCES Icons(IconID),
    EnableWatermark INTEGER NOT NULL DEFAULT 0,
    WatermarkID INTEGER REFERENCES Watermarks(WatermarkID),
    ReportID INTEGER REFERENCES ReportIt(ReportID),
    AnnotationLayerEnabled INTEGER NOT NULL DEFAULT 0,
    GeolocationResolution REAL NOT NULL DEFAULT 0,
    StyleMapID INTEGER REFERENCES StyleMaps(StyleMapID),
    ShowFrontPage INTEGER NOT NULL DEFAULT 0,
    FrontPageContent TEXT,
    FrontPageWidth INTEGER NOT NULL DEFAULT 0,
    FrontPageHeight INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Bookmarks (
    BookmarkID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    ExtentID INTEGER NOT NULL REFERENCES Extents(ExtentID) ON DELETE CASCADE
);

CREATE TABLE Resolutions (
    ResolutionID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    Resolution REAL NOT NULL,
    ResolutionIndex INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE MapFontSizes (
    MapFontSizeID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    FontSize INTEGER NOT NULL
);

CREATE TABLE MapControls (
    MapControlID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    ControlID TEXT NOT NULL REFERENCES Controls(ControlID) ON DELETE CASCADE,
    Visible INTEGER NOT NULL DEFAULT 1,
    UNIQUE (MapID, ControlID)
);

CREATE TABLE AddIns (
    AddInID INTEGER PRIMARY KEY,
    AddInName TEXT NOT NULL UNIQUE
);

CREATE TABLE MapAddIns (
    MapAddInID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    AddInID INTEGER NOT NULL REFERENCES AddIns(AddInID) ON DELETE CASCADE,
    Allowed INTEGER NOT NULL DEFAULT 1,
    UNIQUE (MapID, AddInID)
);

-- Print layouts offered on a map (MapID NULL: on every map). Page size in millimetres.
CREATE TABLE PrintTemplates (
    PrintTemplateID INTEGER PRIMARY KEY,
    MapID INTEGER REFERENCES Map(MapID) ON DELETE CASCADE,
    Name TEXT NOT NULL,
    FileName TEXT,
    PageWidth REAL NOT NULL DEFAULT 210,
    PageHeight REAL NOT NULL DEFAULT 297,
    Landscape INTEGER NOT NULL DEFAULT 0
);

------------------------------------------------------------------------------------------------------
-- Overlays (one table a kind). Layer URLs (one row a server) and proxy credentials are shared tables
-- keyed by (LayerType, LayerID); LayerType is the key the admin uses: 'wms', 'wmsfromcapabilities',
-- 'wfs', 'tilecache', 'xyz', 'osm', 'geognosis8', 'tileservice', 'wmts', 'additionalwms'.
------------------------------------------------------------------------------------------------------

CREATE TABLE LayerUrls (
    LayerUrlID INTEGER PRIMARY KEY,
    LayerType TEXT NOT NULL,
    LayerID INTEGER NOT NULL,
    Url TEXT NOT NULL,
    UrlIndex INTEGER NOT NULL DEFAULT 0
);

-- Password is stored as the writer's encrypted text; Credential.GetDecryptedPassword decrypts it.
CREATE TABLE LayerCredentials (
    LayerCredentialID INTEGER PRIMARY KEY,
    LayerType TEXT NOT NULL,
    LayerID INTEGER NOT NULL,
    UserName TEXT,
    Password TEXT,
    UNIQUE (LayerType, LayerID)
);

-- Tile resolutions stored with a tile cache or XYZ layer.
CREATE TABLE LayerResolutions (
    LayerResolutionID INTEGER PRIMARY KEY,
    LayerType TEXT NOT NULL,
    LayerID INTEGER NOT NULL,
    Resolution REAL NOT NULL,
    ResolutionIndex INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE WMSOverlays (
    WMSOverlayID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    Copyright TEXT,
    Buffer INTEGER NOT NULL DEFAULT 0,
    Version TEXT,
    IsBaseLayer INTEGER NOT NULL DEFAULT 0,
    IncludeInLayerTree INTEGER NOT NULL DEFAULT 1,
    Visible INTEGER NOT NULL DEFAULT 1,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    TransitionEffectID INTEGER REFERENCES TransitionEffects(TransitionEffectID),
    ImageFormatID INTEGER REFERENCES ImageFormats(ImageFormatID),
    ShowLegendButton INTEGER NOT NULL DEFAULT 0,
    ImageCheckBox INTEGER NOT NULL DEFAULT 0,
    LegendUrl TEXT,
    LegendImageHeight INTEGER NOT NULL DEFAULT 0,
    LegendImageWidth INTEGER NOT NULL DEFAULT 0,
    Exceptions TEXT,
    Abstract TEXT,
    TileHeight INTEGER NOT NULL DEFAULT 256,
    TileWidth INTEGER NOT NULL DEFAULT 256,
    DisplayOutsideMaxExtent INTEGER NOT NULL DEFAULT 0,
    NumZoomLevels INTEGER NOT NULL DEFAULT 0,
    Layers TEXT,
    SingleTile INTEGER NOT NULL DEFAULT 0,
    UseProxy INTEGER NOT NULL DEFAULT 0,
    ProxyUrl TEXT
);

-- Additional (user-addable) WMS layers; AdminPage's SaveLayersOrder addresses them by rowId.
CREATE TABLE MapAdditionalWMSLayers (
    MapAdditionalWMSLayersID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    Copyright TEXT,
    Buffer INTEGER NOT NULL DEFAULT 0,
    Version TEXT,
    IsBaseLayer INTEGER NOT NULL DEFAULT 0,
    IncludeInLayerTree INTEGER NOT NULL DEFAULT 1,
    Visible INTEGER NOT NULL DEFAULT 1,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    TransitionEffectID INTEGER REFERENCES TransitionEffects(TransitionEffectID),
    ImageFormatID INTEGER REFERENCES ImageFormats(ImageFormatID),
    ShowLegendButton INTEGER NOT NULL DEFAULT 0,
    ImageCheckBox INTEGER NOT NULL DEFAULT 0,
    LegendUrl TEXT,
    LegendImageHeight INTEGER NOT NULL DEFAULT 0,
    LegendImageWidth INTEGER NOT NULL DEFAULT 0,
    Exceptions TEXT,
    Abstract TEXT,
    TileHeight INTEGER NOT NULL DEFAULT 256,
    TileWidth INTEGER NOT NULL DEFAULT 256,
    DisplayOutsideMaxExtent INTEGER NOT NULL DEFAULT 0,
    NumZoomLevels INTEGER NOT NULL DEFAULT 0,
    Layers TEXT,
    SingleTile INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE WMSFromCapabilitiesOverlays (
    WMSFromCapabilitiesOverlayID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    IndividualDataLayers INTEGER NOT NULL DEFAULT 0,
    IndividualBaseLayers INTEGER NOT NULL DEFAULT 0,
    BaseLayerImageFormatID INTEGER REFERENCES ImageFormats(ImageFormatID),
    DataLayerImageFormatID INTEGER REFERENCES ImageFormats(ImageFormatID),
    OnlyAddLeafLayers INTEGER NOT NULL DEFAULT 0,
    DataLayersInitiallyVisible INTEGER NOT NULL DEFAULT 0,
    TransitionEffectID INTEGER REFERENCES TransitionEffects(TransitionEffectID),
    ExpandBaseLayerGroup INTEGER NOT NULL DEFAULT 0,
    ExpandDataLayerGroups INTEGER NOT NULL DEFAULT 0,
    SingleTile INTEGER NOT NULL DEFAULT 0,
    Copyright TEXT,
    Buffer INTEGER NOT NULL DEFAULT 0,
    InitialVisibleBaseLayer TEXT,
    SLD TEXT,
    ShowLegendButton INTEGER NOT NULL DEFAULT 0,
    ImageCheckBox INTEGER NOT NULL DEFAULT 0,
    CompositeDataLayers INTEGER NOT NULL DEFAULT 0,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    Exceptions TEXT,
    TileWidth INTEGER NOT NULL DEFAULT 256,
    TileHeight INTEGER NOT NULL DEFAULT 256,
    SortGroups INTEGER NOT NULL DEFAULT 0,
    UseProxy INTEGER NOT NULL DEFAULT 0,
    ProxyUrl TEXT
);

-- IsServer 1: a WFS server overlay (WFSServerOverlay).
CREATE TABLE WFSOverlays (
    WFSOverlayID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    Copyright TEXT,
    Version TEXT,
    IsBaseLayer INTEGER NOT NULL DEFAULT 0,
    IncludeInLayerTree INTEGER NOT NULL DEFAULT 1,
    Visible INTEGER NOT NULL DEFAULT 1,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    TransitionEffectID INTEGER REFERENCES TransitionEffects(TransitionEffectID),
    ImageCheckBox INTEGER NOT NULL DEFAULT 0,
    GeometryName TEXT,
    FeaturePrefix TEXT,
    FeatureNamespace TEXT,
    MaxFeatures INTEGER NOT NULL DEFAULT 0,
    GetSchemaData INTEGER NOT NULL DEFAULT 0,
    StyleMapID INTEGER REFERENCES StyleMaps(StyleMapID),
    LayerName TEXT,
    IsServer INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE TileCacheOverlays (
    TileCacheOverlaysID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    Layer TEXT,
    ImageFormatID INTEGER REFERENCES ImageFormats(ImageFormatID),
    ImageCheckBox INTEGER NOT NULL DEFAULT 0,
    TransitionEffectID INTEGER REFERENCES TransitionEffects(TransitionEffectID),
    IncludeInLayerTree INTEGER NOT NULL DEFAULT 1,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    Visible INTEGER NOT NULL DEFAULT 1,
    TileHeight INTEGER NOT NULL DEFAULT 256,
    TileWidth INTEGER NOT NULL DEFAULT 256,
    Copyright TEXT,
    UseProxy INTEGER NOT NULL DEFAULT 0,
    ProxyUrl TEXT
);

CREATE TABLE XYZOverlays (
    XYZOverlayID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    Visible INTEGER NOT NULL DEFAULT 1,
    ImageCheckBox INTEGER NOT NULL DEFAULT 0,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    Copyright TEXT,
    TileHeight INTEGER NOT NULL DEFAULT 256,
    TileWidth INTEGER NOT NULL DEFAULT 256,
    TransitionEffectID INTEGER REFERENCES TransitionEffects(TransitionEffectID),
    UseProxy INTEGER NOT NULL DEFAULT 0,
    ProxyUrl TEXT
);

CREATE TABLE OSMOverlays (
    OSMOverlayID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    SphericalMercator INTEGER NOT NULL DEFAULT 1,
    ImageCheckBox INTEGER NOT NULL DEFAULT 0,
    Visible INTEGER NOT NULL DEFAULT 1,
    Copyright TEXT,
    NumZoomLevels INTEGER NOT NULL DEFAULT 19
);

CREATE TABLE GeognoSIS8Overlays (
    GeognoSIS8OverlaysID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    ExpandDataLayerGroups INTEGER NOT NULL DEFAULT 0,
    Copyright TEXT,
    TileHeight INTEGER NOT NULL DEFAULT 256,
    TileWidth INTEGER NOT NULL DEFAULT 256,
    SwdPath TEXT,
    PhotometricInterpretationID INTEGER REFERENCES PhotometricInterpretations(PhotometricInterpretationID),
    IncludeInLayerTree INTEGER NOT NULL DEFAULT 1,
    SingleTile INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE MapAdditionalGeognoSISLayers (
    MapAdditionalGeognoSISLayersID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    Path TEXT
);

-- Type: BingOverlayTypes.BingOverlayTypeID.
CREATE TABLE BingOverlay (
    BingOverlayID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    BingOverlayTypeID INTEGER REFERENCES BingOverlayTypes(BingOverlayTypeID),
    ApiKey TEXT,
    Visible INTEGER NOT NULL DEFAULT 1
);

CREATE TABLE GoogleOverlays (
    LayerID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    IsBaseLayer INTEGER NOT NULL DEFAULT 1,
    IncludeInLayerTree INTEGER NOT NULL DEFAULT 1,
    SphericalMercator INTEGER NOT NULL DEFAULT 1,
    GoogleLayerTypeID INTEGER REFERENCES GoogleLayerTypes(GoogleLayerTypeID)
);

-- GeognoSIS tile service (TileService): resolutions follow from InitialSize, Factor and Increment.
CREATE TABLE TileServiceOverlays (
    TileServiceOverlayID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    Visible INTEGER NOT NULL DEFAULT 1,
    Copyright TEXT,
    Layer TEXT,
    IsBaseLayer INTEGER NOT NULL DEFAULT 0,
    IncludeInLayerTree INTEGER NOT NULL DEFAULT 1,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    ImageFormatID INTEGER REFERENCES ImageFormats(ImageFormatID),
    Factor REAL NOT NULL DEFAULT 1,
    Increment REAL NOT NULL DEFAULT 0,
    InitialSize REAL NOT NULL DEFAULT 0,
    OriginX REAL NOT NULL DEFAULT 0,
    OriginY REAL NOT NULL DEFAULT 0,
    TileWidth INTEGER NOT NULL DEFAULT 256,
    TileHeight INTEGER NOT NULL DEFAULT 256,
    TransitionEffectID INTEGER REFERENCES TransitionEffects(TransitionEffectID),
    Buffer INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE WMTSOverlays (
    WMTSOverlaysID INTEGER PRIMARY KEY,
    MapID INTEGER NOT NULL REFERENCES Map(MapID) ON DELETE CASCADE,
    OverlayIndex INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL,
    Copyright TEXT,
    LayerName TEXT,
    MatrixSet TEXT,
    Buffer INTEGER NOT NULL DEFAULT 0,
    RequestEncoding TEXT,
    Visible INTEGER NOT NULL DEFAULT 1,
    ImageFormatID INTEGER REFERENCES ImageFormats(ImageFormatID),
    FormatSuffix TEXT,
    TransitionEffectID INTEGER REFERENCES TransitionEffects(TransitionEffectID),
    ImageCheckBox INTEGER NOT NULL DEFAULT 0,
    IncludeInLayerTree INTEGER NOT NULL DEFAULT 1,
    ProjectionID INTEGER REFERENCES Projections(ProjectionID),
    IsBaseLayer INTEGER NOT NULL DEFAULT 0,
    Style TEXT,
    SerialisedCapabilities TEXT,
    UseProxy INTEGER NOT NULL DEFAULT 0,
    ProxyUrl TEXT,
    ApiKey TEXT,
    ApiKeyParam TEXT
);

-- Matrix IDs of a WMTS layer's matrix set.
CREATE TABLE WMTSMatrices (
    WMTSMatrixID INTEGER PRIMARY KEY,
    WMTSOverlaysID INTEGER NOT NULL REFERENCES WMTSOverlays(WMTSOverlaysID) ON DELETE CASCADE,
    Identifier TEXT NOT NULL,
    ScaleDenominator REAL NOT NULL,
    TopLeftCornerX REAL,
    TopLeftCornerY REAL,
    TileWidth INTEGER NOT NULL DEFAULT 256,
    TileHeight INTEGER NOT NULL DEFAULT 256,
    MatrixWidth INTEGER,
    MatrixHeight INTEGER,
    MatrixIndex INTEGER NOT NULL DEFAULT 0
);

------------------------------------------------------------------------------------------------------
-- Searches
------------------------------------------------------------------------------------------------------

-- Search connector classes seen by the admin (CheckAddConnectorInfo).
CREATE TABLE SearchConnectors (
    ConnectorID INTEGER PRIMARY KEY,
    ConnectorClass TEXT NOT NULL UNIQUE,
    ConfigurationClass TEXT NOT NULL
);

CREATE TABLE SingleSearches (
    SearchID INTEGER PRIMARY KEY,
    MapID INTEGER REFERENCES Map(MapID) ON DELETE CASCADE,
    Name TEXT NOT NULL,
    ConnectorClass TEXT NOT NULL,
    ConnectionStringID INTEGER REFERENCES ConnectionStrings(ConnectionStringID),
    TableName TEXT,
    ResultsColumn TEXT,
    ResultsAlias TEXT,
    EastingColumn TEXT,
    EastingAlias TEXT,
    NorthingColumn TEXT,
    NorthingAlias TEXT,
    ZoomResolutionID INTEGER,
    ZoomScale REAL,
    IconID INTEGER REFERENCES Icons(IconID),
    QuickSearch INTEGER NOT NULL DEFAULT 0,
    SearchIndex INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE SingleSearchColumns (
    SearchColumnID INTEGER PRIMARY KEY,
    SearchID INTEGER NOT NULL REFERENCES SingleSearches(SearchID) ON DELETE CASCADE,
    ColumnName TEXT NOT NULL,
    Alias TEXT,
    ColumnIndex INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE OSPlacesSearches (
    SearchID INTEGER PRIMARY KEY,
    MapID INTEGER REFERENCES Map(MapID) ON DELETE CASCADE,
    Name TEXT NOT NULL,
    ZoomResolutionID INTEGER,
    IconID INTEGER REFERENCES Icons(IconID),
    ZoomScaleID INTEGER,
    NorthingProperty TEXT,
    EastingProperty TEXT,
    ResultProperty TEXT,
    ApiKey TEXT,
    SecondaryResultProperty TEXT,
    ResultDelimiter TEXT
);

CREATE TABLE OSOpenNamesSearches (
    SearchID INTEGER PRIMARY KEY,
    MapID INTEGER REFERENCES Map(MapID) ON DELETE CASCADE,
    Name TEXT NOT NULL,
    ZoomResolutionID INTEGER,
    IconID INTEGER REFERENCES Icons(IconID),
    ZoomScaleID INTEGER,
    NorthingProperty TEXT,
    EastingProperty TEXT,
    ResultProperty TEXT,
    ApiKey TEXT,
    LocalTypeFilterID INTEGER REFERENCES OSOpenNameFilterTypes(FilterTypeID),
    SecondaryResultProperty TEXT,
    ResultDelimiter TEXT
);

------------------------------------------------------------------------------------------------------
-- Notice boards
------------------------------------------------------------------------------------------------------

CREATE TABLE NoticeBoards (
    NoticeBoardID INTEGER PRIMARY KEY,
    Name TEXT NOT NULL UNIQUE,
    LocalKnowledgeID INTEGER REFERENCES LocalKnowledge(LocalKnowledgeID),
    EpsgCode INTEGER NOT NULL DEFAULT 27700,
    TemplateID INTEGER REFERENCES Templates(TemplateID)
);

CREATE TABLE NoticeBoardColumns (
    NoticeBoardColumnID INTEGER PRIMARY KEY,
    NoticeBoardID INTEGER NOT NULL REFERENCES NoticeBoards(NoticeBoardID) ON DELETE CASCADE,
    Title TEXT,
    ColumnIndex INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE NoticeBoardNotices (
    NoticeBoardNoticeID INTEGER PRIMARY KEY,
    NoticeBoardColumnID INTEGER NOT NULL REFERENCES NoticeBoardColumns(NoticeBoardColumnID) ON DELETE CASCADE,
    Title TEXT,
    TemplateID INTEGER REFERENCES Templates(TemplateID),
    NoticeIndex INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE NoticeBoardLayers (
    NoticeBoardLayerID INTEGER PRIMARY KEY,
    NoticeBoardNoticeID INTEGER NOT NULL REFERENCES NoticeBoardNotices(NoticeBoardNoticeID) ON DELETE CASCADE,
    LayerTemplateID INTEGER REFERENCES LocalKnowledgeLayerTemplates(LayerTemplateID) ON DELETE CASCADE,
    OverlayName TEXT,
    LayerIndex INTEGER NOT NULL DEFAULT 0
);

------------------------------------------------------------------------------------------------------
-- Site-wide settings
------------------------------------------------------------------------------------------------------

CREATE TABLE AppSettings (
    Key TEXT PRIMARY KEY,
    Value TEXT
);

CREATE TABLE ProxyAllowedHosts (
    AllowedHostID INTEGER PRIMARY KEY,
    Host TEXT NOT NULL UNIQUE
);

-- Link-button urls (Talbenor.Web.UI.Controls.Button.LinkButton).
CREATE TABLE Urls (
    UrlID INTEGER PRIMARY KEY,
    Url TEXT NOT NULL
);

------------------------------------------------------------------------------------------------------
-- Lookup rows
------------------------------------------------------------------------------------------------------

INSERT INTO Projections (ProjectionID, Name, Units, Definition) VALUES
    (1, 'EPSG:27700', 'm', '+proj=tmerc +lat_0=49 +lon_0=-2 +k=0.9996012717 +x_0=400000 +y_0=-100000 +ellps=airy +towgs84=446.448,-125.157,542.06,0.15,0.247,0.842,-20.489 +units=m +no_defs'),
    (2, 'EPSG:4326', 'degrees', '+proj=longlat +datum=WGS84 +no_defs'),
    (3, 'EPSG:3857', 'm', '+proj=merc +a=6378137 +b=6378137 +lat_ts=0 +lon_0=0 +x_0=0 +y_0=0 +k=1 +units=m +nadgrids=@null +wktext +no_defs'),
    (4, 'EPSG:900913', 'm', '+proj=merc +a=6378137 +b=6378137 +lat_ts=0 +lon_0=0 +x_0=0 +y_0=0 +k=1 +units=m +nadgrids=@null +wktext +no_defs'),
    (5, 'EPSG:29903', 'm', '+proj=tmerc +lat_0=53.5 +lon_0=-8 +k=1.000035 +x_0=200000 +y_0=250000 +ellps=mod_airy +towgs84=482.5,-130.6,564.6,-1.042,-0.214,-0.631,8.15 +units=m +no_defs'),
    (6, 'EPSG:2157', 'm', '+proj=tmerc +lat_0=53.5 +lon_0=-8 +k=0.99982 +x_0=600000 +y_0=750000 +ellps=GRS80 +towgs84=0,0,0,0,0,0,0 +units=m +no_defs');

INSERT INTO ImageFormats (ImageFormatID, Name) VALUES
    (1, 'image/png'),
    (2, 'image/jpeg'),
    (3, 'image/gif'),
    (4, 'image/png8'),
    (5, 'image/png; mode=8bit');

INSERT INTO TransitionEffects (TransitionEffectID, Name) VALUES
    (1, 'none'),
    (2, 'resize'),
    (3, 'map-resize');

INSERT INTO PhotometricInterpretations (PhotometricInterpretationID, Name) VALUES
    (1, 'RGB'),
    (2, 'RGBA'),
    (3, 'Palette'),
    (4, 'Greyscale');

INSERT INTO BingOverlayTypes (BingOverlayTypeID, Name) VALUES
    (1, 'Road'),
    (2, 'Aerial'),
    (3, 'AerialWithLabels');

INSERT INTO GoogleLayerTypes (GoogleLayerTypeID, Name, TypeValue) VALUES
    (1, 'Streets', 'roadmap'),
    (2, 'Satellite', 'satellite'),
    (3, 'Hybrid', 'hybrid'),
    (4, 'Physical', 'terrain');

INSERT INTO LineDashStyles (LineDashStyleID, Name, ImageUrl) VALUES
    (1, 'solid', 'images/linestyles/solid.png'),
    (2, 'dot', 'images/linestyles/dot.png'),
    (3, 'dash', 'images/linestyles/dash.png'),
    (4, 'dashdot', 'images/linestyles/dashdot.png'),
    (5, 'longdash', 'images/linestyles/longdash.png'),
    (6, 'longdashdot', 'images/linestyles/longdashdot.png');

INSERT INTO OSOpenNameFilterTypes (FilterTypeID, Name) VALUES
    (1, 'City'),
    (2, 'Town'),
    (3, 'Village'),
    (4, 'Hamlet'),
    (5, 'Other_Settlement'),
    (6, 'Suburban_Area'),
    (7, 'Named_Road'),
    (8, 'Postcode');

-- The settings the code reads with ConfigurationManager.GetAppSetting. The admin's settings editor only edits
-- the values of stored keys, so every key is here; an empty value makes the code use its own default.
INSERT INTO AppSettings (Key, Value) VALUES
    ('UploadHandler.StorageRoot', '~/Uploads/'),
    ('Talbenor.Web.UI.Admin.InitialMapLocation.MapUrl', ''),
    ('Talbenor.Web.UI.Admin.InitialMapLocation.MapName', ''),
    ('Talbenor.Web.UI.FeatureInfo.SearchTolerance', ''),
    ('Talbenor.Web.UI.FeatureInfo.MobileSearchTolerance', ''),
    ('Talbenor.Web.UI.FeatureInfo.DialogHeightFactor', ''),
    ('Talbenor.Web.UI.FeatureInfo.MobileDialogHeightFactor', ''),
    ('Talbenor.Web.UI.FeatureInfo.ShowPopOut', ''),
    ('Talbenor.Web.UI.FeatureInfo.MobileShowPopOut', ''),
    ('Talbenor.Web.UI.Layers.Dialog.AutoLegend', ''),
    ('Talbenor.Web.UI.Share.HideSocialMediaButtons', ''),
    ('Talbenor.Web.UI.AdditionalPdfOptions', ''),
    ('Talbenor.Web.UI.LocalKnowledge.GeognoSISAPIURL', ''),
    ('Talbenor.Security.ADDomain', ''),
    ('Talbenor.Security.ADUserContainer', ''),
    ('Talbenor.Security.ADGroupContainer', '');

INSERT INTO Controls (ControlID, Name) VALUES
    ('printMenuItem', 'Print');

------------------------------------------------------------------------------------------------------
-- write side: columns the admin model carries that the tables above lack (CRSValues' extent and axis
-- order, SingleSearchData's case sensitivity, projection, zoom scale and column kinds, a notice
-- layer's search radius and result count).
------------------------------------------------------------------------------------------------------

ALTER TABLE Projections ADD COLUMN MinX REAL;
ALTER TABLE Projections ADD COLUMN MinY REAL;
ALTER TABLE Projections ADD COLUMN MaxX REAL;
ALTER TABLE Projections ADD COLUMN MaxY REAL;
ALTER TABLE Projections ADD COLUMN ReverseAxis INTEGER NOT NULL DEFAULT 0;

ALTER TABLE SingleSearches ADD COLUMN CaseSensitive INTEGER NOT NULL DEFAULT 0;
ALTER TABLE SingleSearches ADD COLUMN ProjectionID INTEGER REFERENCES Projections(ProjectionID);
ALTER TABLE SingleSearches ADD COLUMN ZoomScaleID INTEGER;
-- ColumnType: 'search' (matched), 'results' (shown with results) or 'orderby'.
ALTER TABLE SingleSearchColumns ADD COLUMN ColumnType TEXT NOT NULL DEFAULT 'search';

ALTER TABLE NoticeBoardLayers ADD COLUMN Radius REAL NOT NULL DEFAULT 0;
ALTER TABLE NoticeBoardLayers ADD COLUMN MaxResults INTEGER NOT NULL DEFAULT 0;
