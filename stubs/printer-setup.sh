#!/usr/bin/env bash
# Printer stand-in: starts CUPS when it is not running and makes the cups-pdf queue "PDF" the default printer,
# so the program's printing writes a PDF (cups-pdf puts it in ~/PDF, or /var/spool/cups-pdf/ANONYMOUS).
running() { [ "$(LC_ALL=C lpstat -r 2>/dev/null)" = "scheduler is running" ]; }
if ! running; then
    cupsd >/dev/null 2>&1 || true
    for _ in $(seq 1 20); do running && break; sleep 0.5; done
fi
if ! lpstat -p PDF >/dev/null 2>&1; then
    lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>&1 | grep -v deprecated >&2 || true
fi
lpoptions -d PDF >/dev/null 2>&1 || true
lpstat -p PDF >/dev/null 2>&1 || echo "printer stand-in: the cups-pdf queue PDF could not be set up" >&2
