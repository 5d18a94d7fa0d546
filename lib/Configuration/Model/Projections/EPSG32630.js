// Proj4js definition of EPSG:32630 (WGS 84 / UTM zone 30N).
Proj4js.defs["EPSG:32630"] = "+proj=utm +zone=30 +ellps=WGS84 +datum=WGS84 +units=m +no_defs";
