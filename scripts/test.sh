#!/usr/bin/env bash
# Starts the servers, builds the solution and runs all tests, then prints "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."

bash scripts/servers.sh || exit 1
output=$(mktemp)
dotnet test AssetPerformanceManagement.sln 2>&1 | tee "$output"
status=${PIPESTATUS[0]}
grep -oE "(Passed|Failed): +[0-9]+" "$output" \
    | awk '{ sum[$1] += $2 } END { printf "%d passed, %d failed\n", sum["Passed:"], sum["Failed:"] }'

rm -f "$output"
exit "$status"
