#!/usr/bin/env python3
# Writes the Pipe sheets pipe_level and pipe_map (5 packs of 50 levels; key 10001 is the guide level).
# Directions 0 E, 1 N (up, grid y-1), 2 W, 3 S; rotZ r*90 turns arms by r counter-clockwise; a tap is -90.
# Each level is checked: rotTip connects every sink to its colour, the start leaves a sink unreached.
import json, random, os
ARMS = {'i': {0}, 'e': {0}, 'l': {0, 2}, 'c': {0, 1}, 't': {0, 1, 2}}
STEP = [(1, 0), (0, -1), (-1, 0), (0, 1)]
RED, YEL, BLU = (1, 0, 0), (0, 1, 0), (0, 0, 1)

def arms(t, r): return {(a + r) % 4 for a in ARMS[t]}
def dir_to(a, b): return STEP.index((b[0] - a[0], b[1] - a[1]))

def shape(need):  # piece type and a rotation giving exactly the arms needed
    for t in 'ielct':
        for r in range(4):
            if arms(t, r) == need: return t, r

def colours(cells, rot):  # cell -> colour reaching it ('' none), sources mixing where they meet
    def links(p):
        for d in arms(cells[p][0], rot[p]):
            q = (p[0] + STEP[d][0], p[1] + STEP[d][1])
            if q in cells and (d + 2) % 4 in arms(cells[q][0], rot[q]): yield q
    seen, out = set(), {}
    for p in cells:
        if p in seen: continue
        comp, todo = {p}, [p]
        while todo:
            for q in links(todo.pop()):
                if q not in comp: comp.add(q); todo.append(q)
        seen |= comp
        src = {cells[q][1] for q in comp if cells[q][0] == 'i'}
        mix = tuple(min(1, sum(c[k] for c in src)) for k in range(3)) if src else ''
        for q in comp: out[q] = mix
    return out

def wins(cells, rot):
    got = colours(cells, rot)
    return all(got[p] == c for p, (t, c) in cells.items() if t == 'e')

def unreached(cells, rot):
    got = colours(cells, rot)
    return any(got[p] == '' for p, (t, c) in cells.items() if t == 'e')

def walk(n, start, length, used):
    path = [start]
    while len(path) < length:
        x, y = path[-1]
        nxt = [(x + dx, y + dy) for dx, dy in STEP if 0 <= x + dx < n and 0 <= y + dy < n and (x + dx, y + dy) not in used and (x + dx, y + dy) not in path]
        if not nxt: return None
        path.append(random.choice(nxt))
    return path

def place(cells, sol, path, colour):  # path cells in flow order, a source to a sink
    for k, p in enumerate(path):
        need = set()
        if k: need.add(dir_to(p, path[k - 1]))
        if k < len(path) - 1: need.add(dir_to(p, path[k + 1]))
        t, r = shape(need)
        cells[p] = ('e' if k == len(path) - 1 else 'i' if k == 0 else t, colour)
        sol[p] = r

def level(n, plan):
    while True:
        cells, sol, used = {}, {}, set()
        for kind in plan:
            if kind == 'mix':
                t = (random.randrange(n), random.randrange(n))
                legs = [walk(n, t, random.randint(3, 4), used | {t}) for _ in range(3)]
                if None in legs or len({q for l in legs for q in l[1:]}) < sum(len(l) - 1 for l in legs): break
                a, b = random.sample([RED, YEL, BLU], 2)
                place(cells, sol, legs[0][::-1], a)
                place(cells, sol, legs[1][::-1], b)
                place(cells, sol, legs[2], tuple(x + y for x, y in zip(a, b)))
                cells[t] = ('t', (1, 1, 1))
                sol[t] = shape({dir_to(t, l[1]) for l in legs})[1]
                used |= {q for l in legs for q in l}
            else:
                p = (random.randrange(n), random.randrange(n))
                p = p not in used and walk(n, p, kind, used)
                if not p: break
                place(cells, sol, p, random.choice([RED, YEL, BLU]))
                used |= set(p)
        else:
            normals = [p for p in cells if cells[p][0] not in 'ie']
            if len(normals) < 4 or not wins(cells, sol): continue
            for _ in range(20):
                start = dict(sol)
                for p in normals:
                    if random.random() < 0.85: start[p] = random.choice([r for r in range(4) if arms(cells[p][0], r) != arms(cells[p][0], sol[p])])
                if unreached(cells, start): return cells, sol, start

def rows(key, cells, sol, start):
    out = []
    for p in sorted(cells, key=lambda p: (p[1], p[0])):
        t, c = cells[p]
        r = {'key': len(ROWS) + len(out) + 1, 'level': key, 'type': t, 'pos': {k: v for k, v in zip('xy', p) if v}}
        if start[p]: r['rotZ'] = start[p] * 90
        if t not in 'ie' and sol[p]: r['rotTip'] = sol[p] * 90
        if t in 'ie': r['color'] = {k: v for k, v in zip('xyz', c) if v}
        out.append(r)
    return out

random.seed(9)
LEVELS, ROWS = [], []
guide, gsol = {}, {}
place(guide, gsol, [(0, 1), (1, 1), (2, 1), (2, 2), (3, 2), (3, 3)], RED)
gstart = {p: r if guide[p][0] in 'ie' else (r + 1) % 4 for p, r in gsol.items()}
for d in range(1, 6):
    for lv in range(1, 51):
        key = 10000 + (d - 1) * 50 + lv
        n = [4, 4, 5, 5, 6][d - 1]
        if key == 10001: cells, sol, start = guide, gsol, gstart
        else:
            plan = [[6], [random.randint(6, 7)], ['mix'] if lv % 5 == 0 else [random.randint(7, 8)],
                    ['mix'] if lv % 5 == 0 else [random.randint(8, 9)], ['mix'] if lv % 4 == 0 else [5, 5]][d - 1]
            cells, sol, start = level(n, plan)
        assert wins(cells, sol) and not wins(cells, start) and unreached(cells, start)
        LEVELS.append({'key': key, 'difficulty': d, 'level': lv, 'index': lv, 'exp': d + 2, 'mapWidth': n, 'mapLength': n})
        ROWS += rows(key, cells, sol, start)

here = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'StreamingAssets/android/bundle_resources/assets/wxlsxassets/')
def sheet(name, kind, data):
    with open(here + name + '.asset.bundle', 'w') as f:
        f.write('{"type":"%s","name":"%s","_rows":[\n' % (kind, name) + ',\n'.join(json.dumps(r, separators=(',', ':')) for r in data) + '\n]}\n')
sheet('pipe_level', 'Pipe_levelSheetData', LEVELS)
sheet('pipe_map', 'Pipe_mapSheetData', ROWS)
