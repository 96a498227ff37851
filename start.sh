#!/usr/bin/env bash
# Builds and starts the program under Mono, with the stand-ins of stubs/ on PATH; inside Xvfb when there is no display.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/stubs/sqlcmd/sqlcmd.csproj" -nologo -v q
dotnet build "$here/src/TalneFen.csproj" -nologo -v q
export PATH="$here/stubs/bin:$PATH"
bash "$here/stubs/printer-setup.sh"
export MONO_IOMAP=all
xvfb=()
[ -n "${DISPLAY:-}" ] || xvfb=(xvfb-run -a -s "-screen 0 1600x1000x24")
exec "${xvfb[@]}" mono "$here/src/bin/Debug/net48/TalneFen.exe" "$@"
