#!/usr/bin/env bash
# End-to-end test of AlvaLin's jobs against the stand-ins in stubs/, all on 127.0.0.1.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
tmp=$(mktemp -d)
port=18765
passed=0
failed=0
check()
{
    if eval "$2"; then passed=$((passed + 1)); echo "ok: $1"; else failed=$((failed + 1)); echo "FAIL: $1"; fi
}
update()
{
    # Runs AlvaLin in the new folder $tmp/$1, a key on standard input, and waits for the BeldeBex.Win it starts.
    cd "$tmp/$1"
    echo k | MONO_IOMAP=all timeout 60 mono "$root/src/AlvaLin/bin/Debug/net48/AlvaLin.exe" "http://127.0.0.1:$port/" > out.txt 2>&1
    for i in $(seq 10); do grep -q "BeldeBex.Win started" out.txt && break; sleep 1; done
}
dotnet build "$root/src/AlvaLin" -v q -nologo > "$tmp/build.log" || { cat "$tmp/build.log"; echo "0 passed, 1 failed"; exit 1; }
"$root/stubs/release.sh" "$tmp/release" $port > "$tmp/server.log" 2>&1 &
server=$!
sleeper=
trap 'kill $server $sleeper 2> /dev/null; rm -rf "$tmp"' EXIT
for i in $(seq 120); do curl -sf "http://127.0.0.1:$port/ModulesVersionInfo" > /dev/null && break; sleep 1; done
files="MySql.Data.dll Telegram.Bot.dll MELNERAUtilities.dll BeldeBex.Win.exe BeldeBex.Module.dll BeldeBex.Module.Win.dll Model.xafml ModelAssembly.dll ModulesVersionInfo"

mkdir "$tmp/run1"
echo old > "$tmp/run1/MySql.Data.dll"
echo old > "$tmp/run1/BeldeBex.Win.exe"
cp /bin/sleep "$tmp/run1/BeldeBex.Win"
"$tmp/run1/BeldeBex.Win" 30 &
sleeper=$!
update run1
wait $sleeper
killed=$?
check "the running BeldeBex.Win is stopped" '[ $killed -eq 137 ]'
check "the nine files are the served ones" '(for f in $files; do cmp -s $f "$tmp/release/$f" || exit 1; done)'
check "the updated BeldeBex.Win.exe is started" 'grep -q "BeldeBex.Win started" out.txt'

rm "$tmp/release/Model.xafml"
mkdir "$tmp/run2"
echo old > "$tmp/run2/Model.xafml"
update run2
check "a failed download is reported, keeps the old copy, and the update goes on" \
    'grep -q "Phat sinh loi: .*404" out.txt && grep -qx old Model.xafml && cmp -s ModulesVersionInfo "$tmp/release/ModulesVersionInfo" && grep -q "BeldeBex.Win started" out.txt'

echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
