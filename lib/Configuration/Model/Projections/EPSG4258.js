// Proj4js definition of EPSG:4258 (ETRS89).
Proj4js.defs["EPSG:4258"] = "+proj=longlat +ellps=GRS80 +towgs84=0,0,0,0,0,0,0 +no_defs";
