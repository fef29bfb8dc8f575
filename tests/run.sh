#!/usr/bin/env bash
# Runs InstallerHelper as an installer does and checks what it prints.
# Needs an X display for Application.Exit(): xvfb-run -a bash tests/run.sh
cd "$(dirname "$0")/.." || exit 1
dotnet build -nologo -v q || exit 1
exe=$PWD/bin/Debug/net48/InstallerHelper.exe
tmp=$(mktemp -d); trap 'rm -rf "$tmp"' EXIT
cc -o "$tmp/DDM" stubs/DDM.c || exit 1
pass=0 fail=0
run() { mono "$exe" "$@"; }
check() { # name expected actual
  if [ "$2" = "$3" ]; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL $1: expected '$2', got '$3'"; fi
}

printf 'checksum me\n' > "$tmp/file.txt"
sum=$(sha256sum "$tmp/file.txt" | cut -d' ' -f1 | tr a-f A-F)
check "sha256 of a file" "$sum" "$(run sha256 "$tmp/file.txt")"
check "sha256 of a missing file, command in capitals" null "$(run SHA256 "$tmp/missing")"
cp "$tmp/file.txt" "$tmp/DDM.exe"
check "sha256 with no file takes DDM.exe" "$sum" "$(cd "$tmp" && run sha256)"

check "getlanguage" de "$(LANGUAGE=de_DE:en run getlanguage)"
check "getlanguage zh-hant before zh" zh-hant "$(LANGUAGE=zh_Hant_TW run getlanguage)"
check "getlanguage of an empty list" en "$(LANGUAGE=: run getlanguage)"

check "checkfreespace" pass "$(run checkfreespace "$tmp")"
check "checkfreespace with no folder" fail "$(run checkfreespace)"

out=$(run); check "no command" ":0" "$out:$?"
out=$(run nosuchcommand); check "unknown command" ":0" "$out:$?"

closeddm_case() { # name expected-statuses [path]
  "$tmp/DDM" & local a=$!
  "$tmp/DDM" & local b=$!
  sleep 0.2
  run closeddm "${@:3}"
  local p; for p in $a $b; do kill -0 $p 2>/dev/null && kill -HUP $p; done
  wait $a; local sa=$?; wait $b
  check "$1" "$2" "$sa $?"
}
closeddm_case "closeddm with a path ends each DDM through /uninstallexitddm" "143 143" "$tmp/DDM"
closeddm_case "closeddm with no path kills each DDM" "137 137"

echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
