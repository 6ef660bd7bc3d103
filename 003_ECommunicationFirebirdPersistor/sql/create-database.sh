#!/usr/bin/env bash
# Creates (anew) the Firebird database of 003_ECommunicationFirebirdPersistor from ecommunication.sql on the
# running Debian Firebird 3 server, with the user the tests and examples/Host/003 connect as:
#   User=ECOMM;Password=ecomm;Database=/var/lib/firebird/3.0/data/ecommunication.fdb;DataSource=localhost;Port=3050;Dialect=3;Charset=WIN1250
# Run as root (reads the SYSDBA password that the Debian package keeps in /etc/firebird/3.0/SYSDBA.password).
set -euo pipefail
cd "$(dirname "$0")"
. /etc/firebird/3.0/SYSDBA.password
db=/var/lib/firebird/3.0/data/ecommunication.fdb
sysdba() { isql-fb -q -bail -user "$ISC_USER" -password "$ISC_PASSWORD" "$@"; }
if [ -e "$db" ]; then echo "drop database;" | sysdba "localhost:$db"; fi
echo "create database 'localhost:$db' default character set WIN1250;" | sysdba
sysdba "localhost:$db" -i ecommunication.sql
{
  echo "create or alter user ECOMM password 'ecomm';"
  for t in ED_BOOKOFSUBMISSIONS ED_BOOKOFSUBMISSIONATTACH ED_MAILBOX ED_MAILBOXMESSAGE ED_STORAGE; do
    echo "grant all on $t to user ECOMM;"
  done
  echo "commit;"
} | sysdba "localhost:$db"
