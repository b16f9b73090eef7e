#!/usr/bin/env python3
# Writes the Tangram level sheets: 5 packs of 100 levels, each a square cut by one of a few patterns,
# placed and coloured anew per level. Run from anywhere, then bash Assets/make_manifest.sh.
import json, os

root = os.path.join(os.path.dirname(os.path.abspath(__file__)), "StreamingAssets/android/bundle_resources/assets")
TRI, QUAD = [0, 1, 2], [0, 1, 2, 0, 2, 3]

# pieces as (points from the piece's own origin, its origin in the figure), square of side s
def patterns(s):
    h = s // 2
    return [
        [([(0, 0), (h, 0), (h, s), (0, s)], (0, 0)), ([(0, 0), (h, 0), (h, s), (0, s)], (h, 0))],
        [([(0, 0), (s, 0), (0, s)], (0, 0)), ([(s, 0), (s, s), (0, s)], (0, 0))],
        [([(0, 0), (s, 0), (s, s)], (0, 0)), ([(0, 0), (s, s), (0, s)], (0, 0))],
        [([(0, 0), (s, 0), (h, h)], (0, 0)), ([(0, 0), (s, h), (0, h)], (0, h)), ([(0, 0), (h, h), (0, s)], (0, 0)), ([(0, h), (h, 0), (h, s)], (h, 0))],
    ]

def sheet(type_, name, rows):
    with open(os.path.join(root, "wxlsxassets", name + ".asset.bundle"), "w") as f:
        f.write('{"type":"%s","name":"%s","_rows":[\n' % (type_, name))
        f.write(",\n".join(json.dumps(r, separators=(",", ":")) for r in rows))
        f.write("\n]}\n")

levels, pieces = [], []
for diff in range(1, 6):
    for index in range(1, 101):
        key = diff * 100 - 100 + index
        levels.append({"key": key, "difficulty": diff, "index": index, "exp": 4 + diff})
        n = key * 7 + 7000
        s = 240 + n % 5 * 30
        ox, oy = n % 11 * (600 - s) // 10, n % 13 * (600 - s) // 12
        pat = patterns(s)[0 if index % 10 == 1 else 3 if index % 50 == 0 else 1 + index % 2]
        for i, (pts, at) in enumerate(pat):
            # a field left out reads 0 (stripe 0 is the plain texture)
            row = {"key": len(pieces) + 1, "level_index": key, "color_index": (n + i) % 6, "stripe_index": index % 10 // 9 * (i + 1),
                   "correct_coordinates": {"x": ox + at[0], "y": oy + at[1]},
                   "jigsaw_coordinates": [{"list": list(p)} for p in pts + pts[:1]], "render_information": QUAD if len(pts) == 4 else TRI}
            pieces.append({k: v for k, v in row.items() if v not in (0, {"x": 0, "y": 0})})

sheet("Colorfill_levelSheetData", "colorfill_level", levels)
sheet("ColorfillSheetData", "colorfill", pieces)
sheet("TangramTextureSheetData", "tangramtexture",
      [{"key": t, "texId": t, "resPath": "bundle_resources/assets/w2dtextures/tangram_tex_%d.png.bundle" % t} for t in (0, 1, 2, 99)])
sheet("TangramColorSheetData", "tangramcolor",
      [{"key": c, "colorId": c, "colorValue": {"x": r, "y": g, "z": b}} for c, (r, g, b) in
       enumerate([(1, .4, .4), (1, .8, .2), (.4, .8, .4), (.3, .6, 1), (.7, .4, .9), (1, .6, .8)])])
os.makedirs(os.path.join(root, "w2dtextures"), exist_ok=True)
for t in (0, 1, 2, 99):
    with open(os.path.join(root, "w2dtextures", "tangram_tex_%d.png.bundle" % t), "w") as f:
        f.write('{"type":"Texture2D","name":"tangram_tex_%d"}\n' % t)
