#!/usr/bin/env bash
# Starts a private MariaDB for the tests on 127.0.0.1:3307 (data in a temporary folder), unless one answers there already.
# `tests/mariadb.sh stop` stops the one it started.
set -euo pipefail
DIR=${MIROREL_MARIADB_DIR:-/tmp/mirorel-mariadb}
ping() { mariadb-admin --no-defaults -h127.0.0.1 -P3307 -uroot ping >/dev/null 2>&1; }
if [ "${1:-start}" = stop ]; then
  [ -f "$DIR/pid" ] && kill "$(cat "$DIR/pid")" 2>/dev/null || true
  exit 0
fi
ping && exit 0
rm -rf "$DIR"; mkdir -p "$DIR/data"
mariadb-install-db --no-defaults --datadir="$DIR/data" --user=root >"$DIR/install.log" 2>&1
setsid mariadbd --no-defaults --datadir="$DIR/data" --user=root --port=3307 --bind-address=127.0.0.1 \
  --socket="$DIR/sock" --pid-file="$DIR/pid" --skip-grant-tables --skip-name-resolve \
  --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci --old-mode=UTF8_IS_UTF8MB3,NO_NULL_COLLATION_IDS </dev/null >"$DIR/server.log" 2>&1 &
for i in $(seq 1 60); do ping && exit 0; sleep 0.5; done
echo "MariaDB did not start: see $DIR/server.log" >&2; exit 1
