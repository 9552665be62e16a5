#!/usr/bin/env bash
# Starts the service on this machine: installs the Debian packages it needs if missing, builds,
# starts MariaDB (in place of SQL Server) with a fresh database loaded from db/schema.sql, and
# starts Apache with mod_mono (in place of IIS) on 127.0.0.1. Prints the service's URL.
set -euo pipefail
cd "$(dirname "$0")"
RUN=${WCF_RUN_DIR:-/tmp/wcfhumanity}
PORT=${WCF_PORT:-8088}
DB_PORT=3307   # the port in web/Web.config's connection string

missing=()
for p in apache2 libapache2-mod-mono mono-apache-server4 mono-devel mariadb-server mariadb-client curl; do
  dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q 'install ok installed' || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q --no-install-recommends "${missing[@]}"
fi

dotnet build src/wcfhumanity.csproj -c Release -nologo -v q

# Stop what an earlier start left running.
stop() {
  [ -f "$1" ] || return 0
  local pid; pid=$(cat "$1")
  kill "$pid" 2>/dev/null || true
  for i in $(seq 60); do kill -0 "$pid" 2>/dev/null || return 0; sleep 0.5; done
}
stop "$RUN/apache2.pid"
pkill -f "mod-mono-server4.*$RUN" 2>/dev/null || true
stop "$RUN/mariadb.pid"
rm -rf "$RUN"
mkdir -p "$RUN/mono"

# MariaDB with its own data folder, and a fresh database.
mariadb-install-db --user=root --datadir="$RUN/mariadb" --auth-root-authentication-method=normal >"$RUN/mariadb-install.log" 2>&1
mariadbd --user=root --datadir="$RUN/mariadb" --socket="$RUN/mariadb.sock" --port=$DB_PORT \
  --bind-address=127.0.0.1 --pid-file="$RUN/mariadb.pid" --log-error="$RUN/mariadb.err" >/dev/null 2>&1 &
for i in $(seq 60); do mariadb-admin --socket="$RUN/mariadb.sock" -uroot ping >/dev/null 2>&1 && break; sleep 0.5; done
mariadb --socket="$RUN/mariadb.sock" -uroot <<SQL
CREATE DATABASE wcfhumanity CHARACTER SET utf8mb4;
CREATE USER 'wcfhumanity'@'127.0.0.1' IDENTIFIED BY 'wcfhumanity';
CREATE USER 'wcfhumanity'@'localhost' IDENTIFIED BY 'wcfhumanity';
GRANT ALL ON wcfhumanity.* TO 'wcfhumanity'@'127.0.0.1';
GRANT ALL ON wcfhumanity.* TO 'wcfhumanity'@'localhost';
SQL
mariadb --socket="$RUN/mariadb.sock" -uroot wcfhumanity < db/schema.sql

# The web folder, readable by Apache's user, with image folders it can write.
cp -r web "$RUN/web"
mkdir -p "$RUN/web/profile-images" "$RUN/web/event-images"
chown -R www-data:www-data "$RUN/web/profile-images" "$RUN/web/event-images" "$RUN/mono"
cat > "$RUN/apache2.conf" <<CONF
ServerRoot /etc/apache2
ServerName 127.0.0.1
PidFile $RUN/apache2.pid
Listen 127.0.0.1:$PORT
User www-data
Group www-data
ErrorLog $RUN/apache-error.log
LoadModule mpm_prefork_module /usr/lib/apache2/modules/mod_mpm_prefork.so
LoadModule authz_core_module /usr/lib/apache2/modules/mod_authz_core.so
LoadModule mime_module /usr/lib/apache2/modules/mod_mime.so
LoadModule mono_module /usr/lib/apache2/modules/mod_mono.so
TypesConfig /etc/mime.types
DocumentRoot $RUN/web
MonoAutoApplication disabled
MonoServerPath default /usr/bin/mod-mono-server4
MonoUnixSocket default $RUN/mono/mod_mono_server
MonoSetEnv default HOME=$RUN/mono
MonoApplications default "/:$RUN/web"
<Location />
  MonoSetServerAlias default
  SetHandler mono
  Require all granted
</Location>
CONF
apache2 -f "$RUN/apache2.conf" -k start

URL="http://127.0.0.1:$PORT/EventService.svc"
for i in $(seq 120); do
  curl -s -o /dev/null -m 30 -X POST -H 'Content-Type: application/json' -d '{"requestData":"{}"}' "$URL/GetAllService" && break
  sleep 1
done
echo "$URL"
