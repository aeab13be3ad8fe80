#!/usr/bin/env bash
# The one command of the README: installs what is missing (Debian's Mono packages), makes the
# certificates, builds the solution and runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
configuration=${CONFIGURATION:-Debug}

packages="mono-devel mono-4.0-service xvfb ca-certificates-mono"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

certs=${ALBENO_CERTS:-/tmp/albeno-certs}
bash scripts/setup-certificates.sh "$certs" >/dev/null

dotnet build Albeno.sln -c "$configuration" -nologo -v q

nuget_packages=$(dotnet nuget locals global-packages --list | sed "s/^global-packages: //")
runner=${nuget_packages%/}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
result=$(mktemp)
status=0
ALBENO_CERTS=$certs mono "$runner" "tests/bin/$configuration/net48/Albeno.Tests.dll" -parallel none -xml "$result" || status=$?
python3 - "$result" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
print(f"{a.get('passed')} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {a.get('skipped')} skipped")
PY
exit $status
