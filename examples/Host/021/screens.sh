#!/usr/bin/env bash
# Runs the screens of 021_valvivexeNeschopenka through examples/Host as the native host opens them, under Xvfb, and
# answers them as a user would with xdotool; each screen is saved once with `import -window root` into the folder
# given (default: a new temporary folder). Same setting as run.sh: the stand-ins "cssz" and "eneschopenka", a signing
# certificate in Mono's CurrentUser "MY" store of a temporary HOME. The user XML with server id -2 is the offline
# (BIS) mode.
# Needs bin/ built, openssl, Xvfb, xdotool and ImageMagick's import.
#   examples/Host/021/screens.sh [folder]
set -euo pipefail
[ -n "${DISPLAY:-}" ] || exec xvfb-run -a -s "-screen 0 1400x900x24" "$0" "$@"
cd "$(dirname "$0")/../../.."
dir=examples/Host/021
shots=${1:-$(mktemp -d)}
mkdir -p "$shots"
shots=$(cd "$shots" && pwd)
work=$(mktemp -d)
host=$work/host
export HOST_LOGS=${HOST_LOGS:-$work}   # the module's log (DirectoryLogs in Host.exe.config)
mkdir -p "$host"
ln -s "$PWD"/bin/* "$host"/
rm "$host/Host.exe" "$host/Host.exe.config"
cp bin/Host.exe "$dir/Host.exe.config" "$host"/
export HOME=$work/home
mkdir -p "$HOME/.config/.mono/certs/Ca"
. $dir/signing-key.sh
openssl req -x509 -key "$work/key.pem" -out "$work/cert.pem" -days 365 -subj "/CN=MUDr. Jan Novak/O=Example test" 2>/dev/null
openssl pkcs12 -export -in "$work/cert.pem" -inkey "$work/key.pem" -out "$work/sign.pfx" -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
openssl x509 -in "$work/cert.pem" -outform DER -out "$work/cert.cer"
certmgr -importKey -c -p test My "$work/sign.pfx" >/dev/null
certmgr -add -c My "$work/cert.cer" >/dev/null
thumb=$(openssl x509 -in "$work/cert.pem" -noout -fingerprint -sha1 | sed 's/.*=//; s/://g')
sed "s/@THUMBPRINT@/$thumb/g" $dir/user.xml > "$work/user.xml"
sed "s/<ServerID>-3</<ServerID>-2</" "$work/user.xml" > "$work/user-bis.xml"
sleep 600 | mono bin/LoopbackServers.exe cssz eneschopenka &
servers=$!
trap 'kill $servers 2>/dev/null; rm -rf "$work"' EXIT
sleep 3
pfx=${LOOPBACK_HTTPS_PFX:-${TMPDIR:-/tmp}/loopback-https/server.pfx}
openssl pkcs12 -in "$pfx" -passin pass:${LOOPBACK_HTTPS_PASSWORD:-loopback} -nokeys -out "$work/server.pem" 2>/dev/null
cert-sync --user "$work/server.pem" >/dev/null
u=@$work/user.xml
ub=@$work/user-bis.xml

# H <calls...>: the host in the background (its output in $work/out); wait_window <name>; shot <file>; done_host
H() { mono "$host/Host.exe" valvivex.eNeschopenka valvivex.eNeschopenka.eNeschopenkaSender Initialize $dir/initialize.xml -- "$@" > "$work/out" 2>&1 & hostpid=$!; }
wait_window() { for _ in $(seq 1 80); do xdotool search --name "$1" >/dev/null 2>&1 && { sleep 1; return 0; }; sleep 0.5; done; echo "no window '$1'"; return 1; }
click() { local w; w=$(xdotool search --onlyvisible --name "$1" | tail -1); xdotool mousemove --window "$w" 8 8 click 1; sleep 1; }
closing() { for _ in $(seq 1 12); do sleep 2; xdotool search --onlyvisible --name "$1" >/dev/null 2>&1 || return 0; click "$1"; done; }
shot() { import -window root "$shots/$1.png"; echo "  screen: $shots/$1.png"; }
done_host() { wait $hostpid || true; sed 's/^/  /' "$work/out"; }

echo "== the overview of unsent submissions: behind the licence check it says the module is not installed"
H ZobrazNeodeslaneStr "<filtr><stav>N</stav></filtr>" $u
wait_window "Upozorn" && shot overview
xdotool key Return; done_host

echo "== BIS export: the save dialog, then the protocol list behind the licence check is empty (the critical-error window, 10300, no file)"
H BIS.BisExportStr $ub
wait_window "souboru" && shot bis-export-dialog
xdotool type --delay 10 "$work/epnCssz_export.json"; xdotool key Return
wait_window "Chyba" && shot bis-export-error
closing "Zav"; done_host
ls "$work"/epnCssz_export.json 2>/dev/null || echo "  no export file"

echo "== BIS import: a file that is not an export result is refused (10017)"
echo "Toto není výsledek exportu." > "$work/resultCssz_chybny.json"
H BIS.BisImportStr $ub
wait_window "souboru" && shot bis-import-dialog
xdotool type --delay 10 "$work/resultCssz_chybny.json"; xdotool key Return; done_host

echo "== BIS import of the authority's results (resultCssz_{date}.json)"
cat > "$work/resultCssz_vysledek.json" <<EOF
{ "NoveNotifikace": [], "NoveNotifikaceNp": [],
  "ZpracovanePodani": [ { "protokol": "1", "stav": "O", "cssz": "$(printf '<Odpoved><JednotneEvidencniCislo>JEC-1</JednotneEvidencniCislo></Odpoved>' | base64 -w0)" } ] }
EOF
H BIS.BisImportStr $ub
wait_window "souboru"
xdotool type --delay 10 "$work/resultCssz_vysledek.json"; xdotool key Return; done_host

echo "== certificate pickers over Mono's store (the result goes into the MSXML document the host hands in: dom:-)"
echo "<Zprava/>" > "$work/msg.xml"
H VALVIVEX.SelectPersonalCertificateFromLocalStore 0 "$work/msg.xml" dom:- "Osobní certifikát pro podpis"
wait_window "certifik" && shot picker-personal
click "^OK$"; done_host
H VALVIVEX.SelectCsszCertificateFromLocalStore 0 "$work/msg.xml" dom:- "Certifikát pro ČSSZ"
wait_window "certifik" && shot picker-cssz
click "^Storno$"; done_host

echo "== the server's certificate store: the signing certificate imported with the picker's import (PKCS#12), then picked"
H VALVIVEX.SelectCertificateFromServerStore 0 "$work/msg.xml" dom:- "Certifikát na serveru"
wait_window "na serveru"
w=$(xdotool search --onlyvisible --name "na serveru" | tail -1)
xdotool mousemove --window "$w" 300 70 click 1
wait_window "Import certifik"
xdotool type --delay 10 "$work/sign.pfx"; xdotool key Tab Tab; xdotool type --delay 10 "test"; xdotool key Return
wait_window "Informace" && shot picker-server-imported
xdotool key Return; sleep 1
click "^OK$"; done_host

echo "== compose a case with its progress form: a submission, its decision number, then the case"
sed "s/@FORM@/PodaniRdpn1/g" $dir/podani.xml > "$work/Rdpn1.xml"
mono "$host/Host.exe" valvivex.eNeschopenka valvivex.eNeschopenka.eNeschopenkaSender Initialize $dir/initialize.xml \
  -- PripravPodaniRdpn1Str @$work/Rdpn1.xml $u > /dev/null 2>&1
H SestavPripadStr E10000001 12345678 $u false
# the form is up for about a second: keep the fullest of the screens taken while it shows
for i in $(seq 1 150); do
  xdotool search --onlyvisible --name "VALVIVEX eNeschopenka" >/dev/null 2>&1 && import -window root "$work/progress$i.png"
  kill -0 $hostpid 2>/dev/null || break; sleep 0.02
done
ls -S "$work"/progress*.png >/dev/null 2>&1 && cp "$(ls -S "$work"/progress*.png | head -1)" "$shots/case-progress.png" && echo "  screen: $shots/case-progress.png"
done_host > "$work/case"; cut -c1-300 "$work/case"
