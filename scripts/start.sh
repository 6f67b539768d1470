#!/usr/bin/env bash
# Installs what is missing, builds, starts MariaDB, fastcgi-mono-server4 and nginx, and prints the address.
#   start.sh [--fresh]   --fresh loads a fresh database from db/
set -euo pipefail
source "$(dirname "$0")/env.sh"
bash "$ROOT/scripts/install.sh"
bash "$ROOT/scripts/db.sh" "$([ "${1:-}" = --fresh ] && echo fresh || echo start)"
bash "$ROOT/scripts/stop.sh" web
mkdir -p "$RUN/nginx-tmp" "$RUN/tmp" "$ROOT/web/App_Data"
# Mono compiles the markup under TMPDIR: each run keeps its own.
TMPDIR="$RUN/tmp" fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:$FCGI_PORT \
  /logfile="$RUN/fastcgi.log" /loglevels=Standard >"$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
sed -e "s#@RUN@#$RUN#g; s#@WEB@#$ROOT/web#g; s#@WEB_PORT@#$WEB_PORT#g; s#@FCGI_PORT@#$FCGI_PORT#g" \
  "$ROOT/scripts/nginx.conf" > "$RUN/nginx.conf"
nginx -c "$RUN/nginx.conf" -p "$RUN" 2>/dev/null
# The first request compiles the markup; wait for it.
for i in $(seq 120); do
  [ "$(curl -s -o /dev/null -w '%{http_code}' -m 60 "$PRACTICE_URL/error")" = 200 ] && break; sleep 1
done
echo "serving $PRACTICE_URL"
