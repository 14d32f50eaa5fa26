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
if [ -z "${DISPLAY:-}" ]; then
  n=90; while [ -e /tmp/.X$n-lock ]; do n=$((n+1)); done
  Xvfb :$n -screen 0 1280x1024x24 >/dev/null 2>&1 & xvfb=$!
  trap 'kill $xvfb 2>/dev/null' EXIT
  export DISPLAY=:$n; sleep 1
fi
# One runner process per test assembly (Windows Forms under Mono does not survive the runner's
# AppDomains of several assemblies in one process). The program's own threads keep its process alive
# after its tests, as the program ends itself by killing its process: once the runner has written its
# results, it is ended.
rc=0
for dll in tests/*/bin/Release/*.Tests.dll; do
  xml="TestResults/$(basename "$dll" .dll).xml"
  mono "$runner" "$dll" -noshadow -xml "$xml" & pid=$!
  while kill -0 $pid 2>/dev/null && ! grep -qs '</assemblies>' "$xml"; do sleep 1; done
  sleep 2; kill -9 $pid 2>/dev/null || true; wait $pid 2>/dev/null || true
  head=$(grep -o '<assembly [^>]*>' "$xml" 2>/dev/null || true)
  [[ "$head" == *'failed="0"'* && "$head" == *'errors="0"'* ]] || rc=1
done
exit $rc
