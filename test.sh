#!/usr/bin/env bash
# Builds every part and runs all tests (xunit on Mono through dotnet test), closing with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
{ dotnet build Exam.slnx -nologo -v quiet && dotnet test Exam.slnx -nologo --no-build; } 2>&1 | tee run-tests.log
status=${PIPESTATUS[0]}
summary=$(grep -E "^(Passed|Failed)! " run-tests.log | tail -1)
passed=$(echo "$summary" | sed -nE 's/.*Passed: +([0-9]+).*/\1/p')
failed=$(echo "$summary" | sed -nE 's/.*Failed: +([0-9]+), Passed.*/\1/p')
rm -f run-tests.log
echo "${passed:-0} passed, ${failed:-0} failed"
exit $status
