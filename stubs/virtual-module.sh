#!/usr/bin/env bash
# Stand-in for the laser module and its serial cable: builds the modem-line shim and the stand-in
# module, links two pseudo-terminals with socat, runs the module on one end, exports the other end
# as MODULE_PORT, runs the given command and stops socat and the module when it ends.
set -e
here=$(cd "$(dirname "$0")" && pwd)
run="$here/run"
mkdir -p "$run"
rm -f "$run/ttyTool" "$run/ttyModule"
gcc -shared -fPIC -o "$run/serial-lines.so" "$here/serial-lines.c" -ldl
dotnet build -nologo -v q "$here/ModuleSimulator" -o "$run/simulator" >/dev/null
socat pty,raw,echo=0,link="$run/ttyTool" pty,raw,echo=0,link="$run/ttyModule" &
socat_pid=$!
trap 'kill $module_pid $socat_pid 2>/dev/null || true' EXIT
for i in $(seq 50); do [ -e "$run/ttyTool" ] && [ -e "$run/ttyModule" ] && break; sleep 0.1; done
export LD_PRELOAD="$run/serial-lines.so" MODULE_PORT="$run/ttyTool"
mono "$run/simulator/ModuleSimulator.exe" "$run/ttyModule" &
module_pid=$!
echo "MODULE_PORT=$MODULE_PORT"
"$@"
