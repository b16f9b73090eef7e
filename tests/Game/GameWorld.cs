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
        if (persistentDir == null) World.Reset();
        else { StandIn.streamingAssetsPath = streamingAssets; StandIn.Reset(persistentDir); }
        MyDefine.CurGameType = type;
        FreshProcess();
        var entry = new GameObject("GameEntry").AddComponent<GameEntry>();
        if (toHome) World.Until(() => UI != null && UI.GetPanel<HomePanel>().isOpened, 30);
        return entry;
    }

    // Each start is a new process: the game's static state of the last one goes.
    static void FreshProcess()
    {
        typeof(Singleton<PlayerInfoData>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DifficultyPanel.Key2BigLevelDict = null;
    }

    // A fresh folder holding a player past the first-play guides (they hold the home buttons), today's wheel spun.
    public static string Returning()
    {
        string dir = World.Reset();
        FreshProcess();
        Singleton<PlayerInfoData>.Instance.IsFirstPlay = false;
        Singleton<PlayerInfoData>.Instance.NextEnableSpinTime = System.DateTime.Today.AddDays(1);
        return dir;
    }

    // Taps a UI node by name or a/b path and lets the game run half a second, as the host does.
    public static void Tap(string node)
    {
        StandIn.TapNode(node);
        StandIn.Wait(0.5f);
    }

    public static T Panel<T>() where T : WPanel => UI.GetPanel<T>();

    public static Transform Node(WPanel panel, string path) => panel.panelHierarchy.FindNode(path);
    public static T Node<T>(WPanel panel, string path) where T : Component => Node(panel, path).GetComponent<T>();
    public static string TextOf(WPanel panel, string path) => Node<Text>(panel, path).text;

    // The screen point at the centre of a UI node, as the finger would touch it.
    public static Vector2 ScreenPoint(RectTransform rt) => rt.GetComponentInParent<Canvas>().worldCamera.WorldToScreenPoint(rt.TransformPoint(rt.rect.center));
}
