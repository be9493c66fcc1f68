#!/usr/bin/env bash
# Builds everything and runs all tests (WinForms tests under Xvfb, on Mono); ends with one line of totals.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
log=$(mktemp)
trap 'rm -f "$log"' EXIT
status=0
xvfb-run -a dotnet test BackEnd.slnx "$@" 2>&1 | tee "$log" || status=$?
awk '/^(Passed|Failed)!/ { for (i = 1; i < NF; i++) { if ($i == "Passed:") p += $(i+1); if ($i == "Failed:") f += $(i+1) } }
     END { printf "%d passed, %d failed\n", p, f }' FS='[ ,]+' "$log"
exit $status
