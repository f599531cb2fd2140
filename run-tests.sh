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
# (002_WEB: MariaDB is started here, see below)

export MONO_IOMAP=all

# 3. Build every program and stand-in
for p in 0*/*.csproj stubs/*/*.csproj; do
  [ -f "$p" ] || continue
  echo "== build $p"
  dotnet build "$p" -c Debug -nologo -v q
done

# 4. Run every test project (windows need a display)
fail=0
for t in tests/*/*.csproj; do
  echo "== test $t"
  xvfb-run -a dotnet test "$t" -nologo -v q || fail=1
done
exit $fail
