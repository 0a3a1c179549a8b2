#!/usr/bin/env bash
# Builds and serves the site on http://127.0.0.1:8080/ (nginx, fastcgi-mono-server4 on 127.0.0.1:9000),
# with the token stand-in of stubs/ on 127.0.0.1:8081. Serves until stopped; stopping it ends all three.
set -eu
cd "$(dirname "$0")"
dotnet build src/ExemploAPI/ExemploAPI.csproj
site=$PWD/src/ExemploAPI
echo '<appSettings><add key="URLToken" value="http://127.0.0.1:8081/token" /></appSettings>' > "$site/Local.config"
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
  access_log off;
  client_body_temp_path $run;
  fastcgi_temp_path $run;
  server {
    listen 127.0.0.1:8080;
    root $site;
    index Default.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
CONF
set -m
trap 'kill -- $(jobs -p | sed "s/^/-/") 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
dotnet run stubs/TokenServer.cs &
until curl -s -o /dev/null http://127.0.0.1:8081/; do sleep 1; done
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 &
nginx -c "$run/nginx.conf" &
until curl -sf -o /dev/null http://127.0.0.1:8080/; do sleep 1; done
echo "Serving http://127.0.0.1:8080/"
wait
