#!/usr/bin/env bash
# Runs the jobs of 017_raldezo through examples/Host as the native host does (raldezo.ComClient), against the
# application-server stand-in (LoopbackServers "appserver", HTTPS on 127.0.0.1:18470, and its notification socket
# "pcdrctl" on 12343 and the local gateway of the older login "gateway" on 12385, the ports the code names; needs openssl for the certificate, cert-sync (mono) for the socket,
# xdotool and ImageMagick's import for the backup/restore dialogs, which are screenshot then closed). The host's configuration (Host.exe.config.in here, with the stand-in's certificate put in as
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
mono bin/LoopbackServers.exe appserver pcdrctl=12343 gateway=12385 < "$host/stdin" > "$host/servers.log" &
servers=$!
exec 3> "$host/stdin"
trap 'kill $servers 2>/dev/null; exec 3>&-; rm -rf "$host"' EXIT
sleep 3
pfx=${LOOPBACK_HTTPS_PFX:-${TMPDIR:-/tmp}/loopback-https/server.pfx}
cert=$(openssl pkcs12 -in "$pfx" -passin pass:"${LOOPBACK_HTTPS_PASSWORD:-loopback}" -nokeys -clcerts 2>/dev/null | openssl x509 -outform der | base64 -w0)
sed -e "s#@CERT@#$cert#" -e "s#@TRACE@#$trace#" "$dir/Host.exe.config.in" > "$host/Host.exe.config"
H() { xvfb-run -a mono "$host/Host.exe" raldezo raldezo.ComClient "$@" || true; }

S="Init2Xml $dir/init.xml"
echo "== session: Init2Xml (the background pipeline runs: lookup, AisGetInfoByUrl, AisSubscribe, AisInitModule per module, ping),"
echo "   then the AIS and server information"
H $S -- WaitServicesStatus 0 5000 -- AisGetInfoByUrlXml -- AisDbId -- GetCgmserverUrl 0 null null \
  -- GetCgmserverUrl 0 {3850A53F-8A0E-45E1-9F11-D801237D3694} 2.0 -- IsServerModuleAvailable {3850A53F-8A0E-45E1-9F11-D801237D3694} 3.0 \
  -- GetAisUrl 0 -- GetCgmserverDir 0 -- ValvivexServerUrl -- GetAisList 0 -- Dispose
echo "== the same through Init/InitAis, Login, ChangeAis and the explicit SOAP calls (AisSubscribe, AisInitModule) into host streams"
H Init 127.0.0.1 18470 -- InitAis PCDENT file://ordinace-praha/PCDENT -- Login 7 -- AisSubscribe PCDENT file://ordinace-praha/PCDENT null - \
  -- AisGetInfoByUrl PCDENT file://ordinace-praha/PCDENT - null -- ChangeAis PCDENT file://ordinace-praha/PCDENT2 0 -- AisDbId -- Dispose
echo "== module hosting: the modules load by name from bin/, get their InitializeDoc and the services"
H $S -- CreateModule interaction 0 -- CreateModule eneschopenka 0 -- CreateModule etrzby 0 -- CreateNetModule interaction \
  -- UpdateAndCreateModule interaction 0 null null -- UpdateAllModules 0 null null -- Dispose
echo "   (the background pipeline, from the trace: its completion)"
grep -o "backgroutInitComplete = true" "$trace" | sort | uniq -c || true
echo "== tokens: no licence has been set, so the licence check refuses before any request (-1); validation asks the server"
H $S -- DejTokenStr @$dir/token.xml -- VyzadejTokenStr @$dir/token.xml -- ValidujToken eyJhbGciOiJub25lIn0.e30. true -- Dispose
echo "== customer data (ncc/customer-data through the application server)"
H $S -- NccCustomerDataStr @$dir/customer.xml -- Dispose
echo "== send e-mail with an attachment (ncc/cgmsvet-api-mail)"
H $S -- SendEmailStr @$dir/email.xml -- SendEmailXml $dir/email.xml -- Dispose
echo "== audit (EventLog, in Mono's local store); usage (AppendUsage) queues to the host's COM usage controller, which is not"
echo "   here (creating it by CLSID aborts Mono), so it is followed through the code only"
export MONO_EVENTLOG_TYPE=local:$host/eventlog
H $S -- AuditEvent AuditSuccess Zrizeni_uctu "účet user7 zřízen" -- Dispose
find "$host/eventlog" -type f | head -3 | while read -r f; do echo "  eventlog entry ${f#$host/}:"; sed 's/^/    /' "$f"; echo; done
echo "== download a file from posted XML: plain, through XSL (both forms)"
H $S -- DownloadFileByPostedStream 0 print/zprava $host/zprava.txt $dir/print.xml \
  -- DownloadFileByXslTransPostedStream 0 print/zprava $host/zprava-xsl.txt $dir/print.xml $dir/print.xsl \
  -- DownloadFileByXslPostedStream 0 print/zprava $host/zprava-xsl2.txt $dir/print.xml $dir/print.xsl -- Dispose
