#!/bin/sh
# Stand-in for the site's DB upgrade batch file, which cannot be had here: SQLite in place of SQL Server.
# Usage: upgrade-db.sh ServerName DBName UserId Password. Joins the scripts listed in index.txt beside it
# into upgrade.sql, one transaction, and applies that to <DBName>.db beside it.
cd "$(dirname "$0")" || exit 4
[ -n "$1" ] && [ -n "$2" ] || exit 2
[ -f index.txt ] || exit 3
{ echo "BEGIN;"; for f in $(grep -v '^#' index.txt); do cat "$f" || exit 4; done; echo "COMMIT;"; } > upgrade.sql || exit 4
echo "Server $1: upgrading database $2 as user $3"
sqlite3 -bail "$2.db" < upgrade.sql || exit 5
