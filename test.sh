#!/usr/bin/env bash
# Builds Com.Common and runs its tests on a new machine: installs what is missing,
# starts the services that the tests use (MariaDB, CUPS with a cups-pdf queue, Xvfb), then runs dotnet test.
set -euo pipefail
cd "$(dirname "$0")"

sudo=""
[ "$(id -u)" = 0 ] || sudo=sudo

missing=()
for p in mono-complete xvfb xauth libgdiplus mariadb-server cups printer-driver-cups-pdf; do
    dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
    $sudo apt-get update
    $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

# MariaDB ("mysql" in the tests' App.config): database and user of the tests
if ! $sudo mysqladmin ping >/dev/null 2>&1; then
    $sudo service mariadb start
fi
$sudo mysql -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS comcommon;
CREATE USER IF NOT EXISTS 'comcommon'@'localhost' IDENTIFIED BY 'comcommon';
GRANT ALL ON comcommon.* TO 'comcommon'@'localhost';
SQL

# CUPS with a cups-pdf queue as the default printer
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
    $sudo service cups start
    for i in $(seq 30); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 1; done
fi
if ! lpstat -p PDF >/dev/null 2>&1; then
    $sudo lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
fi
$sudo lpadmin -d PDF

# EventBus.MapEventToHandler builds its path with '\\'
export MONO_IOMAP=all

# Xvfb for Windows Forms, on a free display (xvfb-run -a waits until it is up)
xvfb-run -a -s "-screen 0 1024x768x24" dotnet test Com.Common.sln
