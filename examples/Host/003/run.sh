#!/usr/bin/env bash
# Runs every job of 003_ECommunicationFirebirdPersistor through examples/Host against a Firebird database made
# from 003_ECommunicationFirebirdPersistor/sql/ecommunication.sql (best a fresh one: the jobs add rows).
#   examples/Host/003/run.sh ["<connection string>"]
# Default: the database and user that .ci/run creates. Needs bin/ built (dotnet build Backend.sln) and mcs (Mono).
set -euo pipefail
cd "$(dirname "$0")/../../.."
dir=examples/Host/003
cs=${1:-${ECOMMUNICATION_FB_CONNECTION:-"User=ECOMM;Password=ecomm;Database=/var/lib/firebird/3.0/data/ecommunication.fdb;DataSource=localhost;Port=3050;Dialect=3;Charset=WIN1250"}}
mcs -t:library -out:bin/ECommunicationHost.dll -r:bin/ECommunicationFirebirdPersistor.dll -r:System.Data.dll -r:System.Core.dll $dir/ECommunicationHost.cs
host() { mono bin/Host.exe bin/ECommunicationHost.dll ECommunicationHost Initialize "$cs" -- "$@"; }
tmp=$(mktemp -d)

echo "== save two submissions (insert), then the first again after sending (update by UniqueID)"
id=$(host SaveSubmission @$dir/submission1.txt | sed -n 's/^SaveSubmission = //p')
echo "new UniqueID $id"
host SaveSubmission @$dir/submission2.txt
{ cat $dir/submission1-sent.txt; echo "UniqueID=$id"; } > $tmp/sent.txt
host SaveSubmission @$tmp/sent.txt

echo "== mailboxes and messages"
printf 'IncludeEmptyMailboxes=true\n' > $tmp/all.txt
host SaveMailboxes @$dir/mailboxes.txt -- LoadMailboxes @$tmp/all.txt
host SaveMessages @$dir/messages.txt -- LoadMailboxes null

echo "== load the first submission, list the book (all, then filtered), the pick-lists"
host LoadSubmission "$id"
host ListSubmissions null
printf 'StateSentOK=true\nStateReadyToSend=true\nHICCode=111\nYear=2026\nCreator=novak\n' > $tmp/filter.txt
host ListSubmissions @$tmp/filter.txt
host PickLists

echo "== messages and message infos with filters; mark the first message read through SaveMessageInfos"
host LoadMessages null
printf 'IncludeDeleted=true\nMailboxFilter=201|SchrankaZZ|true\n' > $tmp/m201.txt
host LoadMessageInfos @$tmp/m201.txt
printf 'Read=Absent\nAttachments=Present\nYear=2026\nMailboxFilter=111|SchrankaZZ|false\n' > $tmp/unread.txt
unread=$(host LoadMessageInfos @$tmp/unread.txt)
echo "$unread"
msg=$(echo "$unread" | sed -n 's/.*MessageID=MSG-1 .*UniqueID=\([^ ]*\).*/\1/p')
printf 'UniqueID=%s\nIsRead=true\nIsNew=false\n' "$msg" > $tmp/read.txt
host SaveMessageInfos @$tmp/read.txt -- LoadMessageInfos @$tmp/unread.txt -- ListSubmissions @$tmp/filter.txt

echo "== last download time"
host SaveLastMessagesDownloadTime 2026-12-18 -- LoadLastMessageDownloadTime -- DeleteLastMessagesDownloadTime -- LoadLastMessageDownloadTime
rm -r $tmp
