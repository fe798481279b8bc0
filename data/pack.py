#!/usr/bin/env python3
# Makes data/BASE.PCK from the files under data/DATA (packed as DATA\..., upper case) and the
# binary files written here: the mission's two-sector map and the graphics libraries.
# Pack (CGestorPack.InitUnityPackFile, little-endian): int32 count, count x (char[64] name,
# int32 size, int32 offset), then the data. Run: python3 data/pack.py
import math, os, struct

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
# the campaign's other missions, PA and TU02, have the same map.
SIZE, WEST = 2000.0, 700.0
sec = struct.pack('<3I', 0, 1, 1) + b'META'.ljust(32, b'\0') + b'ESC0'.ljust(32, b'\0') + struct.pack('<4I', 6, 8, 2, 0)
sec += struct.pack('<12f', 0, 0, WEST, 0, WEST, SIZE, 0, SIZE, SIZE, 0, SIZE, SIZE)
walls = [(0, 1, 0, -1), (1, 2, 0, 1), (2, 3, 0, -1), (3, 0, 0, -1), (1, 4, 1, -1), (4, 5, 1, -1), (5, 2, 1, -1), (2, 1, 1, 0)]
sec += b''.join(struct.pack('<3IiI', *w, 0) for w in walls)
sec += struct.pack('<3I5f4I6f4I', 4, 0, 0x1 | 0x4, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, WEST, SIZE, 0, 0, 1, 2, 3)
sec += struct.pack('<3I5f4I6f4I', 4, 0, 0x1 | 0x4, 0, 0, 0, 0, 0, 0, 0, 0, 0, WEST, 0, 0, SIZE, SIZE, 0, 4, 5, 6, 7)
for mission in ('TU01', 'PA', 'TU02'):
    files['DATA\\MISIONES\\' + mission + '\\ESC0.SEC'] = sec

# TU02's scenario EXTERIOR is a 2D exterior: its scenario file (CEscenarioVisualLoader, version 0):
# uint version, cameras, volumes, links, bitmap masks, polygon masks; int offsets of cameras,
# volumes, links, backgrounds, bitmaps, polygons, volume data; per camera (the zenith one first)
# float pivot x, y, turn, incline, uint links, int links' offset and size, background's offset and
# size, masks' offset and size, polygons' offset and size; then the one background header (uint
# width, height, palettes, data length) the cameras share. No volumes, links or masks.
CAMS, B = [(0, 90)] + [(90 * i, 40) for i in range(4)], 2048
fondos = 4 + 5 * 4 + 7 * 4 + 52 * len(CAMS)
esc = struct.pack('<6I', 0, len(CAMS), 0, 0, 0, 0) + struct.pack('<7i', 52, fondos, fondos, fondos, fondos + 16, fondos + 16, fondos + 16)
# A camera's pivot puts the map in its background (CTransformacionMundo: map x = cos(turn) x + sin(turn) y
# + pivot x, map y = sin(turn) sin(incline) x - cos(turn) sin(incline) y + pivot y).
def pivot(g, i):
    g, i = math.radians(g), math.radians(i)
    corners = [(x, y) for x in (0, SIZE) for y in (0, SIZE)]
    return (-min(math.cos(g) * x + math.sin(g) * y for x, y in corners),
            -min(math.sin(g) * math.sin(i) * x - math.cos(g) * math.sin(i) * y for x, y in corners))
esc += b''.join(struct.pack('<4fI8i', *pivot(g, i), g, i, 0, 0, 0, 0, 16, 0, 0, 0, 0) for g, i in CAMS)
esc += struct.pack('<4I', B, B, 0, 0)
# Its dynamic-load file, the background's blocks (CGestorCargaDin_Fichero_Thread.InitEscenarioCargaDin,
# version 65536): the id EDCF, version, scenes (1); the scene's char[32] name and offset; the
# palettes (256 + 32 + 32 bytes); at the offset uint views (5), zooms (1), a bitmap's offset for
# each view; the one blank bitmap the views share: uint zoom, width, height, blocks, and a ushort
# block index for each 64-pixel block.
y64 = struct.pack('<3I', 0x45444346, 65536, 1) + b'ESC0'.ljust(32, b'\0') + struct.pack('<I', 368) + bytes(320)
y64 += struct.pack('<2I', len(CAMS), 1) + struct.pack('<I', 368 + 8 + 4 * len(CAMS)) * len(CAMS)
y64 += struct.pack('<4I', 0, B, B, (B // 64) ** 2) + bytes(2 * (B // 64) ** 2)
files['DATA\\MISIONES\\TU02\\ESC0.ESC'], files['DATA\\MISIONES\\TU02\\ESC0.Y64'] = esc, y64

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
