#!/usr/bin/env bash
# Installs what a fresh Debian machine lacks, builds every part and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null || ! command -v mono-service >/dev/null || ! command -v xvfb-run >/dev/null \
    || ! command -v xauth >/dev/null || ! ls /usr/lib/libgdiplus.so* >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete libgdiplus xvfb xauth
fi

dotnet build Cymemex.slnx

# Magick.NET (the service) and Windows Forms (ScanStation) cannot share a process: two test runs.
export MONO_IOMAP=all
xunit="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mono "$xunit" tests/bin/Debug/Tests.dll -noshadow -notrait Part=ScanStation
xvfb-run -a mono "$xunit" tests/bin/Debug/Tests.dll -noshadow -trait Part=ScanStation
