#!/usr/bin/env bash
# Builds and runs the tests: unit tests, and job tests that run the program (Form1) against the
# simulated logger (stubs/logger_sim.py) on a pseudo-terminal. Needs root (the simulator links
# /dev/ttyUSB<n>), Mono, Xvfb and gcc. Arguments go to `dotnet test` (e.g. --filter Connect).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
# LD_PRELOAD splits its list at spaces and colons, so the library goes to a path without them.
preload=$(mktemp -d /tmp/cyteto-stubs.XXXXXX)/modem_lines.so
gcc -shared -fPIC -o "$preload" "$root/stubs/modem_lines.c" -ldl
if LD_PRELOAD="$preload" /bin/true 2>&1 | grep -q .; then
    echo "run.sh: $preload cannot be preloaded" >&2; exit 1
fi
export LD_PRELOAD="$preload"
export FAKE_MODEM_LOG=$(mktemp /tmp/cyteto-modem.XXXXXX)
export MONO_IOMAP=all
export PATH="$root/stubs:$PATH"
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test "$root/tests" "$@"
