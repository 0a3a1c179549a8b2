#!/usr/bin/env bash
# Starts the site with start.sh, asks for a token through the page's form, then again with an empty password.
set -eu
cd "$(dirname "$0")/.."
./start.sh & pid=$!
trap 'kill $pid; wait $pid' EXIT
for i in $(seq 180); do curl -sf -o /dev/null http://127.0.0.1:8080/ && break; sleep 1; done
token() {
  page=$(curl -s http://127.0.0.1:8080/Default.aspx)
  campo() { echo "$page" | sed -n "s/.*id=\"$1\" value=\"\([^\"]*\)\".*/\1/p"; }
  curl -s http://127.0.0.1:8080/Default.aspx --data-urlencode __VIEWSTATE="$(campo __VIEWSTATE)" \
    --data-urlencode __EVENTVALIDATION="$(campo __EVENTVALIDATION)" -d txtusername=ana -d txtpassword="$1" \
    -d txtclientid=app -d txtclientsecret=segredo -d btnToken=Token
}
token senha | grep '&quot;access_token&quot;:&quot;[0-9a-f]'
token '' | grep '(400) Bad Request'
echo "page test passed"
