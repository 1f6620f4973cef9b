#!/usr/bin/env python3
"""Stand-in for the ASX-280 fraction collector (the device driver 004 talks to).

Opens a pseudo-terminal, links its slave side to LINK (put LINK into the driver's Port), and
answers the serial protocol, lines ending in CR: VER, VERSS, GETRACKS, SETRACKS=a-b-c-d-e-f,
POS=n, SOL=0|1, SOLMODE=0|1, NEXTMODE=1|2, ABS=x-y (0.1 mm), HOME. It keeps its state (racks,
position, valve, modes, head) and answers OK or Error:0xx for what it rejects. It prints each
line received ('< ') and its answer ('> '). SIGUSR1 makes it fall silent (again: talk again).
Mono's SerialPort needs ptyshim.so (LD_PRELOAD) to open a pseudo-terminal.
"""
import argparse, os, select, signal, sys, tty

TUBES = {0: 0, 6: 1, 10: 10, 21: 21, 22: 22, 24: 24, 36: 36, 40: 40, 41: 40, 54: 54,
         60: 60, 61: 60, 72: 72, 90: 90, 96: 96, 97: 96}

parser = argparse.ArgumentParser()
parser.add_argument("link")
parser.add_argument("--version", default="1.05")
parser.add_argument("--model", default="ASX-280 Fraction Collector")
parser.add_argument("--racks", default="96,0,0,0,0,0")
options = parser.parse_args()

state = {"racks": [int(r) for r in options.racks.split(",")], "pos": 0, "sol": 0,
         "solmode": 0, "nextmode": 2, "x": 0, "y": 0, "silent": False}


def toggle_silence(signum, frame):
    state["silent"] = not state["silent"]
    print("silent" if state["silent"] else "talking", flush=True)


def answer(line):
    command, _, value = line.partition("=")
    if line == "VER":
        return "Cetac Technologies Inc. ASX-280 V DX %s rev A" % options.version
    if line == "VERSS":
        return options.model
    if line == "GETRACKS":
        return ",".join(str(r) for r in state["racks"])
    if line == "HOME":
        state["x"] = state["y"] = 0
        return "OK"
    try:
        if command == "SETRACKS":
            racks = [int(r) for r in value.split("-")]
            if len(racks) != 6 or any(r not in TUBES for r in racks):
                return "Error:017"
            state["racks"] = racks
            return "OK"
        if command == "POS":
            total = sum(TUBES.get(r, 0) for r in state["racks"])
            if total == 0:
                return "Error:016"
            if not 0 <= int(value) < total:
                return "Error:006"
            state["pos"] = int(value)
            return "OK"
        if command in ("SOL", "SOLMODE", "NEXTMODE"):
            allowed = ("1", "2") if command == "NEXTMODE" else ("0", "1")
            if value not in allowed:
                return "Error:001"
            state[command.lower()] = int(value)
            return "OK"
        if command == "ABS":
            x, y = (float(v) for v in value.split("-"))
            if x > 2125:
                return "Error:014"
            if y > 2625:
                return "Error:013"
            state["x"], state["y"] = x, y
            return "OK"
    except ValueError:
        pass
    return "Error:001"


master, slave = os.openpty()
tty.setraw(slave)
if os.path.lexists(options.link):
    os.remove(options.link)
os.symlink(os.ttyname(slave), options.link)
signal.signal(signal.SIGUSR1, toggle_silence)
signal.signal(signal.SIGTERM, lambda s, f: sys.exit(0))
print("device on " + options.link, flush=True)
buffer = b""
try:
    while True:
        try:
            ready, _, _ = select.select([master], [], [], 1.0)
        except InterruptedError:
            continue
        if not ready:
            continue
        buffer += os.read(master, 1024)
        while b"\r" in buffer:
            raw, buffer = buffer.split(b"\r", 1)
            line = raw.decode("ascii", "replace").strip("\n\x11\x13")
            if not line:
                continue
            print("< " + line, flush=True)
            if state["silent"]:
                continue
            reply = answer(line)
            print("> " + reply, flush=True)
            os.write(master, (reply + "\r").encode("ascii"))
finally:
    os.remove(options.link)
