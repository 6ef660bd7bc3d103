#!/usr/bin/env bash
# Runs the jobs of 022_dialogfrmtools (assembly dialogfrmtools) through examples/Host as the host calls them.
#   examples/Host/022/run.sh ["<PostgreSQL connection string>"]
# Default: the worklist database that .ci/run makes (role and database rtgtonika, 022_dialogfrmtools/sql/worklist.sql).
# Needs bin/ built (dotnet build Backend.sln), mcs (Mono) and xvfb-run; the stored-licence step writes (and removes)
# a file under /usr/share/Dialog.Goblin, Mono's %ProgramData%.
set -euo pipefail
cd "$(dirname "$0")/../../.."
dir=examples/Host/022
cs=${1:-${RTGTONIKA_PG_CONNECTION:-"Host=127.0.0.1;Port=5432;Username=rtgtonika;Password=rtgtonika;Database=rtgtonika"}}
H="mono bin/Host.exe"
tmp=$(mktemp -d)
mcs -t:library -out:bin/FormToolsScript.dll -r:bin/dialogfrmtools.dll -r:bin/db3Updater.exe -r:bin/Host.exe -r:bin/VALVIVEX.Tools.dll -r:System.Xml.dll $dir/FormToolsScript.cs
script() { $H bin/FormToolsScript.dll FormToolsScript "$@"; }

echo "== licence download from the licence server (the loopback stand-in refuses), then store and convert (refused)"
mono bin/LoopbackServers.exe licence=18450 < /dev/null & server=$!
trap 'kill $server 2>/dev/null || true; rm -rf "$tmp"' EXIT
sleep 2
cp bin/Host.exe bin/VALVIVEX.Tools.dll bin/NETMSXML2.dll "$tmp/" && cp $dir/Host.exe.config "$tmp/"  # the host with its own config: webLicenceUrl on loopback
mono "$tmp/Host.exe" "$PWD/bin/dialogfrmtools.dll" DialogLicence.LicenceEnrolWeb TryDownload example-product 12345 key \
  -- DumpToFile || true
kill $server

echo "== stored licence: none for the serial; a stored one that is no licence is refused by the conversion"
$H dialogfrmtools DialogLicence.LicenceEnrolFile IsAvalableNewLicence example-product 12345 || true
mkdir -p /usr/share/Dialog.Goblin
printf '%s\n%s\n' "$(printf 12345 | base64)" "$(printf 'not a licence' | base64)" > /usr/share/Dialog.Goblin/example-product.bln
printf 'not a licence either' > "$tmp/old.txt"
MONO_IOMAP=all script ConvertStoredLicence example-product 54321 "$tmp/old.txt" -- ConvertStoredLicence example-product 12345 "$tmp/old.txt" || true
rm -f /usr/share/Dialog.Goblin/example-product.bln; rmdir --ignore-fail-on-non-empty /usr/share/Dialog.Goblin

echo "== text streams: fill from a property and a method, read; push to a property and an XML document;"
echo "   Base64 in code page 1250 and back, saved in 1250; the text builder; a fill straight from the host, a bad Base64"
script FillAndRead "$(printf 'první řádek\r\ndruhý řádek')" "Dobrý" "den" -- Push "<a>b</a>" -- Push "no xml" \
  -- Base64 "Žluťoučký kůň" 1250 "$tmp/kun.txt"
od -An -tx1 "$tmp/kun.txt"
$H dialogfrmtools dialogfrmtools.ComHelperTextStreamBuilder Append "Žluťoučký" -- AppendLine " kůň" -- Length -- ToString 4
$H dialogfrmtools dialogfrmtools.ComHelperTextStream FillFromMethod "" "" Concat "Dobrý" " " "den" -- Length -- ReadLine -- ReadLine -- EOF \
  -- FillFromMethod "" "" Concat "není" " " "base64!" -- DecodeBase64 1250 || true

echo "== MUMPS regex helper"
$H dialogfrmtools dialogfrmtools.MumpsSupport RegexMatch '(?<date>\d{1,2}\.\d{1,2}\.\d{4}) (?<time>\d{2}:\d{2})' 'Vyšetření 12.3.2026 10:45 RTG' 'date|time|room'

echo "== ping monitor against 127.0.0.1 (0 no answer yet, 1 error, 2 reply)"
script Ping 127.0.0.1 10000

echo "== worklist in PostgreSQL: insert, a duplicate (refused), upsert (update, then insert), delete"
$H dialogfrmtools dialogfrmtools.RtgTonikaConnector Open "$cs" \
  -- InsertPacient EX-1 "PatientID|PatientName|Modality" P-7 "Nováková Jana" CR null null null null null null null \
  -- InsertPacient EX-1 "Note" again null null null null null null null null null \
  -- SetPacient "idWL|PatientName|Note" EX-1 "Nová Jana" "kontrola" null null null null null null null \
  -- SetPacient "idWL|PatientName" EX-2 "Dvořák Petr" null null null null null null null null \
  -- KillPacient EX-2 -- KillPacient EX-1 -- KillPacient EX-1 -- Close || true

echo "== dental note to the host's text"
$H dialogfrmtools dialogfrmtools.ComDekursConverter FromDentist "$(printf 'zub 36: výplň\nkontrola za 6 měsíců')" | od -c | sed -n 1,4p

echo "== document portal: the database folders (the stand-in libdpconnect.so), the other calls"
mkdir -p "$tmp/dp/bin" "$tmp/dp/fix" "$tmp/dp/var" "$tmp/dp/local"
$H dialogfrmtools DocPortal.DpWrapper dpinitSetDbPath "$tmp/dp/bin" "$tmp/dp/fix" "$tmp/dp/var" "$tmp/dp/local" \
  -- dpinitSetDbPath "$tmp/dp/bin" "$tmp/dp/missing" "$tmp/dp/var" "$tmp/dp/local" -- dpbuild_clearAll -- dpinit_done

echo "== COM error mapping: a fill whose result is no text (code 1) as the COM caller gets it"
script ComError

echo "== the wait window (closes itself after 800 ms)"
xvfb-run -a $H dialogfrmtools dialogfrmtools.SpashDialog ShowDialog
