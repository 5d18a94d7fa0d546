-- The logging database for runs and tests (PostgreSQL with PostGIS), made by site/services.sh: the table that
-- "Report It" logs problems into (ReportLogger.LogProblem inserts type, description, X, Y, sender and a point).
CREATE EXTENSION IF NOT EXISTS postgis;
CREATE TABLE problem_reports
(
    id serial PRIMARY KEY,
    problem_type text,
    description text,
    location_x double precision,
    location_y double precision,
    sender_email text,
    logged timestamp DEFAULT now(),
    geom geometry(Point, 27700)
);
