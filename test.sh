#!/usr/bin/env bash
# Builds the game, the stand-ins, the example and the tests, then runs the tests on Mono.
# Ends with a line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q -o build/tests || exit 1
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mono "$runner" build/tests/Tests.dll -parallel none -noshadow | tee build/test-output.txt
rc=${PIPESTATUS[0]}
awk -F'[:,]' '/Total: [0-9]+, Errors/ { t=$2; e=$4; f=$6; s=$8 } END { printf "%d passed, %d failed%s\n", t-e-f-s, e+f, (s ? ", " s+0 " skipped" : "") }' build/test-output.txt
exit $rc
