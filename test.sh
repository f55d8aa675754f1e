#!/usr/bin/env bash
# Builds the solution and runs the tests: xunit's net48 console under Mono, in a virtual display
# (xvfb-run), with MONO_IOMAP=all for the code's Windows paths. Starts the update/licence server
# stand-in first when it does not answer (stubs/server/start.sh, needs root). Last line: "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")"
out="out${BUILD_SLOT:+.$BUILD_SLOT}"
dotnet build BrireNo.slnx -nologo -v quiet -clp:ErrorsOnly
curl -sf -X POST https://updates.example/api/check-version-v2.php -d app_id=3 >/dev/null 2>&1 \
  || stubs/server/start.sh "${BRIRENO_UPDATE_DIR:-/tmp/brireno-updates}"
rm -f "$out/TestResults.xml"
MONO_IOMAP=all timeout 1200 xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  "$out/IxtaZa.Tests.dll" -noshadow -xml "$out/TestResults.xml" || true
python3 - "$out/TestResults.xml" <<'PY'
import os, sys, xml.etree.ElementTree as ET
runs = ET.parse(sys.argv[1]).getroot().findall("assembly") if os.path.exists(sys.argv[1]) else []
passed = sum(int(a.get("passed", 0)) for a in runs)
failed = sum(int(a.get("failed", 0)) + int(a.get("errors", 0)) for a in runs) + (0 if runs else 1)
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed else 0)
PY
