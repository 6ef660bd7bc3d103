#!/bin/sh
# The "external import program" for Document.ExecImporter: puts one scanned page into the exchange folder.
here=$(dirname "$0")
mkdir -p /tmp/DocumentImporter
cp "$here/scan.jpg" /tmp/DocumentImporter/import.jpg
