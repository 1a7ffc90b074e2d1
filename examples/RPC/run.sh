#!/usr/bin/env bash
# Builds and runs the remote-call example against the stand-in service (stubs/ServiceStub) on 127.0.0.1:18089,
# with the test MariaDB on 127.0.0.1:3307 (database mirorel_service made from the 008 and 009 schemas).
set -euo pipefail
cd "$(dirname "$0")/../.."
flock /tmp/mirorel-build.lock dotnet build examples/RPC/Mirorel.Examples.RPC.csproj -nologo -v q -clp:ErrorsOnly
flock /tmp/mirorel-build.lock dotnet build stubs/ServiceStub/Mirorel.ServiceStub.csproj -nologo -v q -clp:ErrorsOnly
tests/mariadb.sh start
db() { mariadb --no-defaults -h127.0.0.1 -P3307 -uroot "$@"; }
db -e "CREATE DATABASE IF NOT EXISTS mirorel_service"
db mirorel_service < 008_MirorelPortals/schema.sql
db mirorel_service < 009_MirorelRepositoryData/schema.sql
mono stubs/ServiceStub/bin/Debug/net48/Mirorel.ServiceStub.exe 18089 & stub=$!
trap 'kill $stub' EXIT
sleep 2
mono examples/RPC/bin/Debug/net48/Mirorel.Examples.RPC.exe
