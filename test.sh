#!/usr/bin/env bash
# Builds every part and runs all tests (xunit on Mono through dotnet test).
set -euo pipefail
cd "$(dirname "$0")"
dotnet test Exam.slnx -nologo
