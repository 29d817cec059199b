#!/usr/bin/env bash
# Stand-in for the release server: builds stubs/BeldeBex.Win into DIR, writes a placeholder
# into each other release file, and serves DIR on 127.0.0.1:PORT.
# Usage: stubs/release.sh DIR PORT
set -e
dir=$(mkdir -p "$1" && cd "$1" && pwd)
dotnet build "$(dirname "$0")/BeldeBex.Win" -o "$dir" -v q -nologo > /dev/null
for f in MySql.Data.dll Telegram.Bot.dll MELNERAUtilities.dll BeldeBex.Module.dll BeldeBex.Module.Win.dll Model.xafml ModelAssembly.dll ModulesVersionInfo; do
    echo "placeholder $f" > "$dir/$f"
done
exec python3 -m http.server "$2" --bind 127.0.0.1 --directory "$dir"
