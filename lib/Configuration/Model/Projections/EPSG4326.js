// Proj4js definition of EPSG:4326 (WGS 84).
Proj4js.defs["EPSG:4326"] = "+proj=longlat +ellps=WGS84 +datum=WGS84 +no_defs";
