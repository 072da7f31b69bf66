#!/usr/bin/env bash
# Builds the site and serves it on http://127.0.0.1:8080: the SQL Server stand-in on 127.0.0.1:14330
# (database file run/exam.db), mono-fastcgi-server4 on 127.0.0.1:9000 and nginx in front. Ctrl-C stops all.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Exam.slnx -v quiet -nologo
mkdir -p run/nginx
mono stubs/SqlServer/bin/Debug/net48/SqlServerStandIn.exe 14330 run/exam.db db/schema.sql &
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$PWD/site" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/run/nginx" -c "$PWD/host/nginx.conf" -g "daemon off;" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
wait
