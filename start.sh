#!/bin/bash
# Starts the service as IIS would host it, on this machine: builds it, lays out the site
# (RestService.svc, Web.config, bin/), starts the stand-in StoreFront/gateway (stubs/storefront),
# then Debian's mono-fastcgi-server4 behind nginx on 127.0.0.1, and prints the base URL.
# PORT (8080) and FCGI_PORT (9000) may be set; ./start.sh stop stops it.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
SITE=$ROOT/site

stop() {
    [ -f "$SITE/nginx.pid" ] && nginx -c "$SITE/nginx.conf" -s stop 2>/dev/null || true
    pkill -f "fastcgi-mono-server4.*tcp:127.0.0.1:$FCGI_PORT" 2>/dev/null || true
}
stop
[ "${1:-}" = stop ] && exit 0

missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
command -v nginx >/dev/null || missing+=(nginx-light)
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

dotnet build "$ROOT/src/HznXenIntegrationBroker.csproj" -c Release -nologo -v q
rm -rf "$SITE" && mkdir -p "$SITE/bin"
cp "$ROOT/src/RestService.svc" "$ROOT/src/Web.config" "$SITE/"
cp "$ROOT"/src/bin/Release/net48/*.dll "$ROOT/src/bin/Release/net48/farm.json" "$SITE/bin/"

bash "$ROOT/stubs/storefront/start-storefront.sh"

cd "$SITE" && MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT \
    > "$SITE/fastcgi.log" 2>&1 &
cat > "$SITE/nginx.conf" <<CONF
worker_processes 1;
pid $SITE/nginx.pid;
error_log $SITE/nginx-error.log;
events {}
http {
    access_log $SITE/nginx-access.log;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
nginx -c "$SITE/nginx.conf"

URL="http://127.0.0.1:$PORT/RestService.svc"
for _ in $(seq 1 60); do
    curl -sf "$URL/CheckHealth" >/dev/null && break
    sleep 1
done
curl -sf "$URL/CheckHealth" >/dev/null || { echo "service did not start: see $SITE/fastcgi.log" >&2; exit 1; }
echo "$URL"
