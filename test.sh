#!/usr/bin/env bash
# Starts everything (start.sh), calls the LINE Notify callback through nginx once for each path,
# prints 'N passed, N failed', and stops what it started.
cd "$(dirname "$0")"
bash start.sh || exit 1
RUN=/tmp/linenotify
trap 'kill $(cat $RUN/token.pid $RUN/fastcgi.pid $RUN/nginx.pid); pg_ctlcluster 15 main stop' EXIT
SQL="runuser -u postgres -- psql -q -tA -d newpms -c"
$SQL "DELETE FROM \"LINE_tokendoc\"; DELETE FROM \"LINE_clientdoc\";
      INSERT INTO \"LINE_clientdoc\" VALUES ('client-1', 'secret-1', 'Client 1', '', 'admin', now())"
KEY=$(printf AES_KEY_16_CHARS | od -An -tx1 | tr -d ' \n')
PASSED=0 FAILED=0

# call CODE JSON: the page's answer, headers included, following a redirect; no code parameter when CODE is empty
call() {
    local state=$(printf '%s' "$2" | openssl enc -aes-128-cbc -K $KEY -iv $KEY -base64 -A | tr + @)
    curl -s -L -D - -G ${1:+--data-urlencode code=$1} --data-urlencode "state=$state" \
        http://localhost:8080/WebPage/linenotifycallback.aspx
}
# check NAME TEXT...: passes when every TEXT stands in OUT
check() {
    local name=$1; shift
    for text in "$@"; do
        grep -qF -- "$text" <<<"$OUT" || { echo "FAIL $name: no '$text'"; FAILED=$((FAILED + 1)); return; }
    done
    echo "ok $name"; PASSED=$((PASSED + 1))
}

OUT=$(call code-a '{"id":"user-a","client_id":"client-1","type":"A"}')
OUT+=" tokens="$($SQL "SELECT count(*) FROM \"LINE_tokendoc\" WHERE authorize_code='code-a'
                  AND \"Client_ID\"='client-1' AND \"CREATE_ID\"='user-a' AND access_token <> ''")
check "type A" "HTTP/1.1 302" "Location: /WebPage/HQ_LineNotify1.aspx?Sel=HQ_LineNotify1&State=取得權杖成功，感謝您的加入。" \
    "<body>取得權杖成功，感謝您的加入。</body>" "tokens=1"
OUT=$(call code-b '{"id":"user-b","client_id":"client-1","type":"B"}')
check "type B" "alert('取得權杖成功，感謝您的加入。')"
OUT=$(call code-c '{"id":"user-c","client_id":"client-1","type":"C"}')
check "other type" "alert('取得權杖成功，感謝您的加入。C')"
OUT=$(call code-d '{"id":"user-d","client_id":"client-1"}')
check "no type" "alert('解密失敗(AES_type is null)')"
OUT=$(call code-e '{"id":"user-e","client_id":"client-9","type":"B"}')
check "unknown client" "alert('取得Client_Secret失敗。')"
OUT=$(call "" '{"id":"user-f","client_id":"client-1","type":"B"}')
check "no code, type B" "alert('取得權杖失敗。2.token錯誤。The remote server returned an error: (400) Bad Request.');"
OUT=$(call "" '{"id":"user-g","client_id":"client-1","type":"A"}')
check "no code, type A" "HTTP/1.1 302" "<body>取得權杖失敗。2.token錯誤。The remote server returned an error: (400) Bad Request.</body>"
pg_ctlcluster 15 main stop
OUT=$(call code-h '{"id":"user-h","client_id":"client-1","type":"B"}' | grep -o "alert('.*');")
check "database down" "alert('"
pg_ctlcluster 15 main start
echo "$PASSED passed, $FAILED failed"
[ $FAILED -eq 0 ]
