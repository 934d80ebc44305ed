#!/usr/bin/env bash
# Starts the host with its plug-ins: ./start.sh [net.pnml] [plugin:NAME ...] [p:key=value ...]
# Runs in the caller's working directory (the code generator reads and writes its files there).
here="$(cd "$(dirname "$0")" && pwd)"
bash "$here/install-deps.sh" || exit 1
if [ ! -f "$here/bin/PetriTool.exe" ]; then
  dotnet build "$here/PetriTool.sln" -nologo -v q || exit 1
fi
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a mono "$here/bin/PetriTool.exe" "$@"
else
  exec mono "$here/bin/PetriTool.exe" "$@"
fi
