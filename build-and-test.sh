#!/usr/bin/env bash
# Builds the solution and runs its tests, on a clean checkout, as root on Debian 12.
# Installs what the build and the tests need, starts CUPS with the PDF queue that stands in
# for the receipt printer and MariaDB with a fresh database laravel, then runs the tests under
# Xvfb. Safe to run again.
set -euo pipefail
cd "$(dirname "$0")"

packages="mono-devel libgdiplus xvfb xdotool cups printer-driver-cups-pdf poppler-utils mariadb-server"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi

cups_running() { lpstat -r 2>/dev/null | grep -q "scheduler is running"; }
if ! cups_running; then
    cupsd
    for i in $(seq 30); do cups_running && break; sleep 1; done
fi
if ! lpstat -p PDF >/dev/null 2>&1; then
    lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
fi

if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start
fi
# Laravel's defaults: root over TCP with an empty password.
mysql -e "ALTER USER root@localhost IDENTIFIED VIA mysql_native_password USING PASSWORD('');
    DROP DATABASE IF EXISTS laravel; CREATE DATABASE laravel;"
mysql laravel < database/laravel.sql

dotnet build
xvfb-run -a dotnet test --no-build
