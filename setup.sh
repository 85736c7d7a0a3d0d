#!/bin/bash
# Installs what the program and its tests need, from Debian's packages (as root).
set -e
apt-get update -qq
DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-fastcgi-server4 nginx-light unixodbc \
    libsqliteodbc odbc-mariadb mariadb-server sqlite3 libsqlite3-dev gcc curl python3-pytest >/dev/null
