#!/usr/bin/env bash
# Runs the jobs of 010_DialogWebview (assembly WebView) through examples/Host as the native host does, on the pages
# beside this script: a web page (the WebBrowser), a "frax" page (its address contains "healthplus": WebView2) and a
# PDF (no WebView2 runtime: the PDF control). MONO_BROWSER_ENGINE=webkit makes Mono's WebBrowser load the engine
# stand-in mono-webkit. Needs bin/ built and Xvfb; the control's trace (switch webviewcontrol) goes to the console.
#   examples/Host/010/run.sh
set -euo pipefail
cd "$(dirname "$0")/../../.."
dir=$PWD/examples/Host/010
export MONO_BROWSER_ENGINE=webkit
H() { xvfb-run -a mono bin/Host.exe WebView Dialog.Webview.WebviewControl "$@" 2>&1; }

echo "== web page: element reads, a script, the XML message, placement"
H Navigate $dir/page.htm -- GetElementInnerTextById title -- GetElementAttributeValueById title class \
  -- InvokeScript "6*7" -- InvokeScript "document.title" -- UpdateDom $dir/update.xml \
  -- GetElementInnerTextById title -- GetElementAttributeValueById text class -- GetElementAttributeValueById name disabled \
  -- PosLeft 10 -- PosLeft
echo "== frax page (WebView2): reads by id, selector and property, scripts, zoom"
H Navigate $dir/healthplus/page.htm -- GetElementInnerTextById title -- GetElementAttributeValueById age value \
  -- GetElementAttributeValueByQuerySelector input.field name -- GetElementPropertyValueById age id \
  -- InvokeScriptSync "document.getElementById('age').value" -- Zoom 150 -- Zoom
echo "== PDF (the PDF control): element reads give nothing in pdf mode"
H Navigate $dir/doc.pdf -- GetElementInnerTextById title
echo "== a page asks for a new window: the control cancels it and hands the address to the system browser"
MONO_TRACE_LISTENER=Console.Out H Navigate $dir/page.htm -- InvokeScript "window.open(document.links[0].href)" | grep -E "StartNewWindow|^InvokeScript"
