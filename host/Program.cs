// The host does Unity's part: it boots the scene's one object (FenvaNix.GameEntry, or a MonoBehaviour named on the
// command line), runs frames, takes typed or piped commands (finger, keys, waits) and prints the screen as text.
// It holds no game logic.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    const float BootSeconds = 3, AfterInput = 0.5f;
    const string Usage = @"usage: dotnet run --project host -- [line|pipe|tangram] [MonoBehaviour type, default FenvaNix.GameEntry]
The game runs 3 s at start; then time moves only by commands: each finger or key command is followed by 0.5 s.
Commands, one a line (end of input quits too):
  tap <name or a/b path>    tap the centre of the active UI node (else world object) so named
  tap <x> <y>               tap at screen pixels (0 0 is bottom left; the screen is 720 x 1280)
  press <x> <y> | <name>    put the finger down
  move <x> <y> | <name>     move the finger
  release                   lift the finger
  key <KeyCode>             press a key (Escape, Space, G, R)
  wait <seconds>            run frames for that long
  show                      print the active UI, the world objects and the last opened URL
  help                      this text
  quit";

    static GameObject _boot;

    static int Main(string[] args)
    {
        var game = typeof(WEntry).Assembly;
        string typeName = args.Length > 1 ? args[1] : "FenvaNix.GameEntry";
        var type = game.GetType(typeName) ?? game.GetTypes().FirstOrDefault(t => t.Name == typeName);
        if (!Enum.TryParse(args.Length > 0 ? args[0] : "line", true, out EGameType gameType) || type == null || !typeof(MonoBehaviour).IsAssignableFrom(type))
        {
            Console.Error.WriteLine(type == null ? "no type " + typeName + " in the game\n" + Usage : Usage);
            return 1;
        }
        var member = game.GetType("FenvaNix.MyDefine")?.GetMember("CurGameType").FirstOrDefault();
        if (member is FieldInfo f) f.SetValue(null, gameType); else (member as PropertyInfo)?.SetValue(null, gameType);
        _boot = new GameObject(type.Name);
        _boot.AddComponent(type);
        Wait(BootSeconds);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "") continue;
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try { if (!Run(cmd, rest)) break; }
            catch (ArgumentException e) { Console.WriteLine("? " + e.Message); }
            catch (FormatException e) { Console.WriteLine("? " + e.Message); }
        }
        return 0;
    }

    static bool Run(string cmd, string rest)
    {
        switch (cmd)
        {
            case "tap": StandIn.Tap(Point(rest)); break;
            case "press": StandIn.Press(Point(rest)); break;
            case "move": StandIn.Move(Point(rest)); break;
            case "release": StandIn.Release(); break;
            case "key": StandIn.Key(Enum.Parse<KeyCode>(rest, true)); break;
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
        for (float start = Time.unscaledTime; Time.unscaledTime - start < seconds - 1e-4f;)
        {
            StandIn.Frame();
            int ahead = (int)((Time.unscaledTime - start) * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
    }

    // "x y" in screen pixels, or the screen point of the topmost active UI node (else world object) named so or ending with the path a/b.
    static Vector2 Point(string rest)
    {
        var xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            return new Vector2(x, y);
        if (rest == "") throw new ArgumentException("a name or x y is needed");
        var names = rest.Split('/');
        Vector2? found = null;
        foreach (var c in RootCanvases())
            foreach (var rt in c.GetComponentsInChildren<RectTransform>())
                if (Named(rt, names)) found = ToScreen(rt.TransformPoint(rt.rect.center), Cam(c));
        if (found != null) return found.Value;
        var cam = MainCamera();
        foreach (var root in Roots())
            foreach (var t in root.GetComponentsInChildren<Transform>())
                if (Named(t, names) && t.GetComponentInParent<Canvas>() == null) return ToScreen(t.position, cam);
        throw new ArgumentException("no active object " + rest);
    }

    static bool Named(Transform t, string[] names)
    {
        int k = names.Length - 1;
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

    // Root canvases in draw order: by sortingOrder, overlay ones above the others.
    static IEnumerable<Canvas> RootCanvases() => Roots().SelectMany(r => r.GetComponentsInChildren<Canvas>())
        .Where(c => c.isActiveAndEnabled && (c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null))
        .OrderBy(c => c.renderMode == RenderMode.ScreenSpaceOverlay).ThenBy(c => c.sortingOrder).ToList();

    static Camera Cam(Canvas c) => c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;

    // What Camera.main is: the first enabled camera tagged MainCamera.
    static Camera MainCamera() => Roots().SelectMany(r => r.GetComponentsInChildren<Camera>()).FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

    static Vector2 ToScreen(Vector3 world, Camera cam) => cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world);

    static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
    static string At(Vector2 p) => " (" + F(Mathf.Round(p.x)) + ", " + F(Mathf.Round(p.y)) + ")";

    static void Show()
    {
        Console.WriteLine("-- " + F(Time.unscaledTime) + " s, scene " + SceneManager.GetActiveScene().name);
        foreach (var c in RootCanvases())
        {
            Console.WriteLine("canvas " + c.name);
            foreach (Transform panel in c.transform) ShowUI(panel, 1, true, true);
        }
        var cam = MainCamera();
        Console.WriteLine(cam == null ? "world (no main camera: world x, y)" : "world (camera " + cam.name + ")");
        foreach (var root in Roots()) ShowWorld(root.transform, 1, cam);
        if (StandIn.lastOpenedURL != null) Console.WriteLine("url " + StandIn.lastOpenedURL);
    }

    // A UI node is shown if it is a panel (a canvas's child) or carries something; blocks: no CanvasGroup above stops ray casts.
    static void ShowUI(Transform t, int depth, bool panel, bool blocks)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var group = t.GetComponent<CanvasGroup>();
        if (group != null && group.enabled) blocks = (blocks || group.ignoreParentGroups) && group.blocksRaycasts;
        string s = "";
        if (t.GetComponent<Text>() is Text text && text.enabled) s += " \"" + (text.text ?? "").Replace("\n", "\\n") + "\"";
        if (t.GetComponent<Selectable>() is Selectable sel && sel.enabled)
        {
            s += sel is Toggle tg ? " [toggle " + (tg.isOn ? "on" : "off") : sel is Slider sl ? " [slider " + F(sl.value) : " [" + (sel is Button ? "button" : sel.GetType().Name);
            s += sel.IsInteractable() && blocks ? "]" : ", not tappable]";
        }
        if (t.GetComponent<Image>() is Image img && img.enabled && img.sprite != null) s += " [image " + img.sprite.name + "]";
        if (t.GetComponent<Collider2D>() is Collider2D col && col.enabled)
            s += " [" + col.GetType().Name + At(ToScreen(t.position, Cam(t.GetComponentInParent<Canvas>()))) + " scale " + F(t.localScale.x) + "]";
        if (panel && group != null && group.alpha < 1) s += " [alpha " + F(group.alpha) + "]";
        if (panel || s != "") Console.WriteLine(new string(' ', 2 * depth++) + (panel ? "panel " : "") + t.name + s);
        foreach (Transform child in t) ShowUI(child, depth, false, blocks);
    }

    // World objects (outside canvases): the roots, and objects with a sprite or a 2D collider, at their screen points.
    static void ShowWorld(Transform t, int depth, Camera cam)
    {
        if (!t.gameObject.activeInHierarchy || t.GetComponent<Canvas>() != null) return;
        var sr = t.GetComponent<SpriteRenderer>();
        var col = t.GetComponent<Collider2D>();
        if (depth == 1 || sr != null || col != null)
            Console.WriteLine(new string(' ', 2 * depth++) + t.name + At(ToScreen(t.position, cam)) + (sr != null && sr.sprite != null ? " [sprite " + sr.sprite.name + "]" : "") + (col != null ? " [" + col.GetType().Name + "]" : ""));
        foreach (Transform child in t) ShowWorld(child, depth, cam);
    }
}
