-- Sample upgrade script for the stand-in stubs/upgrade-db.sh.
CREATE TABLE IF NOT EXISTS Version (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL);
