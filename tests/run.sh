#!/usr/bin/env bash
# Builds and runs the tests: unit tests, and job tests that run the program (Form1) against the
# simulated logger (stubs/logger_sim.py) on a pseudo-terminal. Needs root (the simulator links
# /dev/ttyUSB<n>), Mono, Xvfb and gcc. Arguments go to `dotnet test` (e.g. --filter Connect).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
mkdir -p "$root/bin/stubs"
gcc -shared -fPIC -o "$root/bin/stubs/modem_lines.so" "$root/stubs/modem_lines.c" -ldl
export LD_PRELOAD="$root/bin/stubs/modem_lines.so"
export FAKE_MODEM_LOG=$(mktemp /tmp/cyteto-modem.XXXXXX)
export MONO_IOMAP=all
export PATH="$root/stubs:$PATH"
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test "$root/tests" "$@"
