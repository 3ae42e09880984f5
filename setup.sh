#!/bin/bash
# One-time setup (run as root, safe to run again): installs Mono, Xvfb, PostgreSQL and its ODBC
# driver from Debian, starts PostgreSQL, creates the eioboard role and database and loads the schema.
set -e
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
apt-get update
apt-get install -y mono-complete xvfb xauth postgresql odbc-postgresql unixodbc

ver=$(ls /etc/postgresql | sort -V | tail -1)
pg_ctlcluster "$ver" main status >/dev/null || pg_ctlcluster "$ver" main start

pg() { (cd / && runuser -u postgres -- psql -v ON_ERROR_STOP=1 -tAc "$1"); }
[ "$(pg "SELECT 1 FROM pg_roles WHERE rolname = 'eioboard'")" = 1 ] || pg "CREATE ROLE eioboard LOGIN PASSWORD 'eioboard'"
[ "$(pg "SELECT 1 FROM pg_database WHERE datname = 'eioboard'")" = 1 ] || pg "CREATE DATABASE eioboard OWNER eioboard"

if [ -f src/DAEIOBoard/schema.sql ]; then
    PGPASSWORD=eioboard PGOPTIONS="-c client_min_messages=warning" psql -v ON_ERROR_STOP=1 -q -h localhost -U eioboard -d eioboard -f src/DAEIOBoard/schema.sql
fi
