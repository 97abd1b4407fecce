#!/usr/bin/env bash
# Installs and starts what the tests need, builds, and runs the tests against MariaDB (database
# offroad_test) and a stand-in of their own on port 5101.
. "$(dirname "$0")/scripts/services.sh"
start_stand_in 5101 "$(mktemp -d)"
export WeChatApiHost=http://127.0.0.1:5101 ConnectionStrings__endpoint=http://127.0.0.1:5101
dotnet test tests/CrossCountryApplet.Tests --no-build
