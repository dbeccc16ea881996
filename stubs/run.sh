#!/usr/bin/env bash
# Starts the eService stand-in with a practice data file (default: the sample) and the device stand-in with the app
# (further arguments go to the device, e.g. --tablet).
# Type the device's commands (stubs/Android/README.md) on standard input; the screen is printed after each.
set -euo pipefail
cd "$(dirname "$0")/.."
data="${1:-stubs/EService/sample-practice.json}"

dotnet build -v q -nologo stubs/EService/EService.csproj >&2
dotnet build -v q -nologo stubs/Android/Device/Device.csproj >&2

log="$(mktemp)"
dotnet run --no-build --project stubs/EService -- 0 "$data" >"$log" 2>/dev/null &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$log"' EXIT
until grep -q '^LISTENING' "$log"; do
    kill -0 $server 2>/dev/null || { echo "the eService stand-in did not start" >&2; exit 1; }
    sleep 0.2
done

https="$(sed -n 's|^LISTENING https://||p' "$log")"
echo "eService stand-in: server $https, Life ID $(sed -n 's/.*"lifeId": *"\([^"]*\)".*/\1/p' "$data" | head -1)" >&2
http_proxy="$(sed -n 's/^PROXY //p' "$log")" \
    dotnet run --no-build --project stubs/Android/Device -- --trust "$(sed -n 's/^CERT //p' "$log")" --locale de-DE "${@:2}"
