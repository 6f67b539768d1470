# Shared settings of the project's scripts (sourced, not run). Every service listens on 127.0.0.1.
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
RUN="${RUN:-$ROOT/.run}"
WEB_PORT="${WEB_PORT:-8080}"
FCGI_PORT="${FCGI_PORT:-9000}"
DB_PORT="${DB_PORT:-3307}"
DB_SOCK="$RUN/mysql.sock"
export PRACTICE_DB="Server=127.0.0.1;Port=$DB_PORT;Database=practice;User ID=practice;Password=practice;"
export PRACTICE_URL="http://127.0.0.1:$WEB_PORT"
export MONO_IOMAP=all
mkdir -p "$RUN"
