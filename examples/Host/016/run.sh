#!/usr/bin/env bash
# Runs the jobs of 016_DialogAdvert2 through examples/Host as the native host does, on an advert.db3 that
# make-advert-db.py writes to /tmp/advert2-example (lower case: msqlclio lower-cases the folder). The host's
# configuration (Host.exe.config here: DefaultPath, the folder DbResServer falls back to) is given by a host folder
# with Host.exe copied beside links to bin/. Needs bin/ built, python3 and Xvfb; the banner's trace (ButtonClick
# included) is printed on the console. Set HOST_KEEP_OPEN=<seconds> to look at the banner window.
#   examples/Host/016/run.sh
set -euo pipefail
cd "$(dirname "$0")/../../.."
dir=examples/Host/016
db=/tmp/advert2-example
python3 $dir/make-advert-db.py $db
host=$(mktemp -d)
ln -s "$PWD"/bin/* "$host"/
rm "$host/Host.exe" "$host/Host.exe.config"
cp bin/Host.exe "$dir/Host.exe.config" "$host"/
trap 'rm -rf "$host"' EXIT
export MONO_TRACE_LISTENER=Console.Out MONO_BROWSER_ENGINE=webkit
H() { xvfb-run -a mono "$host/Host.exe" DialogAdvert2 "$@" 2>&1 | grep -v '^\[sqlclientsharp'; }

echo "== show a banner (780x60), replace its text zones from XML, press PIL offline (silent) and online (host event)"
printf '<banner><textDefinition><textValue name="headline">Replaced text</textValue></textDefinition></banner>' > $db/text.xml
H Dialog.Advert2.BannerControl Dock Top -- Height 60 -- AdvertDbFolder $db -- CreateBanner acme_banner.xml extra null \
  -- DrawText $db/text.xml -- PushButton PIL -- OfflineMode false -- PushButton PIL -- PushButton WEB -- GetParams
echo "== resource server: companies, banners, definition, bitmap, attachment (folder from DefaultPath)"
H Dialog.Advert2.DbResServer GetCompList -- GetBannerList ACME -- GetBannerList "*** Všechny firmy ***" \
  -- GetDefFile acme_banner.xml -- GetBitmap acme_banner -- GetSrcFromDb acme_leaflet.htm
echo "== extract the banner's files (buttons too), then dispose: the files are deleted"
H Dialog.Advert2.BannerTools AdvertDbFolder $db -- ButtonsExtract true -- EmptyTrashCanOnDispose false -- ExtractFiles acme_banner.xml null
ls -l /tmp/DialogAdvert2/acme_banner
H Dialog.Advert2.BannerTools AdvertDbFolder $db -- ButtonsExtract true -- ExtractFiles acme_banner.xml null
ls -l /tmp/DialogAdvert2/acme_banner
echo "== the attachment viewer: SPC opens leaflet.htm in DocumentViewer (modal); xdotool presses Escape after 8 s"
xvfb-run -a sh -c "mono $host/Host.exe DialogAdvert2 Dialog.Advert2.BannerControl Dock Top -- Height 60 -- AdvertDbFolder $db \
  -- CreateBanner acme_banner.xml '' null -- PushButton SPC & sleep 8; xdotool key Escape; wait" 2>&1 | grep -v '^\[sqlclientsharp'
