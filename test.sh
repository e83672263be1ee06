#!/usr/bin/env bash
# Builds every part and runs all tests: xunit's console runner under Mono, windows under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Components.sln -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
xvfb-run -a mono --debug "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/Tests.dll -noshadow "$@"
