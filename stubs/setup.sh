#!/usr/bin/env bash
# Sets up this machine's stand-ins for Server Printer's hosts (see README), as root, then
#   bash stubs/setup.sh test    builds and runs the tests
#   bash stubs/setup.sh start   builds and starts the program from run/app
# Working copies (ApiPOS data, spool, the program's folder) go to run/, which git ignores.
set -euo pipefail
mode=${1:?usage: bash stubs/setup.sh test|start}
root=$(cd "$(dirname "$0")/.." && pwd)
work="$root/run"
mkdir -p "$work/lib" "$work/spool" "$work/api-pos"

# Debian's packages: Mono and its GDI+, the X server, CUPS (Mono lists printers from CUPS).
missing=()
for package in mono-devel libgdiplus xvfb xauth cups-daemon cups-client; do
  dpkg -s "$package" > /dev/null 2>&1 || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" > /dev/null
fi
(cd "$root/stubs/api-pos" && npm ci --silent)

# Printers: raw CUPS queues COCINA, BARRA and CAJA (the default).
pgrep -x cupsd > /dev/null || cupsd
for _ in $(seq 50); do lpstat -r 2> /dev/null | grep -q "is running" && break; sleep 0.2; done
for queue in COCINA BARRA CAJA; do lpadmin -p "$queue" -E -v file:///dev/null; done
lpadmin -d CAJA

# A display, when there is none.
started=()
trap 'kill "${started[@]}" 2> /dev/null || true; rm -f "$work/api-pos.pid"' EXIT
if [ -z "${DISPLAY:-}" ]; then
  rm -f "$work/display"
  Xvfb -displayfd 3 -screen 0 1280x1024x24 3> "$work/display" 2> "$work/xvfb.log" &
  started+=($!)
  for _ in $(seq 50); do [ -s "$work/display" ] && break; sleep 0.2; done
  export DISPLAY=":$(cat "$work/display")"
fi

# winspool.Drv, notepad.exe and powershell.exe stand-ins.
gcc -shared -fPIC -o "$work/lib/libwinspool.Drv.so" "$root/stubs/winspool/winspool.c"
export LD_LIBRARY_PATH="$work/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export SERVER_PRINTER_SPOOL="$work/spool"
export PATH="$root/stubs/bin:$PATH"

# ApiPOS: json-server on a fresh working copy of db.json and of the manifest.
if [ -f "$work/api-pos.pid" ]; then kill "$(cat "$work/api-pos.pid")" 2> /dev/null || true; sleep 0.5; fi
cp "$root/stubs/api-pos/db.json" "$work/api-pos/db.json"
rm -rf "$work/api-pos/public" && cp -r "$root/stubs/api-pos/public" "$work/api-pos/public"
(cd "$work/api-pos" && exec "$root/stubs/api-pos/node_modules/.bin/json-server" db.json --host 127.0.0.1 --port 5080 \
  --routes "$root/stubs/api-pos/routes.json" --static public --quiet) > "$work/api-pos.log" 2>&1 &
echo $! > "$work/api-pos.pid"
started+=($!)
for _ in $(seq 100); do (echo > /dev/tcp/127.0.0.1/5080) 2> /dev/null && break; sleep 0.2; done
kill -0 "$(cat "$work/api-pos.pid")" || { cat "$work/api-pos.log"; exit 1; }

if [ "$mode" = test ]; then
  dotnet build "$root/tests/Server_Printer.Tests" -c Release -nologo -v q
  mkdir -p "$work/tests" && cd "$work/tests"
  status=0
  mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    "$root/tests/Server_Printer.Tests/bin/Release/net48/Server_Printer.Tests.dll" -parallel none -noshadow | tee xunit.log || status=$?
  sed -n 's/.*Total: \([0-9]*\), Errors: [0-9]*, Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3/p' xunit.log |
    while read -r total failed skipped; do echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"; done
  exit "$status"
fi

dotnet build "$root/src" -c Release -nologo -v q
cp "$root/stubs/server-printer.settings.json" "$root/src/bin/Release/net48/"
mkdir -p "$work/app" && cd "$work/app"
mono "$root/src/bin/Release/net48/Server_Printer.exe"
