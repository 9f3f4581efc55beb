#!/usr/bin/env bash
# Builds the program, its stand-ins and the tests, then runs the tests (under Xvfb, since some
# show a window) from the tests' output folder.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build EldaVan.slnx
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd tests/bin/Debug/net48
xvfb-run -a mono "$runner" EldaVan.Tests.dll "$@" |
  awk -F'[:,] *' '{ print } /Total:/ { print $2 - $4 - $6 - $8 " passed, " $4 + $6 " failed" }'
