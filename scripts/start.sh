#!/usr/bin/env bash
# The start: the broker and the Mongo stand-in (when not running), then the host, which runs the
# stand-in services, the service and the web server on http://127.0.0.1:8080 until Ctrl+C.
set -euo pipefail
cd "$(dirname "$0")/.."

bash scripts/servers.sh
dotnet build host/AssetPerformanceManagement.Host.csproj -nologo -v quiet -clp:ErrorsOnly
exec mono host/bin/Debug/net48/AssetPerformanceManagement.Host.exe "$@"
