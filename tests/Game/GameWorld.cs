using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;

// The real start, as the host runs it: GameEntry on the boot scene's one object, in the chosen flavour.
public static class Game
{
    public static UIManager UI => WEntry.instance.GetManager<UIManager>();

    // A fresh world (own PlayerPrefs folder and StreamingAssets copy, if given), then frames until the home screen is open.
    public static GameEntry Start(EGameType type, string persistentDir = null, string streamingAssets = null, bool toHome = true)
    {
        // With no folder, a fresh one; otherwise the given folder, and a null streamingAssets
        // means the project's own, as in World.Reset.
        if (persistentDir == null) World.Reset();
        else { StandIn.streamingAssetsPath = streamingAssets; StandIn.Reset(persistentDir); }
        MyDefine.CurGameType = type;
        // Statics are cleared before GameEntry is added, so the start reads nothing left from the
        // last one.
        FreshProcess();
        var entry = new GameObject("GameEntry").AddComponent<GameEntry>();
        // Up to 30 s, longer than the default, for the full start to reach home.
        if (toHome) World.Until(() => UI != null && UI.GetPanel<HomePanel>().isOpened, 30);
        return entry;
    }

    // Each start is a new process: the game's static state of the last one goes.
    static void FreshProcess()
    {
        // The singleton's private static field is nulled, so the next Instance is a new
        // PlayerInfoData; the field name has to match.
        typeof(Singleton<PlayerInfoData>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DifficultyPanel.Key2BigLevelDict = null;
        // The level lists are cleared in place rather than replaced.
        foreach (string f in new[] { "_normal_diff2levelDataListDict", "_hex_diff2levelDataListDict" })
            ((System.Collections.IDictionary)typeof(LineGamingScene).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }

    // A fresh folder holding a player past the first-play guides (they hold the home buttons), today's wheel spun.
    public static string Returning()
    {
        string dir = World.Reset();
        FreshProcess();
        // Set after FreshProcess, on the new PlayerInfoData of this folder.
        Singleton<PlayerInfoData>.Instance.IsFirstPlay = false;
        // A spin time of tomorrow keeps the wheel from showing at start.
        Singleton<PlayerInfoData>.Instance.NextEnableSpinTime = System.DateTime.Today.AddDays(1);
        return dir;
    }

    // A returning player of the flavour (prefs set before the start reads them), once the home buttons have popped in.
    public static string StartReturning(EGameType type, Action prefs = null)
    {
        string dir = Returning();
        // Runs after Returning's defaults and before Start, so it can override them.
        prefs?.Invoke();
        Start(type, dir);
        StandIn.Wait(1);
        return dir;
    }

    // Taps a UI node by name or a/b path and lets the game run half a second, as the host does.
    public static void Tap(string node)
    {
        StandIn.TapNode(node);
        StandIn.Wait(0.5f);
    }

    // A tap, then time for the screens it opens to slide in (rows, popups and the home buttons are animated).
    public static void TapAndWait(string node)
    {
        Tap(node);
        StandIn.Wait(1);
    }

    public static T Panel<T>() where T : WPanel => UI.GetPanel<T>();

    public static Transform Node(WPanel panel, string path) => panel.panelHierarchy.FindNode(path);
    public static T Node<T>(WPanel panel, string path) where T : Component => Node(panel, path).GetComponent<T>();
    public static string TextOf(WPanel panel, string path) => Node<Text>(panel, path).text;

    // The screen point at the centre of a UI node, as the finger would touch it.
    public static Vector2 ScreenPoint(RectTransform rt) => rt.GetComponentInParent<Canvas>().worldCamera.WorldToScreenPoint(rt.TransformPoint(rt.rect.center));

    public static bool Playing(string clip) =>
        WEntry.instance.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);

    // "title passed/levels average-time" of each medal row shown
    public static List<string> MedalRows() => Node(Panel<MedalPanel>(), "Scroll View/Viewport/Content").Cast<Transform>()
        .Where(r => r.gameObject.activeSelf)
        .Select(r => r.Find("Text_level").GetComponent<Text>().text + " " + r.Find("Image_level_bg/Text_level_rate").GetComponent<Text>().text
            + " " + r.Find("Image_time_bg/Text_time_rate").GetComponent<Text>().text).ToList();

    static LineGamingScene LineScene => WEntry.instance.GetLogic<LineGamingScene>();
    // Line: the screen point of a cell.
    public static Vector2 At(int cell) => LineScene.gamingCamera.camera.WorldToScreenPoint(LineScene.GetCell(cell).transform.position);

    // Line: the finger down on the first cell, over the others, up.
    public static void Draw(params int[] cells)
    {
        // A frame after each press, move and release, so the game sees every touch step on its own
        // frame.
        StandIn.Press(At(cells[0]));
        StandIn.Frame();
        foreach (int cell in cells.Skip(1))
        {
            StandIn.Move(At(cell));
            StandIn.Frame();
        }
        StandIn.Release();
        StandIn.Frame();
    }

    public static void DrawSolution()
    {
        // Each solution line is drawn as one stroke, cell by cell.
        foreach (var line in LineScene.currentLevelRowData.lines) Draw(line.list.ToArray());
    }

    // Line: frames until the result shows and NEXT can be tapped.
    public static void WaitForResult()
    {
        var panel = Panel<LineGamingPanel>();
        // NEXT must also have finished scaling to full size, else a tap may miss it.
        World.Until(() => Node(panel, "balance_parent").gameObject.activeSelf && Node<Button>(panel, "Button_next").interactable && Node(panel, "Button_next").localScale == Vector3.one);
    }
}
