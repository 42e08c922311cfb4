#!/bin/bash
# Starts the whole program on this machine: the stand-in video server with RvnService
# (stubs/RvnHost), then the web site (site/) as the application /web/ under fastcgi-mono-server4
# behind nginx on 127.0.0.1; the server's root / sends the visitor on to /web/.
#   bash run.sh         start, and print the address
#   bash run.sh stop    stop all three
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/run
SITE_PORT=18080
FASTCGI_PORT=19000

stop() {
    for name in nginx fastcgi host; do
        if [ -f "$RUN/$name.pid" ]; then
            pid=$(cat "$RUN/$name.pid")
            kill "$pid" 2>/dev/null || true
            while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
            rm -f "$RUN/$name.pid"
        fi
    done
}

wait_for() {
    for _ in $(seq 1 240); do
        curl -s $2 -o /dev/null "$1" && return 0
        sleep 0.5
    done
    echo "no answer from $1" >&2
    return 1
}

if [ "$1" = "stop" ]; then
    stop
    exit 0
fi

stop
if [ ! -f out/host/RvnHost.exe ] || [ ! -f site/bin/Alrovel.dll ]; then
    dotnet build Program.slnx
fi
mkdir -p "$RUN/tmp" site/frames

nohup mono out/host/RvnHost.exe > "$RUN/host.log" 2>&1 &
echo $! > "$RUN/host.pid"
wait_for http://127.0.0.1:18731/RvnService

TMPDIR=$RUN/tmp MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/web/:"$ROOT/site" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

cat > "$RUN/nginx.conf" <<EOF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    include /etc/nginx/mime.types;
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/tmp;
    fastcgi_temp_path $RUN/tmp;
    proxy_temp_path $RUN/tmp;
    uwsgi_temp_path $RUN/tmp;
    scgi_temp_path $RUN/tmp;
    server {
        listen 127.0.0.1:$SITE_PORT;
        location = / { return 302 /web/; }
        location /web/ {
            alias $ROOT/site/;
            index default.aspx;
        }
        location ~ ^/web/(bin|App_Data)/ { deny all; }
        location ~ ^/web(/.*\.(aspx|ashx|axd))$ {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME $ROOT/site\$1;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
EOF
nginx -p "$RUN" -c "$RUN/nginx.conf"
wait_for http://127.0.0.1:$SITE_PORT/web/pc/login.aspx -f
echo "Program started: http://127.0.0.1:$SITE_PORT/web/"
