#!/usr/bin/env bash
# Root test command: installs what is missing, starts what the tests need,
# builds every project and runs every test project. Exits non-zero on any failure.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)

# 1. Debian packages
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb)
command -v xauth >/dev/null || need+=(xauth)
[ -f /usr/share/fonts/truetype/wqy/wqy-microhei.ttc ] || need+=(fonts-wqy-microhei)
command -v mariadbd >/dev/null || need+=(mariadb-server)
command -v ip >/dev/null || need+=(iproute2)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

# 2. Services the tests need
# 002_WEB: MariaDB on 127.0.0.1 with lower_case_table_names=1; database and user as in
# 002_WEB/App.config (DBCon), schema from 002_WEB/tunnel_safety.sql, made anew on every run.
if mariadb-admin -uroot ping >/dev/null 2>&1 && [ "$(mariadb -uroot -N -e 'SELECT @@lower_case_table_names')" != 1 ]; then
  mariadb-admin -uroot shutdown   # started without lower_case_table_names=1 (e.g. by the package): restart below
fi
if ! mariadb-admin -uroot ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql >/dev/null
  mariadbd --user=mysql --lower-case-table-names=1 --bind-address=127.0.0.1 >/tmp/mariadbd.log 2>&1 < /dev/null &
  for i in $(seq 60); do mariadb-admin -uroot ping >/dev/null 2>&1 && break; sleep 1; done
fi
[ "$(mariadb -uroot -N -e 'SELECT @@lower_case_table_names')" = 1 ] || { echo "MariaDB must run with lower_case_table_names=1" >&2; exit 1; }
mariadb -uroot <<'SQL'
DROP DATABASE IF EXISTS tunnel_safety;
CREATE DATABASE tunnel_safety CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'tunnel'@'127.0.0.1' IDENTIFIED BY 'tunnel123';
GRANT ALL ON tunnel_safety.* TO 'tunnel'@'127.0.0.1';
SQL
mariadb -uroot tunnel_safety < 002_WEB/tunnel_safety.sql

export MONO_IOMAP=all

# 3. Build every program and stand-in
for p in 0*/*.csproj stubs/*/*.csproj; do
  [ -f "$p" ] || continue
  echo "== build $p"
  dotnet build "$p" -c Debug -nologo -v q
done

# 4. Run every test project (windows need a display)
fail=0 passed=0 failed=0
log=$(mktemp)
for t in tests/*/*.csproj; do
  echo "== test $t"
  xvfb-run -a dotnet test "$t" -nologo -v q | tee "$log" || fail=1
  passed=$((passed + $(sed -n 's/.*Passed: *\([0-9]*\),.*/\1/p' "$log" | tail -1 | grep . || echo 0)))
  failed=$((failed + $(sed -n 's/.*Failed: *\([0-9]*\),.*/\1/p' "$log" | tail -1 | grep . || echo 0)))
done
rm -f "$log"
echo "$passed passed, $failed failed"
exit $fail
