#!/usr/bin/env bash
# Brings up Debian's INN2 on 127.0.0.1:119 for the newsgroup tests and tries (runs as root, idempotent).
# Groups: local.test (open to localhost; a plain, a MIME multipart and a uuencoded article) and
# local.auth (read only after AUTHINFO USER newsuser / PASS newspass, checked by ckpasswd against
# /etc/news/newsusers; LIST without them leaves it out, GROUP without them answers 480).
# More articles: printf 'From: a@example.net\nNewsgroups: local.test\nSubject: s\n\nbody\n' | inews -h
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive
CONF=/etc/news/inn.conf

answers() { timeout 5 bash -c 'exec 3<>/dev/tcp/127.0.0.1/119; head -c 3 <&3' 2>/dev/null | grep -q '^20'; }

# The postinst fails where the host name has no domain; it is finished below once inn.conf has one.
[ -x /usr/lib/news/bin/innd ] || apt-get install -y -qq inn2 >/dev/null || true
setconf() { if grep -q "^$1:" $CONF; then sed -i "s|^$1:.*|$1: $2|" $CONF; else echo "$1: $2" >>$CONF; fi; }
setconf domain localdomain
setconf server localhost
dpkg --configure -a

cat >/etc/news/readers.conf <<'EOF'
auth "localhost" {
    hosts: "localhost, 127.0.0.1, ::1, stdin"
    default: "<localhost>"
}
auth "password" {
    hosts: "localhost, 127.0.0.1, ::1, stdin"
    auth: "ckpasswd -f /etc/news/newsusers"
}
access "localhost" {
    users: "<localhost>"
    read: "*,!local.auth"
    post: "*"
}
access "password" {
    users: "newsuser"
    newsgroups: "*"
}
EOF
echo "newsuser:$(openssl passwd -1 newspass)" >/etc/news/newsusers
chown root:news /etc/news/newsusers; chmod 640 /etc/news/newsusers
# Without the localhost peer, readers on 127.0.0.1 go straight to nnrpd (no MODE READER needed).
sed -i '/^peer ME {/,/^}/d' /etc/news/incoming.conf

if ! answers; then
	su news -s /bin/sh -c /usr/lib/news/bin/rc.news >/var/log/news/rc.news.out 2>&1 &
	for _ in $(seq 60); do answers && break; sleep 1; done
	answers || { echo "innd did not answer on 127.0.0.1:119" >&2; cat /var/log/news/rc.news.out >&2; exit 1; }
fi
for _ in $(seq 30); do /usr/lib/news/bin/ctlinnd -t 5 mode >/dev/null 2>&1 && break; sleep 1; done
/usr/lib/news/bin/ctlinnd reload incoming.conf nntp >/dev/null

empty() { awk -v g="$1" '$1==g { exit !($2+0 < $3+0) }' /var/lib/news/active; }
for g in local.test local.auth; do
	grep -q "^$g " /var/lib/news/active || /usr/lib/news/bin/ctlinnd newgroup $g y news >/dev/null
done
post() { /usr/lib/news/bin/inews -h; }
if empty local.test; then
	post <<'EOF'
From: Tester <tester@example.net>
Newsgroups: local.test
Subject: A plain article

Plain text of the first article.
EOF
	post <<'EOF'
From: Tester <tester@example.net>
Newsgroups: local.test
Subject: A MIME multipart article
MIME-Version: 1.0
Content-Type: multipart/mixed; boundary="b1"

--b1
Content-Type: text/plain; charset=us-ascii

Text part of the MIME article.
--b1
Content-Type: text/plain; name="mime.txt"
Content-Disposition: attachment; filename="mime.txt"
Content-Transfer-Encoding: base64

QXR0YWNoZWQgYnkgTUlNRS4K
--b1--
EOF
	post <<'EOF'
From: Tester <tester@example.net>
Newsgroups: local.test
Subject: A uuencoded article

Text before the file.
begin 644 uu.txt
=2&5L;&\@9G)O;2!A('5U96YC;V1E9"!F:6QE+@H`
`
end
EOF
fi
if empty local.auth; then
	post <<'EOF'
From: Tester <tester@example.net>
Newsgroups: local.auth
Subject: Only for signed-in readers

Read after AUTHINFO.
EOF
fi
# inews hands articles to innd; wait until the group shows them.
for _ in $(seq 30); do empty local.test || break; sleep 1; done
grep '^local\.' /var/lib/news/active
