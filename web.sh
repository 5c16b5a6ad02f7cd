#!/usr/bin/env bash
# Starts or stops the web application (part 150, web root 150_ZalvoLioWeb/src) on 127.0.0.1:
# Debian's fastcgi-mono-server4 on 127.0.0.1:${WEB_FASTCGI_PORT:-9000} behind nginx on 127.0.0.1:${WEB_PORT:-8080}.
# Build first (./build.sh or dotnet build ZalvoLio.slnx). Usage: ./web.sh start|stop
set -euo pipefail
cd "$(dirname "$0")"
ROOT="$PWD/150_ZalvoLioWeb/src"
RUN="${WEB_RUN_DIR:-/tmp/zalvolio-web}"
PORT="${WEB_PORT:-8080}"
FCGI="${WEB_FASTCGI_PORT:-9000}"
case "${1:-}" in
start)
    mkdir -p "$RUN"
    cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:$PORT;
        server_name 127.0.0.1;
        root $ROOT;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
    MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT" /socket=tcp:127.0.0.1:$FCGI \
        > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    nginx -c "$RUN/nginx.conf"
    echo "web application: http://127.0.0.1:$PORT/login"
    ;;
stop)
    [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
    [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
    rm -f "$RUN/nginx.pid" "$RUN/fastcgi.pid"
    ;;
*)
    echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
