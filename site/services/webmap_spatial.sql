-- The spatial database for runs and tests (PostgreSQL with PostGIS), made by site/services.sh: a small table of
-- places in British National Grid for the searches and connection tests that read a PostGIS connection.
CREATE EXTENSION IF NOT EXISTS postgis;
CREATE TABLE places
(
    id serial PRIMARY KEY,
    name text NOT NULL,
    category text NOT NULL,
    geom geometry(Point, 27700) NOT NULL
);
CREATE INDEX places_geom ON places USING gist (geom);
INSERT INTO places (name, category, geom) VALUES
    ('Hill Street Primary School', 'school', ST_SetSRID(ST_MakePoint(430120, 290310), 27700)),
    ('Riverside Academy', 'school', ST_SetSRID(ST_MakePoint(431480, 289620), 27700)),
    ('Central Library', 'library', ST_SetSRID(ST_MakePoint(430650, 290040), 27700)),
    ('Northfield Library', 'library', ST_SetSRID(ST_MakePoint(430210, 291380), 27700)),
    ('Victoria Park', 'park', ST_SetSRID(ST_MakePoint(430900, 290700), 27700));
-- The gazetteer's single search (web.config's singlesearch section) reads an address with its easting and northing.
CREATE VIEW addresses AS SELECT id, name AS address, ST_X(geom) AS x, ST_Y(geom) AS y FROM places;
