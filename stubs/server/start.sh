#!/usr/bin/env bash
# STAND-IN: starts the local HTTPS stand-in for updates.example and license.example (server.py).
# Run as root: makes a self-signed certificate for both names, adds it to the machine's trust store
# (Mono's store follows through ca-certificates-mono's hook), points both names at 127.0.0.1 in
# /etc/hosts and starts the server in the background, waiting until it answers.
# Usage: stubs/server/start.sh [update folder]   (default /tmp/brireno-updates; holds version.txt, files/)
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dir="$(mkdir -p "${1:-/tmp/brireno-updates}" && cd "${1:-/tmp/brireno-updates}" && pwd)"
state=/tmp/brireno-server
mkdir -p "$state" "$dir/files"
[ -f "$dir/version.txt" ] || echo "1.0.0" > "$dir/version.txt"

crt=/usr/local/share/ca-certificates/brireno-stand-in.crt
if [ ! -f "$state/server.crt" ] || ! cmp -s "$state/server.crt" "$crt"; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout "$state/server.key" -out "$state/server.crt" \
    -subj "/CN=updates.example" \
    -addext "subjectAltName=DNS:updates.example,DNS:license.example" \
    -addext "basicConstraints=critical,CA:TRUE" \
    -addext "keyUsage=critical,digitalSignature,keyEncipherment,keyCertSign" \
    -addext "extendedKeyUsage=serverAuth" 2>/dev/null
  cp "$state/server.crt" "$crt"
  update-ca-certificates >/dev/null 2>&1
fi

grep -q "updates.example" /etc/hosts || echo "127.0.0.1 updates.example license.example" >> /etc/hosts

if [ -f "$state/pid" ] && kill -0 "$(cat "$state/pid")" 2>/dev/null; then kill "$(cat "$state/pid")"; sleep 0.5; fi
nohup python3 "$here/server.py" --dir "$dir" --cert "$state/server.crt" --key "$state/server.key" \
  > "$state/server.log" 2>&1 < /dev/null &
echo $! > "$state/pid"

for _ in $(seq 50); do
  curl -sf -X POST https://updates.example/api/check-version-v2.php -d app_id=3 >/dev/null && break
  sleep 0.2
done
curl -sf -X POST https://updates.example/api/check-version-v2.php -d app_id=3 >/dev/null \
  || { echo "stand-in server did not answer; see $state/server.log" >&2; exit 1; }

# Mono's own check: an HttpWebRequest must trust the certificate.
if [ ! -f "$state/check.exe" ]; then
  cat > "$state/check.cs" <<'EOF'
class C { static void Main() { System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
  var r = (System.Net.HttpWebResponse)System.Net.WebRequest.Create("https://updates.example/update/file-name.php").GetResponse(); r.Close(); } }
EOF
  mcs -out:"$state/check.exe" "$state/check.cs" >/dev/null
fi
mono "$state/check.exe" || { echo "Mono does not trust the stand-in certificate" >&2; exit 1; }
echo "stand-in server on https://updates.example and https://license.example (pid $(cat "$state/pid"), folder $dir)"
