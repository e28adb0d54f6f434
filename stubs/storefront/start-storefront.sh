#!/bin/bash
# Starts the stand-in StoreFront store and gateway (storefront.py beside this script) in the background.
# Usage: start-storefront.sh [store-port] [gateway-port]   (defaults 8085 and 8443)
# Once, makes a self-signed certificate for localhost in the state directory and has this machine and
# Mono trust it; starts the server unless both ports already answer; waits for both and prints the
# store and gateway base URLs. Log and pid: $STATE/storefront-<store-port>.log and .pid.
set -euo pipefail

STORE_PORT=${1:-8085}
GATEWAY_PORT=${2:-8443}
STATE=${STANDIN_STOREFRONT_STATE:-/tmp/standin-storefront}
HERE=$(cd "$(dirname "$0")" && pwd)
CERT=$STATE/localhost.crt
KEY=$STATE/localhost.key
TRUSTED=/usr/local/share/ca-certificates/standin-storefront-localhost.crt
LOG=$STATE/storefront-$STORE_PORT.log
PID=$STATE/storefront-$STORE_PORT.pid

answers() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

mkdir -p "$STATE"
if [ ! -s "$CERT" ] || [ ! -s "$KEY" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
        -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -keyout "$KEY" -out "$CERT" 2>/dev/null
fi
if ! cmp -s "$CERT" "$TRUSTED"; then
    cp "$CERT" "$TRUSTED"
    update-ca-certificates >/dev/null 2>&1
    cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
fi

if ! answers "$STORE_PORT" || ! answers "$GATEWAY_PORT"; then
    setsid nohup python3 "$HERE/storefront.py" "$STORE_PORT" "$GATEWAY_PORT" "$CERT" "$KEY" \
        >>"$LOG" 2>&1 </dev/null &
    echo $! >"$PID"
    for _ in $(seq 50); do
        if answers "$STORE_PORT" && answers "$GATEWAY_PORT"; then
            break
        fi
        if ! kill -0 "$(cat "$PID")" 2>/dev/null; then
            echo "start-storefront: storefront.py exited; see $LOG" >&2
            tail -n 5 "$LOG" >&2
            exit 1
        fi
        sleep 0.2
    done
    if ! answers "$STORE_PORT" || ! answers "$GATEWAY_PORT"; then
        echo "start-storefront: ports $STORE_PORT and $GATEWAY_PORT do not answer; see $LOG" >&2
        exit 1
    fi
fi

echo "http://127.0.0.1:$STORE_PORT/Citrix/StoreWeb"
echo "https://localhost:$GATEWAY_PORT"
