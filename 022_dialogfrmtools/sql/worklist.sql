-- The worklist table that dialogfrmtools.RtgTonikaConnector fills (PostgreSQL). The key "idWL" is unique
-- (a second insert of the same key gives error 23505); the other columns are the ones the callers name,
-- all text, since every value is sent as a text constant.
CREATE TABLE IF NOT EXISTS "public"."WorkList" (
    "idWL" text PRIMARY KEY,
    "PatientID" text,
    "PatientName" text,
    "BirthDate" text,
    "Sex" text,
    "Modality" text,
    "Note" text
);
