#!/usr/bin/env bash
# Builds the solution and runs every test project (tests/*.Tests) with the xunit 2.9.3 net48
# console runner under Mono; under Xvfb where there is no display (Windows Forms tests).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build velritix.sln -c Release -nologo -v q -clp:ErrorsOnly
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mkdir -p TestResults
export MONO_IOMAP=all
dlls=$(ls tests/*/bin/Release/*.Tests.dll)
if [ -z "${DISPLAY:-}" ]; then wrap="xvfb-run -a"; else wrap=""; fi
$wrap mono "$runner" $dlls -noshadow -xml TestResults/results.xml
