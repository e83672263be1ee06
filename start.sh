#!/usr/bin/env bash
# Builds and starts the example host: the script editor control in a window. Its argument, a
# folder of extension files (*.ebn), gives the DOM text that ScriptSense offers names from.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$here/examples/ScriptSenseHost/ScriptSenseHost.csproj" -nologo -v q >&2
exec mono "$here/examples/ScriptSenseHost/bin/Debug/ScriptSenseHost.exe" "$@"
