#!/usr/bin/env python3
# Makes data/BASE.PCK from the files under data/DATA (packed as DATA\..., upper case) and the
# binary files written here: the mission's two-sector map and the graphics libraries.
# Pack (CGestorPack.InitUnityPackFile, little-endian): int32 count, count x (char[64] name,
# int32 size, int32 offset), then the data. Run: python3 data/pack.py
import os, struct

root = os.path.dirname(os.path.abspath(__file__))
files = {}
for dirpath, _, names in os.walk(os.path.join(root, 'DATA')):
    for n in names:
        p = os.path.join(dirpath, n)
        files[os.path.relpath(p, root).replace(os.sep, '\\').upper()] = open(p, 'rb').read()

# Sector file (CCargadorMundoSectores.CargaMundoSectoresBin / CargaMapaBin): uint version (0: no
# hash), uint maps (1), uint zones, char[32] per zone name, char[32] map name, uint vertices, walls,
# sectors, overlaid; vertices (float x, y); walls (uint start, end, sector, int other sector, uint
# flags); sectors (uint walls, terrain, flags (1 walkable | 4 horizontal), float plane[3], move[2],
# uint zones[4] (bit n: map zone n), float bbox[2][3], then uint wall indices). A flat walkable
# SIZE x SIZE square cut at x = WEST into two sectors; the west one is the map zone META (TU01's goal);
# the campaign's other missions, MI02 and MI03, have the same map.
SIZE, WEST = 2000.0, 700.0
sec = struct.pack('<3I', 0, 1, 1) + b'META'.ljust(32, b'\0') + b'ESC0'.ljust(32, b'\0') + struct.pack('<4I', 6, 8, 2, 0)
sec += struct.pack('<12f', 0, 0, WEST, 0, WEST, SIZE, 0, SIZE, SIZE, 0, SIZE, SIZE)
walls = [(0, 1, 0, -1), (1, 2, 0, 1), (2, 3, 0, -1), (3, 0, 0, -1), (1, 4, 1, -1), (4, 5, 1, -1), (5, 2, 1, -1), (2, 1, 1, 0)]
sec += b''.join(struct.pack('<3IiI', *w, 0) for w in walls)
sec += struct.pack('<3I5f4I6f4I', 4, 0, 0x1 | 0x4, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, WEST, SIZE, 0, 0, 1, 2, 3)
sec += struct.pack('<3I5f4I6f4I', 4, 0, 0x1 | 0x4, 0, 0, 0, 0, 0, 0, 0, 0, 0, WEST, 0, 0, SIZE, SIZE, 0, 4, 5, 6, 7)
for mission in ('TU01', 'MI02', 'MI03'):
    files['DATA\\MISIONES\\' + mission + '\\ESC0.SEC'] = sec

# Graphics libraries (CGraphicsResourceLoader.Init / GetBitmapInfo): uint id, version (100),
# bitmaps, palettes, bitmap entry size (64), palette entry size (44); per bitmap char[32] name,
# uint offset, size, int palette, uint flags (0 raw), uint width, height, int hot x, hot y.
def grl(*names):
    g = struct.pack('<6I', 0, 100, len(names), 0, 64, 44)
    return g + b''.join(n.encode().ljust(32, b'\0') + struct.pack('<IIiIIIii', 0, 0, 0, 0, 16, 16, 0, 0) for n in names)
files['DATA\\INTERFAZ\\TESTIGO.GRL'] = grl()
files['DATA\\INTERFAZ\\CURMUNDO.GRL'] = grl()
files['DATA\\INTERFAZ\\INFOPRISMATICOS.GRL'] = grl('FondoInfoPrismaticos', 'BarraVidaInfoPrismaticos')
files['DATA\\ANIMS\\GRL\\SILUETAVOID.GRL'] = grl('SiluetaVoid')

names = sorted(files)
out = struct.pack('<i', len(names))
offset = 4 + 72 * len(names)
for n in names:
    out += n.encode().ljust(64, b'\0') + struct.pack('<ii', len(files[n]), offset)
    offset += len(files[n])
out += b''.join(files[n] for n in names)
open(os.path.join(root, 'BASE.PCK'), 'wb').write(out)
