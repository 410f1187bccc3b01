#!/usr/bin/env bash
# Builds the solution, then runs each test class in its own process: the game classes each get a
# fresh game (its static state lives for the process). Prints "N passed, N failed" at the end.
set -e
cd "$(dirname "$0")/.."
dotnet build GarleTro.sln -nologo -v q -clp:ErrorsOnly "$@"
log=$(mktemp)
status=0
for class in $(grep -ho 'public class [A-Za-z]*Tests\b' tests/*.cs | awk '{print $3}' | sort); do
  dotnet test tests/Tests.csproj --no-build --filter "FullyQualifiedName~$class." "$@" 2>&1 | tee -a "$log" | grep -E '^(Passed|Failed)!|\[FAIL\]' || status=1
done
grep -E '^(Passed|Failed)!' "$log" | sed -E 's/.*Failed: *([0-9]+), Passed: *([0-9]+).*/\2 \1/' \
  | awk '{p+=$1; f+=$2} END {print p " passed, " f " failed"; exit f > 0}' || status=1
rm -f "$log"
exit $status
