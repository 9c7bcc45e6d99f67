#!/bin/bash
# Starts the app in the device with the web services stand-in running; arguments go to the device (--reset, --culture xx-XX).
cd "$(dirname "$0")"
dotnet build src/MyUnits -v q -nologo && dotnet build stubs/WebServices -v q -nologo || exit 1
coproc WS { exec dotnet stubs/WebServices/bin/Debug/net10.0/WebServices.dll 2>/dev/null; }
read -r URL <&"${WS[0]}"
echo "web services: $URL" >&2
http_proxy=$URL PLACES_URL=$URL dotnet run --project stubs/Emulator -- src/MyUnits/bin/Debug/net10.0/MyUnits.dll "$@"
kill "$WS_PID"
