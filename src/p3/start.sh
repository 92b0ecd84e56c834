#!/usr/bin/env bash
# Serves the site (after `dotnet build`): fastcgi-mono-server4 on P3_FASTCGI_PORT (default 9000) behind nginx on
# P3_PORT (default 8080), both on 127.0.0.1. Stops both on Ctrl-C.
set -e
site="$(cd "$(dirname "$0")" && pwd)"
run="$(mktemp -d)"
sed -e "s/8080/${P3_PORT:-8080}/; s/9000/${P3_FASTCGI_PORT:-9000}/" "$site/nginx.conf" > "$run/nginx.conf"
fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:${P3_FASTCGI_PORT:-9000} &
trap "kill $!" EXIT
echo "p3 at http://127.0.0.1:${P3_PORT:-8080}/"
nginx -p "$run" -c "$run/nginx.conf"
