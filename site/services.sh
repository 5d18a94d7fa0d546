#!/usr/bin/env bash
# Starts (or stops) the outside servers the jobs call, on 127.0.0.1 only, for runs (site/start.sh) and tests (.ci/run):
#   - PostgreSQL with PostGIS: the spatial and logging databases (and the PostGIS connection test);
#   - slapd: the directory the Active Directory harvest reads, seeded from site/services/directory.ldif;
#   - the map-server stand-in (stubs/MapServer): WMS, WMTS, WFS, tile-cache metadata and the GeognoSIS endpoints;
#   - the mail sink (stubs/SmtpSink): takes the SMTP mail the code sends and writes each message to a folder;
#   - Xvfb: an X display for System.Drawing under Mono, whose Graphics.FromHwnd (the screen DPI the print legend
#     handler reads) needs one. Whatever runs the code (the site, the tests) must have DISPLAY=:$display.
# Usage: site/services.sh start|stop|status
# Everything lives under $TALBENOR_SERVICES (default /tmp/talbenor-services); `stop` ends exactly the processes that
# `start` began, by the pid files there. Ports come from the environment (defaults below); the settings in web.config
# and tests/app.config name the same ports.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/.." && pwd)
state=${TALBENOR_SERVICES:-/tmp/talbenor-services}
pg_port=${TALBENOR_PG_PORT:-5433}
ldap_port=${TALBENOR_LDAP_PORT:-3890}
map_port=${TALBENOR_MAP_PORT:-8095}
smtp_port=${TALBENOR_SMTP_PORT:-2525}
display=${TALBENOR_DISPLAY:-77}
pg_user=webmap
pg_password=webmap
ldap_admin_password=webmap
pg_bin=$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -n 1)

