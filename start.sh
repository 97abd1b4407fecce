#!/usr/bin/env bash
# Starts the Web API on http://127.0.0.1:5000, with MariaDB and the stand-in of stubs/ on port 5100
# (objects it stores go to stand-in-store/).
. "$(dirname "$0")/scripts/services.sh"
start_stand_in 5100 "$PWD/stand-in-store"
dotnet run --no-build --project CrossCountryApplet --urls http://127.0.0.1:5000
