#!/usr/bin/env bash
# Starts the game server stand-in and the game together; commands come from standard input.
# The server's port: GAME_SERVER_PORT (default 8765). The data folder: GAME_DATA (default ./data).
set -euo pipefail
cd "$(dirname "$0")/.."
port="${GAME_SERVER_PORT:-8765}"
log="${TMPDIR:-/tmp}/game-build.log"
for project in stubs/GameServer/GameServer.csproj example/Example.csproj; do
  dotnet build "$project" -v q -nologo > "$log" 2>&1 || { cat "$log" >&2; exit 1; }
done
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" > "${TMPDIR:-/tmp}/game-server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
dotnet example/bin/Debug/net10.0/Example.dll "http://127.0.0.1:$port/game/" "$@"
