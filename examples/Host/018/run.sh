#!/bin/sh
# Example: the jobs of msqlcnet (018) / msqlclio (024) run through examples/Host as the native host calls them.
# Run from the repository root after the build:  sh examples/Host/018/run.sh
# Array arguments (column names, values) are comma-separated items (Host's array support).
set -e
DIR=/tmp/dorrilin-example               # lower case: msqlclio lower-cases server addresses
NIS='{DAE0BCBC-03F9-4D57-B35D-3EB401D9C551}'
H="mono bin/Host.exe"
rm -rf $DIR && mkdir -p $DIR/remote
export MONO_TRACE_LISTENER=Console.Out   # the facade's trace (switch sqlclientsharp) on the console

# An installed "PC DOKTOR NIS", local: its folder in the (Mono) registry, its doktor.ini.
$H mscorlib Microsoft.Win32.Registry SetValue 'HKEY_LOCAL_MACHINE\SOFTWARE\SOLNENIX Ltd.\PC DOKTOR NIS\SetupSettings' ApplicationPath $DIR/
printf '[PC DOKTOR NIS]\r\nVERSION=2\r\nNETTYPE=0\r\n' > $DIR/doktor.ini
$H msqlcnet Dialog.ProcuctConfigFactory CreateConfigs -- CreateConfig "$NIS"

# The local file engine (msqlsrvo stand-in): the database file $DIR/advert.db3.
MONO_IOMAP=all $H msqlcnet DORRILIN.SqlClientSharp \
  GetDefaultSrvAddr "$NIS" -- CreateDatabase advert.db3 file://$DIR/ user_version=1 -- GetServerAddress advert.db3 "$NIS" \
  -- Attach advert.db3 file://$DIR/ -- GetUserVersion advert.db3 \
  -- CreateTable advert.db3 files "fileKey TEXT PRIMARY KEY, data TEXT" -- AlterTable advert.db3 files "ADD COLUMN note TEXT" \
  -- Set advert.db3 files fileKey,data acme_b.xml,B -- Insert advert.db3 files fileKey,data acme_a.xml,A \
  -- Update advert.db3 files fileKey,note acme_b.xml,updated -- Get advert.db3 files fileKey,data,note acme_b.xml,null,null \
  -- Next advert.db3 files fileKey "" -- Next advert.db3 files fileKey acme_a.xml -- Exist advert.db3 files fileKey acme_a.xml \
  -- NextVFirst advert.db3 files fileKey,data "" 10 -- PrevV advert.db3 files fileKey,data acme_b.xml 10 \
  -- Query advert.db3 "SELECT fileKey FROM files WHERE data = @d" d B \
  -- Delete advert.db3 files fileKey acme_a.xml -- DropTable advert.db3 files -- Detach advert.db3 -- DropDatabase advert.db3 file://$DIR/

# The remote server stand-in on loopback (tcp 18410, http 18411).
mono bin/DorrilinRemoting.exe $DIR/remote 18410 18411 < /dev/null & SERVER=$!
sleep 2
$H msqlcnet DORRILIN.SqlClientSharp \
  CreateDatabase r.db3 tcp://127.0.0.1:18410/dorrilin.rem user_version=9 -- Attach r.db3 tcp://127.0.0.1:18410/dorrilin.rem \
  -- CreateTable r.db3 files "fileKey TEXT PRIMARY KEY, data TEXT" -- Set r.db3 files fileKey,data k1,one \
  -- GetUserVersion r.db3
$H msqlcnet DORRILIN.SqlClientSharp Attach r.db3 http://127.0.0.1:18411/dialogup/dorrilin.rem \
  -- NextFirst r.db3 files fileKey,data "" -- Query r.db3 "SELECT COUNT(*) FROM files" "" ""
kill $SERVER

# A DCOM install: the default address is dcom:// (the COM transport itself does not run here).
printf '[PC DOKTOR NIS]\r\nVERSION=2\r\nNETTYPE=2\r\n' > $DIR/doktor.ini
$H msqlcnet DORRILIN.SqlClientSharp GetDefaultSrvAddr "$NIS" -- Attach x.db3 dcom://localhost || true
