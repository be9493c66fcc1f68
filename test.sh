#!/usr/bin/env bash
# Builds everything and runs all tests (WinForms tests under Xvfb, on Mono).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
xvfb-run -a dotnet test BackEnd.slnx "$@"
