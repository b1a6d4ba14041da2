#!/usr/bin/env python3
"""Stand-in for the data-acquisition board on its USB serial line.

Makes a raw pseudo terminal and links it at /dev/ttyUSB0 (or at the path given as the first
argument). Each chunk the program writes is printed as one line of hex on stdout; each line of
hex read from stdin is written to the program as one chunk. Whoever runs it plays the board.
"""
import os
import pty
import sys
import threading
import tty

link = sys.argv[1] if len(sys.argv) > 1 else "/dev/ttyUSB0"
master, slave = pty.openpty()
tty.setraw(slave)
if os.path.lexists(link):
    os.remove(link)
os.symlink(os.ttyname(slave), link)


def board_reads():
    while True:
        try:
            chunk = os.read(master, 65536)
        except OSError:
            return
        print(chunk.hex().upper(), flush=True)


threading.Thread(target=board_reads, daemon=True).start()
try:
    for line in sys.stdin:
        data = bytes.fromhex(line.strip())
        while data:
            data = data[os.write(master, data):]
except KeyboardInterrupt:
    pass
finally:
    os.remove(link)
