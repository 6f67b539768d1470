#!/usr/bin/env bash
# Stops what start.sh started (stop.sh web: nginx and fastcgi-mono-server4 only).
source "$(dirname "$0")/env.sh"
[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null
[ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null
rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
[ "${1:-}" = web ] || bash "$ROOT/scripts/db.sh" stop
exit 0
