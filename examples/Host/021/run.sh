#!/usr/bin/env bash
# Runs the jobs of 021_valvivexeNeschopenka through examples/Host as the native host does (Initialize, then the calls
# on valvivex.eNeschopenka.eNeschopenkaSender), against the stand-ins of the authority's B2B service (LoopbackServers
# "cssz", 127.0.0.1:18460) and of the company server's eneschopenka/ app with its SOAP relay ("eneschopenka", HTTPS,
# 127.0.0.1:18461), which the initialize XML names (server id -3 in user.xml goes through the relay).
# Mono's certificate stores live in a temporary HOME: a signing certificate with its private key (openssl, certmgr),
# the stand-in's server certificate trusted (cert-sync), the "Ca" store the module installs its CA certificates into.
# The module's log (the log section of Host.exe.config here) goes to HOST_LOGS (default: a new temporary folder).
# Needs bin/ built (with the ReachFramework stand-in), openssl and Xvfb.
#   [HOST_LOGS=<folder>] examples/Host/021/run.sh
set -euo pipefail
cd "$(dirname "$0")/../../.."
dir=examples/Host/021
work=$(mktemp -d)
host=$work/host
export HOST_LOGS=${HOST_LOGS:-$(mktemp -d)}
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
for form in Rdpn1 Rdpn3 Ptdpn Hol Zolusu Zolusou Zpnpus Zuspvy; do sed "s/@FORM@/Podani$form/g" $dir/podani.xml > "$work/$form.xml"; done
sleep 600 | mono bin/LoopbackServers.exe cssz eneschopenka &
servers=$!
trap 'kill $servers 2>/dev/null; rm -rf "$work"' EXIT
sleep 3
pfx=${LOOPBACK_HTTPS_PFX:-${TMPDIR:-/tmp}/loopback-https/server.pfx}
openssl pkcs12 -in "$pfx" -passin pass:${LOOPBACK_HTTPS_PASSWORD:-loopback} -nokeys -out "$work/server.pem" 2>/dev/null
cert-sync --user "$work/server.pem" >/dev/null
u=@$work/user.xml
H() { xvfb-run -a mono "$host/Host.exe" valvivex.eNeschopenka valvivex.eNeschopenka.eNeschopenkaSender Initialize $dir/initialize.xml -- "$@"; }

echo "== login, module version (the licence date does not pass: 0/5) and schema version"
H Login 7 -- InfoModuleVersion -- InfoXsdVersion
echo "== the eight DPN submissions, signed, relayed and answered (string forms), one in the stream form"
H PripravPodaniRdpn1Str @$work/Rdpn1.xml $u -- PripravPodaniRdpn3Str @$work/Rdpn3.xml $u -- PripravPodaniPtdpnStr @$work/Ptdpn.xml $u \
  -- PripravPodaniHolStr @$work/Hol.xml $u -- PripravPodaniZolusuStr @$work/Zolusu.xml $u -- PripravPodaniZolusouStr @$work/Zolusou.xml $u \
  -- PripravPodaniZpnpusStr @$work/Zpnpus.xml $u -- PripravPodaniZuspvyStr @$work/Zuspvy.xml $u -- PripravPodaniHolXml $work/Hol.xml $work/user.xml -
echo "== offline validation: a valid submission, a faulty one"
H ValidatePodaniRdpn1Str @$work/Rdpn1.xml $u -- ValidatePodaniRdpn1Str @$dir/podani-faulty.xml $u
echo "== DPN queries, notifications, employer IDs, test call"
H VratPodaniDleRcStr @$dir/rc.xml $u -- VratPripadyDleRcStr @$dir/rc.xml $u -- VratNeukonceneDpnDleRcStr @$dir/rc.xml $u \
  -- VratAdresuPojistenceStr @$dir/rc.xml $u -- VratNotifikaceStr @$dir/icpe.xml $u -- VytvorIcpeStr @$dir/icpe.xml $u -- VratIcpeStr @$dir/icpe.xml $u -- TestServiceStr @$dir/icpe.xml $u
echo "== compose the case of the first submission (E10000001, progress form under Xvfb), take it over and return it"
H SestavPripadStr E10000001 12345678 $u true -- PrevezmiVratPripad @$dir/prevezmi.xml $u
echo "== the company server's protocol calls sit behind the licence check: no count, no list"
H PocetNeodeslanychStr -- VratSeznamPodaniStr "<filtr><stav>S</stav></filtr>"
echo "== the module's log in $HOST_LOGS"
ls -l "$HOST_LOGS"
