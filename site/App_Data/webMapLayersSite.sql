-- The start's own rows, run after the schema: a default map over the map-server stand-in's tiles, and the settings
-- that point the code at the servers site/services.sh runs on 127.0.0.1 (the proxy's allowed host among them).
UPDATE AppSettings SET Value = '127.0.0.1:3890' WHERE Key = 'Talbenor.Security.ADDomain';
UPDATE AppSettings SET Value = 'ou=Users,dc=talbenor,dc=test' WHERE Key = 'Talbenor.Security.ADUserContainer';
UPDATE AppSettings SET Value = 'ou=Groups,dc=talbenor,dc=test' WHERE Key = 'Talbenor.Security.ADGroupContainer';
UPDATE AppSettings SET Value = 'http://127.0.0.1:8095/geognosis/' WHERE Key = 'Talbenor.Web.UI.LocalKnowledge.GeognoSISAPIURL';
UPDATE AppSettings SET Value = '/Uploads' WHERE Key = 'UploadHandler.StorageRoot';
UPDATE AppSettings SET Value = 'EmbeddedMap.axd' WHERE Key = 'Talbenor.Web.UI.Admin.InitialMapLocation.MapUrl';
UPDATE AppSettings SET Value = 'Default' WHERE Key = 'Talbenor.Web.UI.Admin.InitialMapLocation.MapName';
INSERT INTO AppSettings (Key, Value) VALUES ('FindMyNearestConnection', 'spatial');
INSERT INTO ProxyAllowedHosts (Host) VALUES ('127.0.0.1');

INSERT INTO ConnectionStrings (ConnectionStringID, Name, ConnectionType, ProviderName, ConnectionString) VALUES
    (1, 'spatial', 4, 'Npgsql', 'Server=127.0.0.1;Port=5433;Database=webmap_spatial;User Id=webmap;Password=webmap');

INSERT INTO Map (MapID, MapName, Description, DefaultMap, AllowAnonymousAccess, ProjectionID, DisplayProjectionID) VALUES
    (1, 'Default', 'The site''s map', 1, 1, 3, 2);
INSERT INTO XYZOverlays (XYZOverlayID, MapID, OverlayIndex, Name, ProjectionID) VALUES (1, 1, 0, 'Base map', 3);
INSERT INTO LayerUrls (LayerType, LayerID, Url) VALUES ('xyz', 1, 'http://127.0.0.1:8095/tiles/basemap/${z}/${x}/${y}.png');
INSERT INTO StyleMaps (StyleMapID, Name) VALUES (1, 'Default');
INSERT INTO Styles (StyleMapID, Intent, StyleType) VALUES (1, 0, 0), (1, 0, 1), (1, 1, 0), (1, 1, 1), (1, 2, 0), (1, 2, 1);
UPDATE Map SET StyleMapID = 1 WHERE MapID = 1;
INSERT INTO MapFontSizes (MapID, FontSize) VALUES (1, 8), (1, 10), (1, 15), (1, 20), (1, 30), (1, 50);
INSERT INTO LayerCredentials (LayerType, LayerID) VALUES ('xyz', 1);
INSERT INTO Icons (IconID, Name, IconFile, IconWidth, IconHeight, OffsetX, OffsetY) VALUES (1, 'Pin', 'Uploads/pin.png', 20, 20, -10, -10);
UPDATE Styles SET IconID = 1 WHERE StyleMapID = 1;
