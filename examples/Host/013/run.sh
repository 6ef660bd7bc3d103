#!/usr/bin/env bash
# Runs 013_Galnobex's COM job through examples/Host as the native host does: a DPGW token from the
# application server's stand-in (LoopbackServers "dpgw", HTTPS on 127.0.0.1:18441; needs openssl for its
# certificate), then a request the server refuses (no parameters) and one to a port where no server listens.
# The host's configuration (Host.exe.config here: the module's log section) is given by a host folder with Host.exe
# copied beside links to bin/; the log goes to HOST_LOGS (default: a new temporary folder). Needs bin/ built.
#   [HOST_LOGS=<folder>] examples/Host/013/run.sh
set -euo pipefail
cd "$(dirname "$0")/../../.."
dir=examples/Host/013
host=$(mktemp -d)
export HOST_LOGS=${HOST_LOGS:-$(mktemp -d)}
ln -s "$PWD"/bin/* "$host"/
rm "$host/Host.exe" "$host/Host.exe.config"
cp bin/Host.exe "$dir/Host.exe.config" "$host"/
mkfifo "$host/stdin"
mono bin/LoopbackServers.exe dpgw < "$host/stdin" &
servers=$!
exec 3> "$host/stdin"
trap 'kill $servers 2>/dev/null; exec 3>&-; rm -rf "$host"' EXIT
sleep 3
mono "$host/Host.exe" Galnobex Galnobex.Tools.ComStarter GetTokenTextDPGW @$dir/token.xml -- GetTokenTextDPGW @$dir/token-refused.xml \
  -- GetTokenTextDPGW @$dir/token-unreachable.xml
echo "== the module's log in $HOST_LOGS"
ls -l "$HOST_LOGS"
