#!/usr/bin/env bash
# Installs what is missing, builds everything, runs all tests under Mono and Xvfb.
set -o pipefail
cd "$(dirname "$0")"
bash ./install-deps.sh || exit 1
export MONO_IOMAP=all
dotnet build PetriTool.sln -nologo -v q 2>&1 | grep -E " error |Warn|Error|Elapsed" ; [ ${PIPESTATUS[0]} -eq 0 ] || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
log=$(mktemp)
xvfb-run -a mono "$runner" bin/Tests.dll -noshadow -parallel none 2>&1 | tee "$log"
summary=$(grep -E "^=== TEST EXECUTION SUMMARY ===" -A 3 "$log" | grep -E "Total: [0-9]+" | tail -1)
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
if [ -z "$summary" ]; then echo "0 passed, 1 failed"; exit 1; fi
failed=$((failed + errors))
passed=$((total - failed - skipped))
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
