#!/bin/bash
# Builds into stubs/xsp/bin a copy of Mono's xsp4 that starts under Mono 6.8 (see XspTls.cs).
set -e
cd "$(dirname "$0")"
mkdir -p bin
cecil=$(ls /usr/lib/mono/gac/Mono.Cecil/0.11*/Mono.Cecil.dll)
mcs -nologo -t:library -out:bin/XspTls.dll XspTls.cs
mcs -nologo -out:bin/PatchXsp.exe -r:"$cecil" PatchXsp.cs
MONO_PATH="$(dirname "$cecil")" mono bin/PatchXsp.exe /usr/lib/mono/4.5/xsp4.exe bin/xsp4.exe
