#!/bin/bash
# Installs Mono when it is missing, builds everything, then runs the tests (`bash build.sh test`)
# or starts the example site (`bash build.sh start`).
set -e
cd "$(dirname "$0")"

if ! command -v mono > /dev/null; then
    apt-get update && apt-get install -y mono-devel
fi

dotnet build tests/Tests.csproj

case "$1" in
    test) mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll ;;
    start) cd example/site && exec mono bin/Host.exe ;;
esac
