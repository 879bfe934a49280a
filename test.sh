#!/usr/bin/env bash
# Installs and starts MariaDB where needed, loads the schema, gives the tests their database
# user, then builds and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mariadbd >/dev/null; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server
fi
mariadb -e "SELECT 1" >/dev/null 2>&1 || service mariadb start
mariadb < Libs/sql/Characters.sql
mariadb -e "CREATE USER IF NOT EXISTS 'zone'@'127.0.0.1' IDENTIFIED BY 'zone';
    GRANT ALL ON Characters.* TO 'zone'@'127.0.0.1';"

dotnet test Zone.slnx
