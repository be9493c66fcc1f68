#!/usr/bin/env bash
# Builds everything and runs all tests (WinForms tests under Xvfb, on Mono); ends with one line of totals.
# Mono 6.8 now and then crashes a test host inside its runtime (SIGSEGV); a run that a crashed host aborted is run
# once more, so that only a crash, never a failing test, is retried.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
log=$(mktemp)
trap 'rm -f "$log"' EXIT
run() { status=0; xvfb-run -a dotnet test BackEnd.slnx "$@" 2>&1 | tee "$log" || status=$?; }
run "$@"
if [ "$status" -ne 0 ] && grep -q "Test host process crashed" "$log" && ! grep -q "^Failed!" "$log"; then
  echo "A test host crashed; running the tests once more."
  run --no-build "$@"
fi
awk '/^(Passed|Failed)!/ { for (i = 1; i < NF; i++) { if ($i == "Passed:") p += $(i+1); if ($i == "Failed:") f += $(i+1) } }
     END { printf "%d passed, %d failed\n", p, f }' FS='[ ,]+' "$log"
exit $status
