#!/usr/bin/env bash
# Makes the certificates the runs need, outside the repository (nothing generated is committed):
# - a signing certificate (RSA 2048, CN=Albeno Fiscal Test) with its private key in Mono's LocalMachine "My" store;
# - a TLS certificate for localhost, trusted by Mono, that the fiscal service stand-in serves.
# Usage: setup-certificates.sh DIR   (DIR receives signing.pfx, localhost.crt and localhost.key)
set -euo pipefail
dir=${1:?usage: setup-certificates.sh DIR}
mkdir -p "$dir"
pass=albeno
store=/usr/share/.mono/certs
mkdir -p "$store/My"
# X509Store(StoreLocation.LocalMachine) opens "MY" while certmgr writes "My".
[ -e "$store/MY" ] || ln -s My "$store/MY"

if [ ! -f "$dir/signing.pfx" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Albeno Fiscal Test" \
    -keyout "$dir/signing.key" -out "$dir/signing.crt" 2>/dev/null
  openssl pkcs12 -export -inkey "$dir/signing.key" -in "$dir/signing.crt" -out "$dir/signing.pfx" -passout pass:$pass \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
fi
serial=$(openssl x509 -in "$dir/signing.crt" -noout -serial | cut -d= -f2)
# certmgr lists the serial with its bytes in reverse order.
if ! certmgr -list -c -m My 2>/dev/null | grep -qi "$(echo "$serial" | fold -w2 | tac | tr -d '\n')"; then
  certmgr -add -c -m -p $pass My "$dir/signing.pfx" >/dev/null
  certmgr -importKey -m -p $pass My "$dir/signing.pfx" >/dev/null
fi

if [ ! -f "$dir/localhost.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -keyout "$dir/localhost.key" -out "$dir/localhost.crt" 2>/dev/null
fi
if ! cmp -s "$dir/localhost.crt" /usr/local/share/ca-certificates/albeno-fiscal-localhost.crt; then
  cp "$dir/localhost.crt" /usr/local/share/ca-certificates/albeno-fiscal-localhost.crt
  update-ca-certificates >/dev/null 2>&1
fi
echo "$serial"
