#!/usr/bin/env python3
# Makes an example advert.db3 for 016 (DialogAdvert2): table files(fileKey TEXT PRIMARY KEY, data BLOB), keys
# "<company>_<file>" in lower case; PNG images stored as they are, every other file BZip2-compressed.
#   python3 examples/Host/016/make-advert-db.py <folder>
import bz2, os, sqlite3, struct, sys, zlib

def png(width, height, pixel):
    rows = b''.join(b'\x00' + b''.join(bytes(pixel(x, y)) for x in range(width)) for y in range(height))
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data) & 0xffffffff)
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 2, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(rows)) + chunk(b'IEND', b''))

# The banner 780x60: logo (0-120), stretch strip, text area, and three 42x42 buttons at the right edge
# (each "space" 5 + width 42 from the right: SPC at 733, PIL at 686, WEB at 639), cut out by the control.
BUTTONS = [(733, (200, 40, 40)), (686, (40, 160, 40)), (639, (230, 160, 0))]
def banner(x, y):
    for left, colour in BUTTONS:
        if left <= x < left + 42 and 9 <= y < 51:
            inner = left + 3 <= x < left + 39 and 12 <= y < 48
            return colour if inner else (255, 255, 255)
    if x < 120:
        return (20, 60, 160)
    if x < 140:
        return (90, 130, 210)
    return (170, 200, 240)

DEFINITION = '''<?xml version="1.0" encoding="utf-8"?>
<banner company="acme">
  <bannerImage imageName="acme_banner" logoDivision="120" logoStretchArea="20" minBannerWidth="780">
    <text area="logo" name="logo" fontColor="White" fontEmSize="18" fontBold="1" fontFamilyName="DejaVu Sans" x="10" y="20">ACME</text>
    <text area="banner" name="headline" fontColor="Navy" fontEmSize="20" fontFamilyName="DejaVu Sans" x="10" y="18">Default headline</text>
  </bannerImage>
  <buttons frameWidth="3" frameColor="White" focusFrameColor="Gold">
    <button type="SPC" returnValue="leaflet.htm" />
    <button type="PIL" returnValue="https://www.example.org/pil" />
    <button type="WEB" returnValue="order" />
  </buttons>
</banner>
'''
LEAFLET = '''<html><head><title>Leaflet</title></head>
<body><h1 id="title">ACME leaflet</h1><p id="text">The attachment of the SPC button.</p></body></html>
'''

folder = sys.argv[1] if len(sys.argv) > 1 else '.'
os.makedirs(folder, exist_ok=True)
path = os.path.join(folder, 'advert.db3')
if os.path.exists(path):
    os.remove(path)
db = sqlite3.connect(path)
db.execute('CREATE TABLE files (fileKey TEXT PRIMARY KEY, data BLOB)')
rows = {
    'acme_banner.xml': bz2.compress(DEFINITION.encode('utf-8')),
    'acme_acme_banner.png': png(780, 60, banner),
    'acme_leaflet.htm': bz2.compress(LEAFLET.encode('utf-8')),
    'other_promo.xml': bz2.compress(DEFINITION.replace('acme', 'other').encode('utf-8')),
}
for key, data in rows.items():
    db.execute('INSERT INTO files (fileKey, data) VALUES (?, ?)', (key, data))
db.commit()
db.close()
print(path)
