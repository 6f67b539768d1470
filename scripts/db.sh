#!/usr/bin/env bash
# MariaDB with the project's own data directory (.run/mysql), on 127.0.0.1:$DB_PORT.
#   db.sh start   starts it and creates the database (schema and seed from db/) when it is missing
#   db.sh fresh   starts it and loads a fresh database from db/
#   db.sh stop
set -euo pipefail
source "$(dirname "$0")/env.sh"
sql() { mariadb -S "$DB_SOCK" -u root "$@"; }
case "${1:-start}" in
  stop)
    [ -S "$DB_SOCK" ] && mariadb-admin -S "$DB_SOCK" -u root shutdown || true
    exit 0 ;;
esac
if ! mariadb-admin -S "$DB_SOCK" -u root ping >/dev/null 2>&1; then
  [ -d "$RUN/mysql/mysql" ] || mariadb-install-db --user=root --datadir="$RUN/mysql" --auth-root-authentication-method=normal >/dev/null
  mariadbd --user=root --datadir="$RUN/mysql" --socket="$DB_SOCK" --port="$DB_PORT" --bind-address=127.0.0.1 \
    --pid-file="$RUN/mysql.pid" --log-error="$RUN/mysql.err" >/dev/null 2>&1 &
  for i in $(seq 60); do mariadb-admin -S "$DB_SOCK" -u root ping >/dev/null 2>&1 && break; sleep 0.5; done
fi
[ "${1:-start}" = fresh ] && sql -e "DROP DATABASE IF EXISTS practice"
if [ -z "$(sql -N -e "SHOW DATABASES LIKE 'practice'")" ]; then
  sql -e "CREATE DATABASE practice CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'practice'@'127.0.0.1' IDENTIFIED BY 'practice';
    CREATE USER IF NOT EXISTS 'practice'@'localhost' IDENTIFIED BY 'practice';
    GRANT ALL ON practice.* TO 'practice'@'127.0.0.1'; GRANT ALL ON practice.* TO 'practice'@'localhost';"
  sql practice < "$ROOT/db/schema.sql"
  for f in "$ROOT"/db/seed*.sql; do sql practice < "$f"; done
fi
