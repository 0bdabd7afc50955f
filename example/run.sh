#!/usr/bin/env bash
# Starts the stand-in server on a loopback port, then the example against it.
set -euo pipefail
cd "$(dirname "$0")/.."
port=${PORT:-8765}
dotnet build stubs/server/Server.csproj -v q -nologo
dotnet build example/Example.csproj -v q -nologo
dotnet stubs/server/bin/Debug/net10.0/StubServer.dll "$port" &
server=$!
trap 'kill $server' EXIT
sleep 1
dotnet example/bin/Debug/net10.0/Example.dll "http://127.0.0.1:$port/"
