-- Sample upgrade script for the stand-in stubs/upgrade-db.sh.
INSERT OR REPLACE INTO Version (Id, Name) VALUES (1, '1.0');
