#!/usr/bin/env bash
# Builds the site, makes its SQLite data from App_Data/Northwind.sql when missing, and serves it at
# http://localhost:49765/ with nginx in front of fastcgi-mono-server4. Both run in the foreground
# and are stopped when this script ends.
set -euo pipefail
site="$(cd "$(dirname "$0")/src" && pwd)"
dotnet build "$site/AW3.csproj" -nologo -v q
[ -f "$site/App_Data/Northwind.sqlite" ] || sqlite3 "$site/App_Data/Northwind.sqlite" < "$site/App_Data/Northwind.sql"

run="$(mktemp -d)"
chmod 755 "$run"
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:49765;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:49766;
        }
    }
}
CONF

trap 'kill $fcgi $web 2>/dev/null; rm -rf "$run"' EXIT
trap exit INT TERM
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:49766 &
fcgi=$!
nginx -p "$run" -e stderr -c "$run/nginx.conf" &
web=$!
wait -n
