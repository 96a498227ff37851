#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, then runs every test under Mono (inside Xvfb when there is no
# display). Ends with "N passed, N failed" from the runner's own counts; exits non-zero when a test fails.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dotnet build "$here/../stubs/sqlcmd/sqlcmd.csproj" -nologo -v q -c Debug
dotnet build "$here/TalneFen.Tests/TalneFen.Tests.csproj" -nologo -v q -c Debug
export PATH="$here/../stubs/bin:$PATH"
bash "$here/../stubs/printer-setup.sh"
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then
    # Xvfb picks a free display and writes its number once it accepts connections.
    display_file=$(mktemp)
    Xvfb -displayfd 3 -screen 0 1600x1000x24 -nolisten tcp 3>"$display_file" >/dev/null 2>&1 &
    xvfb_pid=$!
    # Waits for Xvfb to exit, so its cleanup cannot remove the socket of an Xvfb that a next run starts.
    trap 'kill "$xvfb_pid" 2>/dev/null && { wait "$xvfb_pid" 2>/dev/null || true; }; rm -f "$display_file"' EXIT
    for _ in $(seq 1 100); do [ -s "$display_file" ] && break; sleep 0.1; done
    export DISPLAY=":$(cat "$display_file")"
fi
set +e
mono "$runner" "$here/TalneFen.Tests/bin/Debug/net48/TalneFen.Tests.dll" -noshadow "$@" | tee /tmp/talnefen-tests.log
status=${PIPESTATUS[0]}
set -e
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" /tmp/talnefen-tests.log | tail -1)
read -r total errors failed skipped <<<"$(sed -E 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/' <<<"$summary")"
echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
exit "$status"
