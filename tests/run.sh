#!/usr/bin/env bash
# Builds UpgradeDbWrapper, then runs it as a user does, each case in its own temp folder.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
tmp=$(mktemp -d); trap 'rm -rf "$tmp"' EXIT
dotnet build "$root/src" -o "$tmp/bin" -nologo -v q > "$tmp/build.log" || { cat "$tmp/build.log"; exit 1; }
pass=0; fail=0
conn='Data Source=srv1;Initial Catalog=Shop;User ID=deployer;Password=Pa55word'
new() { cd "$(mktemp -d -p "$tmp")" && printf '<parameters><setParameter name="UpgradeDb" value="%s"/></parameters>\n' "$conn" > params.xml; }
run() { out=$("$tmp/bin/UpgradeDbWrapper" "$@" 2>&1); code=$?; }
has() { [ "$code" = "$1" ] && shift && for p; do grep -qF -- "$p" <<< "$out" || return 1; done; }
check() { if "${@:2}"; then pass=$((pass + 1)); else fail=$((fail + 1)); printf 'FAIL: %s (exit %s)\n%s\n' "$1" "$code" "$out"; fi; }

new; cp "$root/stubs/upgrade-db.sh" .
echo 'CREATE TABLE IF NOT EXISTS T (Id INTEGER);' > a.sql; echo 'INSERT INTO T VALUES (1);' > b.sql; printf 'a.sql\nb.sql\n' > index.txt
run params.xml UpgradeDb ./upgrade-db.sh
check "upgrade a database" eval 'has 0 "Exit Code=0" "DB Upgrade successful!" "Password=*****" "Server srv1: upgrading database Shop as user deployer" && [[ $out != *Pa55word* ]]'

for c in "2:missing info ServerName" "3:index.txt was not found" "4:Could not create SQL file" "5:changes are Rolled back" "7:ERROR: 7"; do
	new; printf '#!/bin/sh\necho script ran\nexit %s\n' "${c%%:*}" > fake.sh; chmod +x fake.sh
	run params.xml UpgradeDb ./fake.sh
	check "script exit ${c%%:*}" has "${c%%:*}" "Exit Code=${c%%:*}" "script ran" "${c#*:}"
done

run; check "no arguments" has 6 "Usage: UpgradeDbWrapper.exe"
run params.xml Missing ./fake.sh; check "unknown parameter name" has 6 "Usage: UpgradeDbWrapper.exe" "NullReferenceException"

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
