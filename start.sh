#!/usr/bin/env bash
# Builds, starts the stand-in server (stubs/Server) on 127.0.0.1:4530 and the program under Mono, its
# browser stand-in playing a page script (default stubs/page/login.page; the URL key of its config).
# Usage: ./start.sh [page script]
set -euo pipefail
cd "$(dirname "$0")"
page="$(realpath "${1:-stubs/page/login.page}")"
dotnet build velritix.sln -c Release -nologo -v q -clp:ErrorsOnly
data=$(mktemp -d); cp -r stubs/Server/data/. "$data"
mono stubs/Server/bin/Release/Server.exe 4530 "$data" & server=$!
trap 'kill $server 2>/dev/null; rm -rf "$data"' EXIT
sed -i "s|key=\"URL\" value=\"[^\"]*\"|key=\"URL\" value=\"$page\"|" 013_AM/bin/Release/velritix.exe.config
export MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then wrap="xvfb-run -a"; else wrap=""; fi
$wrap mono 013_AM/bin/Release/velritix.exe
