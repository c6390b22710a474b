#!/usr/bin/env bash
# Builds everything and runs the tests under Mono and Xvfb; the last line is "tests: N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
config=Release
dotnet build TALTEDEX.sln -c $config -nologo -v q -clp:ErrorsOnly || { echo "tests: 0 passed, 1 failed"; exit 1; }
# The LD_PRELOAD shim that lets Mono's SerialPort open a pty (stubs/ptyshim).
if [ -f stubs/ptyshim/ptyshim.c ]; then
  gcc -shared -fPIC -O2 -o stubs/ptyshim/libptyshim.so stubs/ptyshim/ptyshim.c -ldl || exit 1
  export TALTEDEX_PTYSHIM="$PWD/stubs/ptyshim/libptyshim.so"
fi
runner=$(find "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')" -path '*xunit.runner.console/2.9.3/tools/net48/xunit.console.exe' | head -1)
passed=0; failed=0; rc=0
mkdir -p tests/results
for dll in tests/*/bin/$config/*.Tests.dll; do
  name=$(basename "$dll" .dll)
  xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" "$dll" -noshadow -parallel none -xml "tests/results/$name.xml" || rc=1
  if [ -f "tests/results/$name.xml" ]; then
    p=$(grep -o 'passed="[0-9]*"' "tests/results/$name.xml" | head -1 | tr -dc 0-9)
    f=$(grep -o 'failed="[0-9]*"' "tests/results/$name.xml" | head -1 | tr -dc 0-9)
    e=$(grep -o 'errors="[0-9]*"' "tests/results/$name.xml" | head -1 | tr -dc 0-9)
    passed=$((passed + ${p:-0})); failed=$((failed + ${f:-0} + ${e:-0}))
  else
    failed=$((failed + 1))
  fi
done
echo "tests: $passed passed, $failed failed"
[ $rc -eq 0 ] && [ $failed -eq 0 ]
