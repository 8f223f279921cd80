#!/usr/bin/env bash
# Installs what is missing, builds, and starts PostgreSQL, the token stand-in, fastcgi-mono-server4
# and nginx; logs and PIDs go to /tmp/linenotify. Prints the page's address.
set -e
cd "$(dirname "$0")"
RUN=/tmp/linenotify
mkdir -p $RUN
dpkg -s mono-devel mono-fastcgi-server4 nginx-light postgresql >/dev/null 2>&1 || {
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel mono-fastcgi-server4 nginx-light postgresql
}
dotnet build src/APIServices >$RUN/build.log 2>&1 || { tail -20 $RUN/build.log; exit 1; }
mcs -out:$RUN/LineNotifyToken.exe -r:System.Web stubs/LineNotifyToken.cs

pg_ctlcluster 15 main start >/dev/null 2>&1 || true
PSQL="runuser -u postgres -- psql -q -tA"
$PSQL -c "SELECT 1 FROM pg_roles WHERE rolname='newpms'" | grep -q 1 || $PSQL -c "CREATE ROLE newpms LOGIN PASSWORD 'newpms'"
$PSQL -c "SELECT 1 FROM pg_database WHERE datname='newpms'" | grep -q 1 || $PSQL -c "CREATE DATABASE newpms OWNER newpms"
PGPASSWORD=newpms PGOPTIONS=--client-min-messages=warning psql -q -h localhost -U newpms -d newpms -f src/dblib/NEWPMS.sql

mono $RUN/LineNotifyToken.exe 8081 >$RUN/token.log 2>&1 & echo $! >$RUN/token.pid
fastcgi-mono-server4 --applications=/:$PWD/src/APIServices --socket=tcp:127.0.0.1:9000 >$RUN/fastcgi.log 2>&1 & echo $! >$RUN/fastcgi.pid
nginx -p $PWD/src/APIServices/ -c $PWD/nginx.conf >$RUN/nginx.out 2>&1 &
for i in $(seq 120); do
    curl -s -o /dev/null -f http://localhost:8080/WebPage/HQ_LineNotify1.aspx && break
    sleep 1
done
echo "http://localhost:8080/WebPage/linenotifycallback.aspx"
