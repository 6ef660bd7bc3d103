# Sourced by run.sh and screens.sh: makes $work/key.pem, a key whose private exponent and CRT parameters are full
# length (Mono pads them to it, and a certificate from its store silently loses a key where that padding is not minimal
# DER: about 1 fresh key in 27; the module then can't sign).
until openssl genrsa -traditional -out "$work/key.pem" 2048 2>/dev/null
  openssl asn1parse -in "$work/key.pem" | awk '/INTEGER/ { n++; sub(/.*l= */, ""); if ($1 < (n == 4 ? 256 : n > 4 ? 128 : 0)) short = 1 } END { exit short }'; do :; done
