#!/usr/bin/env bash
# Builds everything (the scripts, the stand-ins, the start) and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
status=0
mono "$runner" tests/bin/Debug/Tests.dll -noshadow | tee /tmp/xunit-$$.txt || status=$?
# The summary as a plain closing line: "N passed, N failed, N skipped".
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/xunit-$$.txt |
  awk '{ printf "%d passed, %d failed, %d skipped\n", $1 - $2 - $3 - $4, $2 + $3, $4 }'
rm -f /tmp/xunit-$$.txt
exit $status
