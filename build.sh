#!/usr/bin/env bash
# Builds every project of the solution and runs every test (net48 tests run on Mono).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build ZalvoLio.slnx -nologo
dotnet test tests/ZalvoLio.Tests/ZalvoLio.Tests.csproj -nologo --no-build
