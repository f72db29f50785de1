#!/usr/bin/env bash
# Builds the site and serves it: mono-fastcgi-server4 behind nginx on 127.0.0.1.
# Settings: PORT (default 8080) for the page, FASTCGI_PORT (default PORT+1) between nginx and mono.
# "bash start.sh stop" stops what an earlier start left running.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-$((PORT + 1))}
run="$root/.run/$PORT"

stop() {
  [ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null || true
  [ -f "$run/mono.pid" ] && kill "$(cat "$run/mono.pid")" 2>/dev/null || true
  rm -f "$run/nginx.pid" "$run/mono.pid"
}
if [ "${1:-}" = "stop" ]; then stop; exit 0; fi

missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v fastcgi-mono-server4 >/dev/null || missing="$missing mono-fastcgi-server4"
command -v nginx >/dev/null || missing="$missing nginx-light"
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

dotnet build "$root/src/EasyXLSGrid.csproj" -nologo -v q
stop
mkdir -p "$run/tmp"
cat > "$run/nginx.conf" <<CONF
user $(id -un);
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/tmp;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$PORT;
    root $root/site;
    location / {
      fastcgi_index EasyXLSGrid/EasyXLSGridDemo.aspx;
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nohup fastcgi-mono-server4 /applications=/:"$root/site/" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$run/mono.log" 2>&1 &
echo $! > "$run/mono.pid"
nginx -c "$run/nginx.conf" -p "$run" -g "daemon on;" 2> "$run/nginx-start.log"

url="http://127.0.0.1:$PORT/EasyXLSGrid/EasyXLSGridDemo.aspx"
for _ in $(seq 1 120); do
  if curl -s -o /dev/null -w '%{http_code}' "$url" | grep -q 200; then echo "$url"; exit 0; fi
  sleep 1
done
echo "the site did not answer at $url; see $run/mono.log" >&2
exit 1
