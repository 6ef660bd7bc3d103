-- The AIS users of the tests (run as SYSDBA after 007's etrzby.sql: create-database.sh <this file>):
-- NOV is active, STA is an inactive user whose Firebird login still works.
create or alter user NOV password 'nov-pwd';
create or alter user STA password 'sta-pwd';
insert into UZIVATEL (ZKRATKA, AKTIVNI) values ('NOV', 'T');
insert into UZIVATEL (ZKRATKA, AKTIVNI) values ('STA', 'F');
commit;
