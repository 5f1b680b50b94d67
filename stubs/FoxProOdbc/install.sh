#!/usr/bin/env bash
# Builds the stand-in for the Visual FoxPro ODBC driver and registers it with unixODBC under the driver's name.
# Needs gcc, unixodbc-dev and odbcinst (Debian packages); registering writes /etc/odbcinst.ini, so run it as root.
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -O2 -o libvfpodbc.so vfpodbc.c
printf '[Microsoft Visual FoxPro Driver]\nDescription=Stand-in for the Visual FoxPro ODBC driver\nDriver=%s\n' "$PWD/libvfpodbc.so" | odbcinst -i -d -r
