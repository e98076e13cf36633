#!/usr/bin/env bash
# The start with its server: starts the game server stand-in (stubs/GameServer) on 127.0.0.1:8765,
# runs the game for SECONDS (default 30), then stops the server by closing its input.
# Usage: bash example/run.sh [SECONDS]
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q >/dev/null
exec 3> >(exec dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll 8765)
dotnet run --project example -- "${1:-30}"
exec 3>&-
