#!/usr/bin/env bash
# Starts the service (start.sh) and runs the client tests, which post to it as the app does.
set -euo pipefail
cd "$(dirname "$0")"
./start.sh
dotnet test tests/EventService.Tests
