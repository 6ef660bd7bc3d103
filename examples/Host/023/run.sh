#!/usr/bin/env bash
# Runs the jobs of 023_valvivexinteraction through examples/Host as the native host does, against the
# interaction service stand-in (LoopbackServers "interaction", HTTPS on 127.0.0.1:18440; needs openssl for its
# certificate). The host's configuration (Host.exe.config here: LioServerId=0, LioServer, LioPort, the module's
# log section) is given by a host folder with Host.exe copied beside links to bin/; the log goes to HOST_LOGS
# (default: a new temporary folder). Needs bin/ built and Xvfb (the wait window).
#   [HOST_LOGS=<folder>] examples/Host/023/run.sh
set -euo pipefail
cd "$(dirname "$0")/../../.."
dir=examples/Host/023
host=$(mktemp -d)
export HOST_LOGS=${HOST_LOGS:-$(mktemp -d)}
ln -s "$PWD"/bin/* "$host"/
rm "$host/Host.exe" "$host/Host.exe.config"
cp bin/Host.exe "$dir/Host.exe.config" "$host"/
mkfifo "$host/stdin"
mono bin/LoopbackServers.exe interaction < "$host/stdin" &
servers=$!
exec 3> "$host/stdin"
trap 'kill $servers 2>/dev/null; exec 3>&-; rm -rf "$host"' EXIT
sleep 3
H() { xvfb-run -a mono "$host/Host.exe" valvivex.interaction valvivex.interaction.ComStarter Initialize $dir/initialize.xml -- "$@"; }

echo "== highest interaction (string form), then with the wait window"
H HighestInteractionStr @$dir/highest.xml -- HighestInteractionStr @$dir/highest-wait.xml
echo "== interaction link and one-to-many link, plain and Base64"
H LinkInteractionStr @$dir/link.xml -- LinkInteractionBase64Str @$dir/link.xml -- OneToManyStr @$dir/onetomany.xml -- OneToManyBase64Str @$dir/onetomany.xml
echo "== test and ping"
H TestServiceStr @$dir/highest.xml -- PingServiceStr @$dir/highest.xml
echo "== asynchronous: start the monitor, send, wait (two test calls), pick up twice"
H MonitorSemaphoreStarted -- HighestInteractionAsyncStr @$dir/highest-async.xml -- TestServiceStr @$dir/highest.xml -- TestServiceStr @$dir/highest.xml -- PickUpSemaforStr job-1 -- PickUpSemaforStr job-1
echo "== the module's log in $HOST_LOGS"
ls -l "$HOST_LOGS"
