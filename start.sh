#!/usr/bin/env bash
# Starts the stand-in SQL Server (stubs/SqlServer) on 127.0.0.1:1433 with the schema and sample data, gives
# extension 101 to this computer's first IPv4 address (the one Login finds), then starts the program.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src -v q -nologo > /dev/null
dotnet build stubs/SqlServer -v q -nologo > /dev/null
ip=$(hostname -I | tr ' ' '\n' | grep -m1 -E '^[0-9]+(\.[0-9]+){3}$')
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 1433 src/Sql/Schema.sql src/Sql/SampleData.sql \
    <(echo "UPDATE Admin_Extention_Master SET Computer_Name = '$ip' WHERE Extention_No = '101'") &
trap 'kill $!' EXIT
until (echo > /dev/tcp/127.0.0.1/1433) 2> /dev/null; do sleep 0.2; done
if [ -n "${DISPLAY:-}" ]; then mono src/bin/Debug/net48/GarraVik.exe; else xvfb-run -a mono src/bin/Debug/net48/GarraVik.exe; fi
