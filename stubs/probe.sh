#!/usr/bin/env bash
# Stand-in for the probe at the far end of its Bluetooth serial link, for trying the Tester's
# probe window without a probe. socat makes a pseudo-terminal linked at a serial-port name that
# Mono's SerialPort.GetPortNames() lists (default /dev/ttyUSB9; linking in /dev needs root), and
# this script answers each command byte that the probe knows with its echo: 'V' (revision, then,
# after a short pause, the probe's 50-character revision block), 'a' (beep) and 'x' (end of the
# session). Any other byte is ignored. Each byte received is written on standard error.
# The Tester opens the pty only with stubs/ptyioctl.c preloaded (see the README).
#
#   stubs/probe.sh [port]
set -u
revision="Insulator Probe stand-in   Firmware 1.0  2026/12"

if [ "${1:-}" = "--answer" ]; then
    while IFS= read -r -n 1 -d '' byte; do
        printf '%s\n' "$byte" >&2
        case "$byte" in
            V) printf 'V'; sleep 0.3; printf '%-50.50s' "$revision" ;;
            a | x) printf '%s' "$byte" ;;
        esac
    done
    exit 0
fi

port="${1:-/dev/ttyUSB9}"
exec socat "pty,rawer,link=$port" "EXEC:bash $0 --answer"
