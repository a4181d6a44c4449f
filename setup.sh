#!/usr/bin/env bash
# Installs PostgreSQL, Chromium and a font with Cyrillic glyphs from Debian's packages, starts PostgreSQL,
# creates the database and applies src/ImageToBytes/schema.sql. Run as root; safe to run again.
set -euo pipefail
cd "$(dirname "$0")"
packages="postgresql chromium fonts-dejavu-core"
if ! dpkg -s $packages >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $packages >/dev/null
fi
service postgresql start
until su postgres -c "psql -qc 'SELECT 1'" >/dev/null 2>&1; do sleep 1; done
su postgres -c "psql -qc \"ALTER USER postgres PASSWORD 'postgres'\""
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'imagetobytes'\"" | grep -q 1 || su postgres -c "createdb imagetobytes"
su postgres -c "PGOPTIONS='-c client_min_messages=warning' psql -q -v ON_ERROR_STOP=1 -d imagetobytes" < src/ImageToBytes/schema.sql
