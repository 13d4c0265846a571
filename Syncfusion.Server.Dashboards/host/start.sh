#!/usr/bin/env bash
# Starts the web app on 127.0.0.1: PostgreSQL if it is not running, the API service stand-in
# (stubs/ApiService, port 9010 as Web.config's ApiServiceUrl), the Azure AD directory stand-in
# (stubs/AzureADDirectory, port 9020 as Web.config's AzureADAuthenticationEndpoint),
# fastcgi-mono-server4 and nginx; in the Azure Blob storage mode (Configuration/AzureBlobSettings.xml
# in the app data folder) also Azurite's blob service on 127.0.0.1:10000, unless it answers already.
# WEB_PORT (default 8080) and FASTCGI_PORT (default 9000) choose the ports; DASHBOARDS_APPDATA the
# app data folder. Process ids and logs go to $DASHBOARDS_APPDATA/run/.
set -euo pipefail
app="$(cd "$(dirname "$0")/.." && pwd)"
root="$(dirname "$app")"
export MONO_IOMAP=all DASHBOARDS_APPDATA="${DASHBOARDS_APPDATA:-$HOME/.local/share/Dashboards}"
port="${WEB_PORT:-8080}"
fastcgi="${FASTCGI_PORT:-9000}"
run="$DASHBOARDS_APPDATA/run"
mkdir -p "$run"
pg_isready -q -h 127.0.0.1 || service postgresql start
nohup mono "$root/bin/DashboardsApiService.exe" http://127.0.0.1:9010/ > "$run/api.log" 2>&1 &
echo $! > "$run/api.pid"
nohup mono "$root/bin/AzureADDirectory.exe" http://127.0.0.1:9020/ > "$run/azuread.log" 2>&1 &
echo $! > "$run/azuread.pid"
if [ -f "$DASHBOARDS_APPDATA/Configuration/AzureBlobSettings.xml" ] && ! (echo > /dev/tcp/127.0.0.1/10000) 2>/dev/null; then
    nohup azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --location "$DASHBOARDS_APPDATA/azurite" > "$run/azurite.log" 2>&1 &
    echo $! > "$run/azurite.pid"
fi
nohup fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:"$fastcgi" > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
sed -e "s#@PORT@#$port#" -e "s#@FASTCGI@#$fastcgi#" -e "s#@RUN@#$run#" -e "s#@APP@#$app#" "$app/host/nginx.conf" > "$run/nginx.conf"
nginx -c "$run/nginx.conf"
echo "Open http://127.0.0.1:$port/login (stop: kill \$(cat $run/*.pid))"
