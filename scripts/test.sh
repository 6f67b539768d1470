#!/usr/bin/env bash
# The test command: installs what is missing, builds, starts the site on a fresh database,
# runs the xunit tests, and stops what it started.
set -euo pipefail
source "$(dirname "$0")/env.sh"
trap 'bash "$ROOT/scripts/stop.sh"' EXIT
bash "$ROOT/scripts/start.sh" --fresh
dotnet test "$ROOT/tests/tests.csproj" -nologo
