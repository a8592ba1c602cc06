#!/usr/bin/env python3
# Stand-in for the face tracker program: in place of a camera, its capture source is a text file
# (first line "width height", then 66 lines "x y"). It sends that face to OpenSee over UDP, at the
# frame rate given, until it is ended. Packet, little-endian: int32 face id, float32 width and
# height, then 66 pairs of float32 x, y.
import argparse
import socket
import struct
import sys
import time

parser = argparse.ArgumentParser()
parser.add_argument("--ip", default="127.0.0.1")
parser.add_argument("--port", type=int, required=True)
parser.add_argument("--capture", required=True)
parser.add_argument("--fps", type=float, default=24)
args = parser.parse_args()

try:
    with open(args.capture) as f:
        rows = [line.split() for line in f if line.strip()]
    width, height = float(rows[0][0]), float(rows[0][1])
    points = [(float(r[0]), float(r[1])) for r in rows[1:]]
    if len(points) != 66:
        raise ValueError("%d points, not 66" % len(points))
except (OSError, ValueError, IndexError) as e:
    sys.exit("facetracker: cannot read %s: %s" % (args.capture, e))

packet = struct.pack("<iff", 0, width, height) + b"".join(struct.pack("<ff", x, y) for x, y in points)
sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
while True:
    sock.sendto(packet, (args.ip, args.port))
    time.sleep(1 / args.fps)
