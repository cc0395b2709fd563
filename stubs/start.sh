#!/usr/bin/env bash
# Runs HF_Reader (or, with "test", its tests) beside the stand-in reader, inside a private network
# namespace whose only adapter is 192.0.2.1/24, so that the UDP search never leaves the machine.
# The stand-in serves a socat pseudo-terminal pair (its end registered as the program's serial
# port in Mono's registry), TCP on port 5000 and the search on UDP port 1524; ptyioctl.so lets
# Mono's SerialPort open a pseudo-terminal.
set -euo pipefail
cd "$(dirname "$0")/.."
if [ "${1:-}" != inside ]; then
    dotnet build HF_Reader.slnx -v q -nologo
    gcc -shared -fPIC -o stubs/bin/ptyioctl.so stubs/ptyioctl.c -ldl
    exec unshare -n bash stubs/start.sh inside "$@"
fi
shift
ip link set lo up
ip link add va type veth peer name vb
ip addr add 192.0.2.1/24 dev va
ip link set va up
ip link set vb up
run=$(mktemp -d /tmp/hf.XXXX)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
export MONO_REGISTRY_PATH=$run/registry LD_PRELOAD=$PWD/stubs/bin/ptyioctl.so
socat pty,raw,echo=0,link="$run/ttyA" pty,raw,echo=0,link="$run/ttyB" &
while [ ! -e "$run/ttyB" ]; do sleep 0.1; done
mono stubs/bin/Debug/net48/StandInReader.exe serial="$run/ttyB" peer="$run/ttyA" tcp=5000 ip=192.0.2.1 > "$run/reader.log" &
while ! grep -q ready "$run/reader.log"; do sleep 0.2; done
if [ "${1:-}" = test ]; then
    xvfb-run -a dotnet test HF_Reader.slnx --no-build
elif [ -n "${DISPLAY:-}" ]; then
    mono src/bin/Debug/net48/HF_Reader.exe
else
    xvfb-run -a mono src/bin/Debug/net48/HF_Reader.exe
fi
