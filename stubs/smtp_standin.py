#!/usr/bin/python3
"""Stand-in for the sender's mail provider: a small SMTP server for running and testing the
program on this machine. Usage (as root, port 25):
    /usr/bin/python3 stubs/smtp_standin.py MAILDIR address:password [address:password ...]
It listens on 127.0.0.1:25 and offers STARTTLS with a self-signed certificate for localhost, made
in MAILDIR at its first start and trusted for Mono (cert-sync --user). TLS 1.0 is allowed, the only
version Mono's SmtpClient speaks. AUTH is checked against the accounts given; any other login is
refused. Each accepted message is stored in the maildir MAILDIR and printed as one line."""
import logging, os, ssl, subprocess, sys, time, warnings
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

warnings.simplefilter("ignore", DeprecationWarning)  # TLS 1.0
logging.getLogger("mail.log").setLevel(logging.ERROR)  # aiosmtpd's own login_data notice


class PrintingMailbox(Mailbox):
    def handle_message(self, message):
        super().handle_message(message)
        print("mail from %s to %s: %s" % (message["From"], message["To"], message["Subject"]), flush=True)


def authenticator(server, session, envelope, mechanism, auth_data):
    login, password = auth_data.login.decode(), auth_data.password.decode()
    return AuthResult(success=login in accounts and accounts[login] == password, handled=False)


maildir, accounts = sys.argv[1], dict(a.split(":", 1) for a in sys.argv[2:])
handler = PrintingMailbox(maildir)  # makes the maildir
cert, key = os.path.join(maildir, "localhost.pem"), os.path.join(maildir, "localhost.key")
if not os.path.exists(cert):
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "3650",
                    "-subj", "/CN=localhost", "-addext", "subjectAltName=DNS:localhost",
                    "-keyout", key, "-out", cert], check=True, capture_output=True)
for sync in range(2):  # a store that trusts an older localhost certificate takes the new one on the second run
    subprocess.run(["cert-sync", "--user", cert], check=True, capture_output=True)

ctx = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
ctx.minimum_version = ssl.TLSVersion.TLSv1
ctx.set_ciphers("DEFAULT:@SECLEVEL=0")
ctx.load_cert_chain(cert, key)
controller = Controller(handler, hostname="127.0.0.1", port=25, tls_context=ctx,
                        authenticator=authenticator, auth_required=True)
controller.start()
print("SMTP stand-in on 127.0.0.1:25, maildir %s" % maildir, flush=True)
try:
    while True:
        time.sleep(3600)
except KeyboardInterrupt:
    controller.stop()
