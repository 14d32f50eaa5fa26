#!/usr/bin/env bash
# Builds the solution and runs every test project (tests/*.Tests) with the xunit 2.9.3 net48
# console runner under Mono; under Xvfb where there is no display (Windows Forms tests).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build velritix.sln -c Release -nologo -v q -clp:ErrorsOnly
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mkdir -p TestResults
rm -f TestResults/*.xml
export MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then wrap="xvfb-run -a"; else wrap=""; fi
# One runner process per test assembly, in the default AppDomain: Windows Forms under Mono does not
# run in a second AppDomain.
rc=0
for dll in tests/*/bin/Release/*.Tests.dll; do
  name=$(basename "$dll" .dll)
  $wrap mono "$runner" "$dll" -noshadow -noappdomain -xml "TestResults/$name.xml" || rc=1
done
exit $rc
