#!/usr/bin/env bash
# Builds every part, stand-in and test project (Transfer.slnx), then runs the xunit tests under
# Mono inside Xvfb, one test assembly at a time, and closes with "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Transfer.slnx -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
rm -rf TestResults && mkdir -p TestResults
for tests in tests/*/bin/Debug/*.Tests.dll; do
    xvfb-run -a mono "$runner" "$tests" -noappdomain -parallel none \
        -xml "TestResults/$(basename "$tests" .dll).xml" || true
done
python3 - tests/*/bin/Debug/*.Tests.dll <<'PY'
import os, sys, xml.etree.ElementTree as ET
passed = failed = 0
for tests in sys.argv[1:]:
    name = "TestResults/" + os.path.basename(tests)[:-4] + ".xml"
    if not os.path.exists(name):
        failed += 1  # the runner died before writing its results
        continue
    for a in ET.parse(name).getroot().iter("assembly"):
        passed += int(a.get("passed"))
        failed += int(a.get("failed")) + int(a.get("errors", 0))
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or passed == 0 else 0)
PY
