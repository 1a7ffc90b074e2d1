#!/usr/bin/env bash
# Builds everything and runs all tests. Extra arguments go to xunit.console (e.g. -namespace Mirorel.Tests.Sql).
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
set +e
xvfb-run -a mono "$runner" "$out/Mirorel.Tests.dll" -parallel none -noshadow "$@" 2>&1 | tee "$out/log"
rc=${PIPESTATUS[0]}
set -e
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$out/log" | tail -1 |
  while read -r t e f s; do echo "$((t - e - f - s)) passed, $((e + f)) failed, $s skipped"; done
exit "$rc"
