#!/bin/bash
# Builds the module, then starts the stand-in Eloqua login server and Mono's xsp4 serving the
# module folder on 127.0.0.1. Ctrl+C stops both.
set -e
cd "$(dirname "$0")"
dotnet build src -nologo -v q
stubs/xsp/build.sh
node stubs/login-server.js 8081 &
trap 'kill $!' EXIT
echo "Settings page: http://127.0.0.1:8080/Views/Admin/Settings.aspx"
cd src
MONO_PATH=../stubs/xsp/bin mono ../stubs/xsp/bin/xsp4.exe --address 127.0.0.1 --port 8080 --nonstop
