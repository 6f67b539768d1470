#!/usr/bin/env bash
# Installs what the program needs and is missing, then builds it into web/bin.
set -euo pipefail
source "$(dirname "$0")/env.sh"
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
command -v nginx >/dev/null || need+=(nginx-light)
command -v mariadbd >/dev/null || need+=(mariadb-server)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
[ -d "$ROOT/web/node_modules/jquery" ] || (cd "$ROOT/web" && npm ci --no-audit --no-fund --silent)
flock /tmp/practice-build.lock dotnet build "$ROOT/web/web.csproj" -nologo -v q
