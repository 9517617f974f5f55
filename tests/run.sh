#!/bin/bash
# Builds and tests: starts the SMTP stand-in for the tests on 127.0.0.1:25, runs them under Xvfb,
# then stops it. Run from the project's root, as root.
export MAILDIR=${MAILDIR:-/tmp/temper-test-maildir}
/usr/bin/python3 stubs/smtp_standin.py "$MAILDIR" sender@example.com:secret &
standin=$!
trap 'kill $standin' EXIT
for i in $(seq 30); do (echo > /dev/tcp/127.0.0.1/25) 2>/dev/null && break; sleep 1; done
kill -0 $standin || exit 1
xvfb-run -a dotnet test tests --logger "console;verbosity=normal"
