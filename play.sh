#!/usr/bin/env bash
# Starts the stand-in server on 127.0.0.1:5099, then the Player; stops the server when the Player ends.
set -e
cd "$(dirname "$0")"
dotnet build Player/Player.csproj -nologo -v q -clp:ErrorsOnly
dotnet build stubs/Server/Server.csproj -nologo -v q -clp:ErrorsOnly
dotnet stubs/Server/bin/Debug/net10.0/Server.dll 5099 > /dev/null < /dev/null &
server=$!; disown
trap "kill $server 2>/dev/null || true" EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5099) 2>/dev/null; do sleep 0.2; done
cd Player/bin/Debug/net10.0
dotnet Player.dll "$@"
