#!/usr/bin/env bash
# Stand-in start for the app on Linux: serves stubs/settings.json as the settings server on
# localhost:8765, then runs the app under Mono on $DISPLAY with the Windows stand-in library.
# Build first with `make`.
cd "$(dirname "$0")/.."
python3 -m http.server 8765 --bind 127.0.0.1 --directory stubs >/dev/null 2>&1 &
server=$!
trap 'kill $server' EXIT
sleep 1
LD_PRELOAD=$PWD/stubs/libuser32.so LD_LIBRARY_PATH=$PWD/stubs mono 001_ESTARTAppv4/bin/Debug/net48/E_START_App_v4.exe
