#!/usr/bin/env bash
# Runs the jobs of 017_raldezo through examples/Host as the native host does (raldezo.ComClient), against the
# application-server stand-in (LoopbackServers "appserver", HTTPS on 127.0.0.1:18470; needs openssl for its
# certificate). The host's configuration (Host.exe.config.in here, with the stand-in's certificate put in as
# serverCertificate) is given by a host folder with Host.exe copied beside links to bin/. Needs bin/ built and Xvfb.
#   examples/Host/017/run.sh [trace-file]
set -euo pipefail
cd "$(dirname "$0")/../../.."
dir=$PWD/examples/Host/017
host=$(mktemp -d)
trace=${1:-$host/trace.log}
ln -s "$PWD"/bin/* "$host"/
rm "$host/Host.exe" "$host/Host.exe.config"
cp bin/Host.exe "$host"/
mkfifo "$host/stdin"
mono bin/LoopbackServers.exe appserver < "$host/stdin" > "$host/servers.log" &
servers=$!
exec 3> "$host/stdin"
trap 'kill $servers 2>/dev/null; exec 3>&-; rm -rf "$host"' EXIT
sleep 3
pfx=${LOOPBACK_HTTPS_PFX:-${TMPDIR:-/tmp}/loopback-https/server.pfx}
cert=$(openssl pkcs12 -in "$pfx" -passin pass:"${LOOPBACK_HTTPS_PASSWORD:-loopback}" -nokeys -clcerts 2>/dev/null | openssl x509 -outform der | base64 -w0)
sed -e "s#@CERT@#$cert#" -e "s#@TRACE@#$trace#" "$dir/Host.exe.config.in" > "$host/Host.exe.config"
H() { xvfb-run -a mono "$host/Host.exe" raldezo raldezo.ComClient "$@"; }

echo "== session: Init2Xml (the background pipeline), then the AIS information once it has run"
H Init2Xml $dir/init.xml -- WaitServicesStatus 0 5000 -- AisGetInfoByUrlXml -- AisDbId -- GetCgmserverUrl 0 -- GetAisUrl 0