# Runs a PostgreSQL tool as the postgres account when we are root (initdb and postgres refuse to run as root).
as_pg() {
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

# Waits until a TCP port on 127.0.0.1 answers, or fails after about 30 seconds.
wait_port() {
    for _ in $(seq 1 60); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.5
    done
    echo "nothing answers on 127.0.0.1:$1 ($2)" >&2
    return 1
}

# True when the process whose id is on the first line of the given pid file is running.
running() {
    [ -f "$1" ] && kill -0 "$(head -n 1 "$1")" 2>/dev/null
}

# Stops the process whose id is in the given pid file, if that process is still running.
stop_pid() {
    local file=$1
    [ -f "$file" ] || return 0
    local pid
    pid=$(cat "$file")
    if [ -n "$pid" ] && kill -0 "$pid" 2>/dev/null; then
        kill "$pid"
        for _ in $(seq 1 40); do kill -0 "$pid" 2>/dev/null || break; sleep 0.25; done
    fi
    rm -f "$file"
}

start_postgres() {
    local data=$state/pg/data run=$state/pg/run
    running "$data/postmaster.pid" && return 0
    mkdir -p "$state/pg/data" "$state/pg/run"
    if [ "$(id -u)" = 0 ]; then chown -R postgres:postgres "$state/pg"; fi
    chmod 700 "$data"
    if [ ! -f "$data/PG_VERSION" ]; then
        local pwfile=$state/pg/pw
        echo "$pg_password" > "$pwfile"
        if [ "$(id -u)" = 0 ]; then chown postgres "$pwfile"; fi
        as_pg "$pg_bin/initdb" -D "$data" -U "$pg_user" --pwfile="$pwfile" -E UTF8 --locale=C \
            --auth-local=trust --auth-host=scram-sha-256 > "$state/pg/initdb.log"
        rm -f "$pwfile"
    fi
    as_pg "$pg_bin/pg_ctl" -D "$data" -l "$state/pg/postgres.log" -w -o \
        "-c listen_addresses=127.0.0.1 -c port=$pg_port -c unix_socket_directories=$run" start > /dev/null
    for db in webmap_spatial webmap_logging; do
        if ! as_pg psql -h "$run" -p "$pg_port" -U "$pg_user" -d postgres -tAc \
            "SELECT 1 FROM pg_database WHERE datname = '$db'" | grep -q 1; then
            as_pg psql -h "$run" -p "$pg_port" -U "$pg_user" -d postgres -qc "CREATE DATABASE $db"
            as_pg psql -h "$run" -p "$pg_port" -U "$pg_user" -d "$db" -q -v ON_ERROR_STOP=1 \
                -f "$here/services/$db.sql" > /dev/null
        fi
    done
}

stop_postgres() {
    local data=$state/pg/data
    if [ -f "$data/postmaster.pid" ]; then
        as_pg "$pg_bin/pg_ctl" -D "$data" -m fast -w stop > /dev/null || true
    fi
}

start_slapd() {
    local conf=$state/ldap/slapd.conf
    running "$state/ldap/slapd.pid" && return 0
    mkdir -p "$state/ldap/db"
    sed -e "s|@STATE@|$state/ldap|g" -e "s|@SERVICES@|$here/services|g" \
        -e "s|@LDAP_URL@|ldap://127.0.0.1:$ldap_port/|g" -e "s|@LDAP_ADMIN_PASSWORD@|$ldap_admin_password|g" \
        "$here/services/slapd.conf.in" > "$conf"
    if [ ! -f "$state/ldap/db/data.mdb" ]; then
        slapadd -q -f "$conf" -l "$here/services/directory.ldif"
    fi
    slapd -f "$conf" -h "ldap://127.0.0.1:$ldap_port/"
    wait_port "$ldap_port" slapd
}

# Builds a stand-in console project into the state folder and starts it under mono, keeping its pid.
start_standin() {
    local name=$1 port=$2
    shift 2
    running "$state/$name.pid" && return 0
    dotnet build "$root/stubs/$name/$name.csproj" -nologo -v q -o "$state/bin/$name" > "$state/$name.build.log"
    mono "$state/bin/$name/$name.exe" --port "$port" "$@" > "$state/$name.log" 2>&1 &
    echo $! > "$state/$name.pid"
    wait_port "$port" "$name"
}

start_xvfb() {
    running "$state/xvfb.pid" && return 0
    Xvfb ":$display" -nolisten tcp -screen 0 1280x1024x24 > "$state/xvfb.log" 2>&1 &
    echo $! > "$state/xvfb.pid"
    for _ in $(seq 1 40); do [ -S "/tmp/.X11-unix/X$display" ] && return 0; sleep 0.25; done
    echo "Xvfb did not start on :$display (see $state/xvfb.log)" >&2
    return 1
}

start() {
    mkdir -p "$state"
    [ -n "$pg_bin" ] || { echo "PostgreSQL is not installed (Debian packages postgresql, postgresql-15-postgis-3)" >&2; exit 1; }
    start_postgres
    start_slapd
    start_standin MapServer "$map_port"
    mkdir -p "$state/mail"
    start_standin SmtpSink "$smtp_port" --folder "$state/mail"
    start_xvfb
    cat <<EOF
services on 127.0.0.1 (state in $state; stop with $0 stop):
  PostgreSQL/PostGIS  port $pg_port, databases webmap_spatial and webmap_logging, user $pg_user
  slapd               ldap://127.0.0.1:$ldap_port/dc=talbenor,dc=test
  map-server stand-in http://127.0.0.1:$map_port/
  mail sink           smtp 127.0.0.1:$smtp_port, messages in $state/mail
  X display           DISPLAY=:$display (for System.Drawing's screen DPI)
EOF
}

stop() {
    stop_pid "$state/xvfb.pid"
    stop_pid "$state/SmtpSink.pid"
    stop_pid "$state/MapServer.pid"
    stop_pid "$state/ldap/slapd.pid"
    stop_postgres
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    status)
        for f in "$state/xvfb.pid" "$state/SmtpSink.pid" "$state/MapServer.pid" "$state/ldap/slapd.pid" "$state/pg/data/postmaster.pid"; do
            if running "$f"; then echo "running: $f"; else echo "stopped: $f"; fi
        done ;;
    *) echo "usage: $0 start|stop|status" >&2; exit 2 ;;
esac