for f in zprava.txt zprava-xsl.txt zprava-xsl2.txt; do echo "  $f:"; sed 's/^/    /' "$host/$f"; done
echo "== server services: restart them, then wait until they run again (warmup 2 path: no wait form once all run)"
H $S -- RestartServices 0 -- WaitServicesStatus 0 20000 -- RestartSubservices 0 -- WaitServicesStatus 0 20000 -- Dispose
grep -o "UnstartedServiceCount\": [0-9]*" "$trace" | uniq | tr '\n' ' '; echo
echo "== credential vault: generate the key pair (its document kept as the host keeps it), log in with it, save, list,"
echo "   load and delete a credential of the practice and of a user, change the vault password"
vault=$host/vault.xml
H AlcatrazGenerate heslo123 - -- Dispose | sed -n '/^stream #1:/,$p' | tail -n +2 > "$vault"
H $S -- AlcatrazLogin heslo123 "$vault" -- AlcatrazSaveCredential 0 cssz.cz lekar1 tajne -- AlcatrazGetTargets 0 zam1 "$vault" "" \
  -- AlcatrazLoadCredential 0 cssz.cz "" "" -- AlcatrazDeleteCredential 0 cssz.cz -- AlcatrazLoadCredential 0 cssz.cz "" "" \
  -- AlcatrazSaveCredentialUser 0 "$vault" zam1 auth1 heslo123 portal.example uzivatel1 heslo-uzivatele \
  -- AlcatrazLoadCredentialUser 0 "$vault" zam1 auth1 heslo123 portal.example "" "" \
  -- AlcatrazChangePassword heslo123 noveheslo "$vault" - -- Dispose | cut -c1-160
echo "== backup and restore: the server job polled to its end, backup/{id}.7z downloaded (the dialog that ClientService.ShowBackup"
echo "   opens for a module, looked at, then closed), its manifest read, the archive uploaded back through ShowRestore"
shot() { # window title, png: waits for the window, takes the screen, closes the window
  for i in $(seq 60); do w=$(DISPLAY=:$disp xdotool search --name "$1" 2>/dev/null | head -1 || true); [ -n "$w" ] && break; sleep 0.5; done
  sleep 4; DISPLAY=:$disp import -window root "$2"; echo "  screen: $2"
  eval "$(DISPLAY=:$disp xdotool getwindowgeometry --shell "$w")"; DISPLAY=:$disp xdotool mousemove $((X + WIDTH / 2)) $((Y + HEIGHT - 12)) click 1
}
disp=$((90 + RANDOM % 9)); Xvfb :$disp -screen 0 1024x768x24 >/dev/null 2>&1 & xvfb=$!; sleep 1
C() { DISPLAY=:$disp mono "$host/Host.exe" raldezo raldezo.ClientServices.ClientService Client.Init2Xml $dir/init.xml "$@" || true; }
C -- ShowBackup null "$host/zaloha.7z" Database null -- Client.Dispose & shot "loha datab" "${SHOTS:-$host}/017-backup.png"; wait $!
if [ -f "$host/zaloha.7z" ]; then # (without the archive LoadManifestFromArchive stops on the critical-error dialog)
H $S -- AisBackupGetManifest - -- LoadManifestFromArchive "$host/zaloha.7z" - -- Dispose | cut -c1-200
C -- ShowRestore null "$host/zaloha.7z" "" null -- Client.Dispose & shot "Obnova datab" "${SHOTS:-$host}/017-restore.png"; wait $!
else echo "  the backup wrote no archive: its manifest and the restore are left out"; fi
kill $xvfb
echo "== open-patient notifications: GetG2OpenPatientObs connects to the server's socket wss://127.0.0.1:12343/pcdrctl/api1/"
echo "   (the stand-in \"pcdrctl\"; Mono's websocket client trusts the server's certificate from Mono's trust store, here a"
echo "   store of the run's own under a HOME of its own) beside the local listener (medeviolocalserver=1, port 18523)"
mkdir -p "$host/home"; openssl pkcs12 -in "$pfx" -passin pass:"${LOOPBACK_HTTPS_PASSWORD:-loopback}" -nokeys -clcerts 2>/dev/null | openssl x509 > "$host/server.pem"
HOME=$host/home cert-sync --user "$host/server.pem" >/dev/null
HOME=$host/home H $S -- GetG2OpenPatientObs -- WaitServicesStatus 0 5000 -- GetAisList 0 -- Dispose | cut -c1-120
grep pcdrctl "$host/servers.log" || true
echo "== the older login (raldezo.ComValvivexLogin): AisGetInfoByUrl through DirectProxy (no record-database connection:"
echo "   plain HTTP to the local gateway 127.0.0.1:12385, the stand-in \"gateway\", which passes it on to the application server);"
echo "   a database the server knows, then one it does not"
xvfb-run -a mono "$host/Host.exe" raldezo raldezo.ComValvivexLogin AisGetInfoByUrl PCDOKTOR cache://ordinace-brno/DOKTOR stream:- \
  -- AisGetInfoByUrl PCDOKTOR cache://neznama/X stream:- | cut -c1-200 || true
echo "   its other calls need the record-database connection (the M-server tunnel): without it Logout only logs, List fails"
echo "   reading the M server's folder from the registry, and the rest refuse (Login reports it in the critical-error dialog, left out here)"
xvfb-run -a mono "$host/Host.exe" raldezo raldezo.ComValvivexLogin Logout s1 -- List s1 0 - \
  -- Lookup s1 5d0c8a0e-2b7f-4c1e-9a44-0f6d3b1c2a01 - -- AisSubscribe PCDOKTOR cache://ordinace-brno/DOKTOR "" - | cut -c1-200 || true
echo "== the assist connector (ComClient.ValvivexAssitConnector) is not run: its worker creates the engine by CLSID, which"
echo "   aborts Mono (tests/raldezo.Tests/AssistConnectorTests hands it the engine's stand-in, stubs/DpConnector)"
echo "== what the application-server stand-in logged"
cat "$host/servers.log"
