// The host does Unity's part: it boots the scene's one object (FenvaNix.GameEntry, or a MonoBehaviour named on the
// command line), runs frames, takes typed or piped commands (finger, keys, waits) and prints the screen as text.
// It holds no game logic.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    const float BootSeconds = 3, AfterInput = 0.5f;
    const string Usage = @"usage: dotnet run --project host -- [line|pipe|tangram] [MonoBehaviour type, default FenvaNix.GameEntry]
The game runs 3 s at start; then time moves only by commands: each finger or key command is followed by 0.5 s.
Commands, one a line (end of input quits too):
  tap <name or a/b path>    tap the topmost active UI node (else world object) so named, at the point show gives it
  tap <x> <y>               tap at screen pixels (0 0 is bottom left; the screen is 720 x 1280)
  press <x> <y> | <name>    put the finger down (a name off the screen is refused)
  move <x> <y> | <name>     move the finger
  release                   lift the finger
  key <KeyCode>             press a key (Escape, Space, G, R)
  wait <seconds>            run frames for that long
  show                      print what the screen shows: UI nodes and world objects at their screen points, the last opened URL
  help                      this text
  quit";

    /// <summary>
    /// Roots also lists the root objects of this object's scene when its name differs from the
    /// active scene's, so lookups and show still reach the booted object.
    /// </summary>
    static GameObject _boot;

    static int Main(string[] args)
    {
        // Types are found by full name, then by short name, so GameEntry finds FenvaNix.GameEntry;
        // among types sharing a short name the first listed wins.
        var game = typeof(WEntry).Assembly;
        string typeName = args.Length > 1 ? args[1] : "FenvaNix.GameEntry";
        var type = game.GetType(typeName) ?? game.GetTypes().FirstOrDefault(t => t.Name == typeName);
        // The mode matches case-insensitively; a bad mode, a missing type or a type that is not a
        // MonoBehaviour prints the usage and exits with 1.
        if (!Enum.TryParse(args.Length > 0 ? args[0] : "line", true, out EGameType gameType) || type == null || !typeof(MonoBehaviour).IsAssignableFrom(type))
        {
            Console.Error.WriteLine(type == null ? "no type " + typeName + " in the game\n" + Usage : Usage);
            return 1;
        }
        FenvaNix.MyDefine.CurGameType = gameType;
        _boot = new GameObject(type.Name);
        _boot.AddComponent(type);
        Wait(BootSeconds);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "") continue;
            // Piped commands are echoed so the transcript shows each one before its output.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            int sp = line.IndexOf(' ');
            // Everything after the first space, trimmed, is the argument: "tap  a/b" gives tap and
            // a/b.
            string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            // Run gives false only for quit; ArgumentException and FormatException from bad input
            // print "? message" and the next line is read, while other exceptions end the program.
            try { if (!Run(cmd, rest)) break; }
            catch (ArgumentException e) { Console.WriteLine("? " + e.Message); }
            catch (FormatException e) { Console.WriteLine("? " + e.Message); }
        }
        return 0;
    }

    static bool Run(string cmd, string rest)
    {
        // Finger and key commands break out to the AfterInput wait; the other commands return at
        // once with no extra time.
        switch (cmd)
        {
            case "tap": StandIn.Tap(Point(rest)); break;
            case "press": StandIn.Press(Point(rest)); break;
            case "move": StandIn.Move(Point(rest)); break;
            case "release": StandIn.Release(); break;
            // Key names ignore case; an unknown one throws ArgumentException, which Main catches.
            case "key": StandIn.Key(Enum.Parse<KeyCode>(rest, true)); break;
            // Invariant culture, so 0.5 parses on any locale; an empty value throws
            // FormatException, and 0 or less runs no frames.
            case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); return true;
            case "show": Show(); return true;
            case "help": Console.WriteLine(Usage); return true;
            case "quit": return false;
            default: Console.WriteLine("? unknown command " + cmd + " (help lists them)"); return true;
        }
        Wait(AfterInput);
        return true;
    }

    // Frames at Unity's pace on the wall clock too: the loading panels time themselves by DateTime.Now.
    static void Wait(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // The 1e-4 slack keeps float rounding from costing one more frame when the sum falls a
        // hair short.
        for (float start = Time.unscaledTime; Time.unscaledTime - start < seconds - 1e-4f;)
        {
            StandIn.Frame();
            // Game time ahead of the clock in whole milliseconds: at 0.05 s of game time and 20 ms
            // elapsed, the loop sleeps 30 ms; when frames lag, nothing sleeps.
            int ahead = (int)((Time.unscaledTime - start) * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
    }

    // "x y" in screen pixels, or the screen point that show gives the topmost active UI node (else world object) named so or ending with the path a/b.
    static Vector2 Point(string rest)
    {
        var xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Two numbers are returned as pixels with no screen check; anything else, a single number
        // too, is looked up as a name.
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            return new Vector2(x, y);
        if (rest == "") throw new ArgumentException("a name or x y is needed");
        // A UI node from UIWorld.Find wins, placed through its own camera.
        Vector2? found = UIWorld.Find(rest) is UIWorld.Node n ? PointOf(n.tf, n.cam, UIWorld.Centre(n)) : null;
        if (found == null)
        {
            var names = rest.Split('/');
            var cam = WorldCamera();
            // Otherwise the first transform across the roots whose path matches and that has no
            // Canvas above it.
            var t = Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).FirstOrDefault(t => Named(t, names) && t.GetComponentInParent<Canvas>() == null);
            if (t == null) throw new ArgumentException("no active object " + rest);
            if (cam == null) throw new ArgumentException("no camera draws " + rest);
            found = PointOf(t, cam, ToScreen(t.position, cam));
        }
        var p = found.Value;
        // The bounds are inclusive: (720, 0) passes and (721, 0) is refused.
        if (p.x < 0 || p.x > Screen.width || p.y < 0 || p.y > Screen.height) throw new ArgumentException(rest + " at" + At(p) + " is off the screen");
        return p;
    }

    static bool Named(Transform t, string[] names)
    {
        int k = names.Length - 1;
        // Matches from the path's end upward: a/b needs t named b with a parent named a, ancestors
        // above are free, and a path longer than the chain fails.
        for (; k >= 0 && t != null && t.name == names[k]; t = t.parent) k--;
        return k < 0;
    }

    static IEnumerable<GameObject> Roots()
    {
        var active = SceneManager.GetActiveScene();
        var roots = active.GetRootGameObjects().ToList();
        if (_boot && _boot.scene.name != active.name) roots.AddRange(_boot.scene.GetRootGameObjects());
        return roots;
    }

    // The camera that draws the world: the newest enabled one that no canvas draws through (the level's own).
    static Camera WorldCamera()
    {
        var uiCameras = UIWorld.DrawOrder().Select(n => n.cam).ToList();
        return StandIn._behaviours.OfType<Camera>().LastOrDefault(c => c.isActiveAndEnabled && !uiCameras.Contains(c));
    }

    static Vector2 ToScreen(Vector3 world, Camera cam) => cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world);

    // A node that draws a mesh sits at its mesh's centre, any other at its own point.
    static Vector2 PointOf(Transform t, Camera cam, Vector2 point) => MeshCentre(t) is Vector3 m ? ToScreen(t.TransformPoint(m), cam) : point;

    static Vector3? MeshCentre(Transform t)
    {
        if (!(t.GetComponent<MeshFilter>() is MeshFilter mf) || mf.mesh.vertices.Length == 0) return null;
        var v = mf.mesh.vertices;
        // Centre of the vertex bounding box in local space: x from -1 to 3 gives 1; PointOf then
        // carries it to world and screen.
        return new Vector3(v.Max(p => p.x) + v.Min(p => p.x), v.Max(p => p.y) + v.Min(p => p.y), v.Max(p => p.z) + v.Min(p => p.z)) / 2;
    }

    /// <summary>
    /// Up to two decimals, trailing zeros dropped: 2 gives 2, 1.50 gives 1.5, 0.333 gives 0.33.
    /// </summary>
    static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
    /// <summary>
    /// Rounded to whole pixels: (359.6, 640.2) prints as (360, 640).
    /// </summary>
    static string At(Vector2 p) => " (" + F(Mathf.Round(p.x)) + ", " + F(Mathf.Round(p.y)) + ")";

    // What a node draws while enabled: its sprite, image or mesh with a colour that is not white, and its turn about z.
    static string Drawn(Transform t)
    {
        string s = "";
        if (t.GetComponent<SpriteRenderer>() is SpriteRenderer sr && sr.enabled) s += " [sprite" + (sr.sprite != null ? " " + sr.sprite.name : "") + Colour(sr.color) + "]";
        if (t.GetComponent<Image>() is Image img && img.enabled) s += " [image" + (img.sprite != null ? " " + img.sprite.name : "") + Colour(img.color) + "]";
        if (t.GetComponent<MeshRenderer>() is MeshRenderer mr && mr.enabled && MeshCentre(t) != null) s += " [mesh]";
        // Rounding comes before the modulo, so 359.7 becomes 360, then 0, and no angle is printed.
        float angle = Mathf.Round(t.rotation.eulerAngles.z) % 360;
        if (s != "" && angle != 0) s += " [angle " + F(angle) + "]";
        return s;
    }

    /// <summary>
    /// Opaque white prints nothing; (1, 0, 0, 0.5) prints colour 1 0 0 alpha 0.5.
    /// </summary>
    static string Colour(Color c) => c.r == 1 && c.g == 1 && c.b == 1 && c.a == 1 ? "" : " colour " + string.Join(" ", new[] { c.r, c.g, c.b }.Select(F)) + (c.a < 1 ? " alpha " + F(c.a) : "");

    static void Show()
    {
        Console.WriteLine("-- " + F(Time.unscaledTime) + " s, scene " + SceneManager.GetActiveScene().name);
        // the UI in draw order, each node indented under the nearest shown one above it
        var depth = new Dictionary<Transform, int>();
        foreach (var n in UIWorld.DrawOrder())
        {
            var t = n.tf;
            int d = 0;
            // One level deeper than the nearest printed ancestor; with none, the failed
            // TryGetValue leaves d at 0, which needs DrawOrder to list parents before children.
            for (var p = t.parent; p != null; p = p.parent) if (depth.TryGetValue(p, out d)) { d++; break; }
            bool canvas = d == 0 && t.GetComponent<Canvas>() != null, panel = t.parent != null && t.parent.GetComponent<Canvas>() is Canvas c && c.isRootCanvas;
            string s = Drawn(t);
            if (t.GetComponent<Text>() is Text text && text.enabled) s += " \"" + (text.text ?? "").Replace("\n", "\\n") + "\"";
            if (t.GetComponent<Selectable>() is Selectable sel && sel.enabled)
            {
                s += sel is Toggle tg ? " [toggle " + (tg.isOn ? "on" : "off") : sel is Slider sl ? " [slider " + F(sl.value) : " [" + (sel is Button ? "button" : sel.GetType().Name);
                // A control that is not interactable, or whose node's blocks flag is false, is
                // marked not tappable.
                s += sel.IsInteractable() && n.blocks ? "]" : ", not tappable]";
            }
            if (t.GetComponent<Collider2D>() is Collider2D col && col.enabled) s += " [" + col.GetType().Name + " scale " + F(t.localScale.x) + "]";
            if (panel && t.GetComponent<CanvasGroup>() is CanvasGroup group && group.enabled && group.alpha < 1) s += " [alpha " + F(group.alpha) + "]";
            // Skipped nodes get no depth entry, so their children indent under the nearest printed
            // ancestor.
            if (!canvas && !panel && s == "") continue;
            depth[t] = d;
            Console.WriteLine(new string(' ', 2 * d) + (canvas ? "canvas " : panel ? "panel " : "") + t.name + At(PointOf(t, n.cam, UIWorld.Centre(n))) + s);
        }
        var cam = WorldCamera();
        Console.WriteLine(cam == null ? "world (no camera)" : "world (camera " + cam.name + ")");
        if (cam != null) foreach (var root in Roots()) foreach (var line in ShowWorld(root.transform, 1, cam)) Console.WriteLine(line);
        if (StandIn.lastOpenedURL != null) Console.WriteLine("url " + StandIn.lastOpenedURL);
    }

    // World objects (outside canvases) that draw something or hold a 2D collider, under the roots that hold them.
    static List<string> ShowWorld(Transform t, int depth, Camera cam)
    {
        var lines = new List<string>();
        // An inactive object or a canvas is dropped with all beneath it; canvases were listed
        // above.
        if (!t.gameObject.activeInHierarchy || t.GetComponent<Canvas>() != null) return lines;
        string s = Drawn(t) + (t.GetComponent<Collider2D>() is Collider2D col && col.enabled ? " [" + col.GetType().Name + "]" : "");
        // an object made of sprites (a board cell) is listed whether or not they draw now
        bool listed = s != "" || t.Cast<Transform>().Any(c => c.GetComponent<Renderer>() != null);
        // Children of a listed node or a root go one level deeper; under an unlisted inner node
        // they keep its depth, so bare grouping objects add no indent.
        foreach (Transform child in t) lines.AddRange(ShowWorld(child, listed || depth == 1 ? depth + 1 : depth, cam));
        // A root prints when anything under it does; inserting at 0 puts each node above its
        // children.
        if (listed || (depth == 1 && lines.Count > 0))
            lines.Insert(0, new string(' ', 2 * depth) + t.name + At(PointOf(t, cam, ToScreen(t.position, cam))) + s);
        return lines;
    }
}
