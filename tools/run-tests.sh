#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests in the 32-bit Mono.
set -e
cd "$(dirname "$0")/.."
bash tools/mono32.sh
dotnet build tests/ScannerTool_v4.Tests -c Release -o build/tests
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
bash tools/mono32.sh "$packages/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe" build/tests/ScannerTool_v4.Tests.dll
