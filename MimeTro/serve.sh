#!/usr/bin/env bash
# Serves the site until stopped: nginx on 127.0.0.1:$PORT (default 8080) hands every request over
# FastCGI to fastcgi-mono-server4, which runs the web root $WEBROOT (default this part's src/)
# with MONO_IOMAP=all for the code's backslash paths, and with bin/ on the native library path,
# where the shadow-copied MimeTro.dll.config maps the Windows DLLs. Its socket and logs go to a
# temporary folder, removed on exit.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
webroot=$(cd "${WEBROOT:-$here/src}" && pwd)
port=${PORT:-8080}
run=$(mktemp -d)
cat > "$run/nginx.conf" <<EOF
daemon off;
user $(id -un);
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_max_body_size 16m;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    server {
        listen 127.0.0.1:$port;
        root $webroot;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass unix:$run/fastcgi.sock;
        }
    }
}
EOF
trap 'kill $(jobs -p) 2>/dev/null || true; rm -rf "$run"' EXIT
trap 'exit 0' TERM INT
nginx -c "$run/nginx.conf" &
LD_LIBRARY_PATH="$webroot/bin" MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$webroot" /socket=unix /filename="$run/fastcgi.sock" &
wait -n
