#!/usr/bin/env bash
# Builds everything and runs all tests. Extra arguments go to xunit.console (e.g. -class 'Mirorel.Tests.Sql.*').
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
if [ $# -eq 0 ]; then target=Mirorel.sln; else target=tests/Mirorel.Tests/Mirorel.Tests.csproj; fi
flock /tmp/mirorel-build.lock dotnet build "$target" -nologo -v q -clp:ErrorsOnly
out=$(mktemp -d)
cp -r tests/Mirorel.Tests/bin/Debug/net48/. "$out/"
tests/mariadb.sh start
trap '[ "${CI:-}" = true ] && tests/mariadb.sh stop; rm -rf "$out"' EXIT
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$runner" "$out/Mirorel.Tests.dll" -parallel none -noshadow "$@"
