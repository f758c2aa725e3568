#!/usr/bin/env bash
# The start: builds, starts the game server's stand-in on the port that Config.txt names, runs the
# first scene (Player) until Application.Quit() or Ctrl-C, then stops the server.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -v q --nologo
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll Game/Resources/Config.txt &
server=$!
trap 'kill $server' EXIT
sleep 1
dotnet Player/bin/Debug/net10.0/Player.dll
