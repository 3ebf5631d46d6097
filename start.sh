#!/usr/bin/env bash
# Start: builds CyteTo and the modem-line preload (stubs/modem_lines.c), starts the simulated
# logger (stubs/logger_sim.py) on a free /dev/ttyUSB<n> and runs the program under Mono against
# it, on $DISPLAY or else in xvfb-run, with stubs/ (the pnputil stand-in) at the front of PATH;
# the simulator stops when the program ends. Run as root (the simulator creates the /dev link).
# Logs: a new /tmp/cyteto-run.* folder, named at start.
#   ./start.sh                  the program with the simulated logger
#   ./start.sh --update 1.0.1   the same, with a version file holding 1.0.1 served on 127.0.0.1
#                               for the online version check
# Further arguments go to the simulator, e.g. ./start.sh --fw 1.0.9
# The online version check always reads the appSetting UpdateVersionUrl, which is pointed at this
# machine in bin/Debug/net48/CyteTo.exe.config (nothing listens there without --update).
set -euo pipefail
cd "$(dirname "$0")"
update=""
if [ "${1:-}" = "--update" ]; then update=$2; shift 2; fi

dotnet build CyteTo.csproj -nologo -v q
exe=$PWD/bin/Debug/net48/CyteTo.exe
[ -f "$exe" ] || { echo "start.sh: $exe was not built" >&2; exit 1; }
run=$(mktemp -d /tmp/cyteto-run.XXXXXX)
# LD_PRELOAD splits its list at spaces and colons, so the library goes to the run folder.
gcc -shared -fPIC -o "$run/modem_lines.so" stubs/modem_lines.c -ldl

n=0
while [ -e /dev/ttyUSB$n ] || [ -L /dev/ttyUSB$n ]; do n=$((n + 1)); done
pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait' EXIT
python3 stubs/logger_sim.py --port $n --modem-log "$run/modem.log" --log "$run/logger.log" \
    --state "$run/logger_state.json" "$@" &
pids+=($!)
for _ in $(seq 50); do [ -L /dev/ttyUSB$n ] && break; sleep 0.1; done
[ -L /dev/ttyUSB$n ] || { echo "start.sh: the simulator did not start" >&2; exit 1; }

port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
if [ -n "$update" ]; then
    mkdir "$run/www"
    echo "$update" >"$run/www/version.txt"
    python3 -m http.server --bind 127.0.0.1 --directory "$run/www" "$port" >"$run/http.log" 2>&1 &
    pids+=($!)
fi
python3 - "$exe.config" "http://127.0.0.1:$port/version.txt" <<'EOF'
import re, sys
path, url = sys.argv[1:]
text = open(path, encoding="utf-8").read()
entry = '<add key="UpdateVersionUrl" value="%s" />' % url
if 'key="UpdateVersionUrl"' in text:
    text = re.sub(r'<add key="UpdateVersionUrl"[^>]*/>', entry, text)
else:
    text = text.replace("<appSettings>", "<appSettings>\n    " + entry, 1)
open(path, "w", encoding="utf-8").write(text)
EOF

echo "start.sh: simulated logger on /dev/ttyUSB$n, logs in $run"
cmd=(env LD_PRELOAD="$run/modem_lines.so" FAKE_MODEM_LOG="$run/modem.log" MONO_IOMAP=all PATH="$PWD/stubs:$PATH"
     mono "$exe")
if [ -n "${DISPLAY:-}" ]; then
    "${cmd[@]}"
else
    xvfb-run -a -s "-screen 0 1280x1024x24" "${cmd[@]}"
fi
