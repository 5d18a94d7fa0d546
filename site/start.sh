#!/usr/bin/env bash
# Starts the site on http://127.0.0.1:8080 (fastcgi-mono-server4 behind nginx): builds the web assembly into
# site/bin, makes the configuration database from the shipped schema when it is missing, and starts the services
# the jobs call. `site/start.sh stop` stops exactly what it started.
set -euo pipefail
site=$(cd "$(dirname "$0")" && pwd)
run=${TALBENOR_RUN:-/tmp/talbenor-site}
export MONO_IOMAP=all DISPLAY=:${TALBENOR_DISPLAY:-77}
stop() {
  [ -f "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -p "$run" -s quit 2>/dev/null || true
  [ -f "$run/fastcgi.pid" ] && kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true
  rm -f "$run/nginx.pid" "$run/fastcgi.pid"
  [ -x "$site/services.sh" ] && "$site/services.sh" stop || true
}
if [ "${1:-}" = stop ]; then stop; exit 0; fi
mkdir -p "$run" "$site/App_Data/Logs"
dotnet build "$site/../src/Talbenor.Web.UI.csproj" -nologo -v q -o "$site/bin"
db="$site/App_Data/webMapLayersConfig.db"
if [ ! -f "$db" ]; then
  for sql in "$site"/App_Data/*.sql; do sqlite3 "$db" < "$sql"; done
fi
[ -x "$site/services.sh" ] && "$site/services.sh" start
sed -e "s|@RUN@|$run|g" -e "s|@SITE@|$site|g" "$site/nginx.conf.in" > "$run/nginx.conf"
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf" -p "$run"
for _ in $(seq 1 120); do (exec 3<>/dev/tcp/127.0.0.1/9000) 2>/dev/null && break; sleep 0.5; done
echo "site on http://127.0.0.1:8080/ (logs in $run; stop with $0 stop)"
