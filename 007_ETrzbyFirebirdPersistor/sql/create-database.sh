#!/usr/bin/env bash
# Creates (anew) the Firebird AIS database of 007_ETrzbyFirebirdPersistor and 001_ETrzbyGalnobexAuth from etrzby.sql
# on the running Debian Firebird 3 server, with the user ETRZBY and the password that both parts' code gives, so that
# the tenant firebird://127.0.0.1/3050:/var/lib/firebird/3.0/data/etrzby.fdb is served. Each further argument is an
# SQL file run as SYSDBA afterwards (e.g. the AIS users of the tests).
# Run as root (reads the SYSDBA password that the Debian package keeps in /etc/firebird/3.0/SYSDBA.password).
set -euo pipefail
files=()
for f in "$@"; do files+=("$(realpath "$f")"); done
cd "$(dirname "$0")"
. /etc/firebird/3.0/SYSDBA.password
db=/var/lib/firebird/3.0/data/etrzby.fdb
sysdba() { isql-fb -q -bail -user "$ISC_USER" -password "$ISC_PASSWORD" "$@"; }
if [ -e "$db" ]; then echo "drop database;" | sysdba "localhost:$db"; fi
echo "create database 'localhost:$db' default character set WIN1250;" | sysdba
sysdba "localhost:$db" -i etrzby.sql
{
  echo "create or alter user ETRZBY password '<ETRZBY_DB_PASSWORD>';"
  for t in EET2_TRZBA EET2_ZPRAVARECORD EET2_VAROVANIRECORD EET2_CERTIFICATE EET2_CERTIFICATERULE; do
    echo "grant all on $t to user ETRZBY;"
  done
  echo "grant select on UZIVATEL to user ETRZBY;"
  echo "commit;"
} | sysdba "localhost:$db"
for f in "${files[@]}"; do sysdba "localhost:$db" -i "$f"; done
