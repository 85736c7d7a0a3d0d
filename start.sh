#!/bin/bash
# Builds the site, prepares both databases, starts MariaDB, fastcgi-mono-server4 and nginx
# on 127.0.0.1 (again, if they run already) and prints the base URL.
set -e
cd "$(dirname "$0")"
mkdir -p run
dotnet build -v q -nologo System_mnt.csproj >run/build.log || { cat run/build.log; exit 1; }
gcc -shared -fPIC -o run/concat.so stubs/concat.c
[ -f run/main.db ] || sqlite3 run/main.db <db/main.sql

if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql /run/mysqld
    setsid mysqld_safe >/dev/null 2>&1 &
    for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e 'use sysdb' 2>/dev/null || mysql <db/system.sql

for f in run/fastcgi.pid run/nginx.pid; do [ -f $f ] && kill $(cat $f) 2>/dev/null || true; done
sleep 1
setsid fastcgi-mono-server4 --applications=/:$PWD/web --socket=tcp:127.0.0.1:9088 >run/fastcgi.log 2>&1 &
echo $! >run/fastcgi.pid
nginx -p $PWD/ -c host/nginx.conf
for i in $(seq 60); do
    [ "$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8088/Modules/System_mnt/System_mnt_04.aspx)" = 200 ] && break
    sleep 1
done
echo http://127.0.0.1:8088/
