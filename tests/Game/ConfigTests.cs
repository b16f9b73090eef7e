/*
 * Tests config.ini handling and the CDN asset update end to end through Game.Start. Each test
 * works in its own persistent folder with a StreamingAssets copy. Cdn copies that copy again as a
 * CDN folder, serves it over a local HttpListener and points the local config.ini at it.
 * ChangeBundle edits a bundle in the CDN and rewrites its hash in the CDN manifest. World.Log
 * captures the framework log, which the tests check by substring and by count, and WatchGui
 * injects a logic through reflection to see whether OnGUI runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// config.ini keys, the asset update from a CDN served over http, the cross-promotion icon on home.
public class ConfigTests
{
    /// <summary>
    /// This path is relative to the bundle root that Cdn returns, unlike World.TextSheet, which
    /// carries the bundle_resources prefix.
    /// </summary>
    const string TextSheet = "assets/wxlsxassets/text.asset.bundle";

    class GuiCount : WLogic
    {
        public int calls;
        public override void DoOnGUI() => calls++;
    }

    static string[] Texts(WPanel panel) => panel.gameobject.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

    /// <summary>
    /// Split gives one more piece than there are matches: "aXbX" split on "X" gives three pieces,
    /// so the count is two. A log without the line gives zero.
    /// </summary>
    static int Count(string log, string line) => log.Split(line).Length - 1;

    // A copy of StreamingAssets under dir, for its config.ini.
    static string Streaming(string dir)
    {
        World.UseStreamingCopy(dir);
        return StandIn.streamingAssetsPath;
    }

    // Serves a folder over http on a free localhost port, as a CDN does, until disposed.
    sealed class HttpCdn : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public readonly string url;

        public HttpCdn(string folder)
        {
            // Port 0 lets the OS pick a free port, and the listener is stopped at once so
            // HttpListener can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _listener.Prefixes.Add(url + "/");
            _listener.Start();
            // A background thread does not keep the test process alive. Close makes GetContext
            // throw one of the caught exceptions, which ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = _listener.GetContext();
                        // The request path is appended to the folder, so a request for
                        // /android/config.ini reads folder + "/android/config.ini". A missing file
                        // gets a 404 with no body.
                        string file = folder + Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
                        c.Response.StatusCode = File.Exists(file) ? 200 : 404;
                        if (c.Response.StatusCode == 200) c.Response.OutputStream.Write(File.ReadAllBytes(file));
                        c.Response.Close();
                    }
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();
    }

    // A CDN folder copied from the pack, with its own config.ini, served over http and named by the local
    // config.ini; root is its bundle root.
    static HttpCdn Cdn(string dir, string assets, out string root)
    {
        // This copies whatever StreamingAssets is current, which is the test's local copy, into
        // dir/cdn and leaves streamingAssetsPath on the CDN copy. Game.Start later sets it back to
        // assets.
        World.UseStreamingCopy(Path.Combine(dir, "cdn"));
        string cdn = StandIn.streamingAssetsPath;
        File.WriteAllText(cdn + "/android/config.ini", "// the CDN's keys\nSHOW_GUI=false");
        var server = new HttpCdn(cdn);
        // The local config.ini switches updates to request mode against this server's URL.
        File.WriteAllText(assets + "/config.ini", "UPDATE_MODE=request\nCDN=" + server.url);
        root = cdn + "/android/bundle_resources/";
        return server;
    }

    static string Md5(string file) => Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLower();

    // A newer bundle in the CDN: the file changes and the CDN manifest lists its new hash.
    static void ChangeBundle(string root, string bundle, string from, string to)
    {
        // The old hash is taken before the edit. If from is not found, the file and its hash stay
        // the same and the manifest is unchanged.
        string file = root + bundle, old = Md5(file);
        File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
        File.WriteAllText(root + "bundle_resources", File.ReadAllText(root + "bundle_resources").Replace(old, Md5(file)));
    }

    static GuiCount WatchGui()
    {
        var gui = new GuiCount();
        // _logicDict is private, so reflection reads it from the game machine and the counter is
        // stored under its own type. The 0.1 s wait gives OnGUI time to run.
        var logics = typeof(WLogicManager).GetField("_logicDict", BindingFlags.NonPublic | BindingFlags.Instance);
        ((Dictionary<Type, WLogic>)logics.GetValue(WEntry.instance.gameMachine))[typeof(GuiCount)] = gui;
        StandIn.Wait(0.1f);
        return gui;
    }

    [Fact]
    public void ConfigIni_ChineseCleanCacheTimeScaleSyncNumGuiAndLog_ABadLineIsLoggedAndSkipped()
    {
        string dir = Game.Returning(), assets = Streaming(dir);
        Game.Start(EGameType.Line, dir, assets);
        Assert.Equal(0, WatchGui().calls);

        // Known keys, an unknown key and a line with no separator. The test then expects
        // WWW_SYNC_NUM=500 to leave www_max_num at 100.
        File.WriteAllText(assets + "/config.ini", "UPDATE_MODE=off\nFORCE_LANGUAGE=chinese\nCLEAN_CACHE=true\nTIME_SCALE=2\nWWW_SYNC_NUM=500\nSHOW_GUI=true\nNO_SUCH_KEY=1\nno separator here");
        string log = World.Log(() => Game.Start(EGameType.Line, dir, assets));
        Assert.Contains("无效配置,no separator here", log);
        Assert.Contains("配置解析失败", log);
        Assert.Contains("需要缓存资源", log);
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal(100, WEntry.instance.config.www_max_num);
        Assert.True(WatchGui().calls > 0);
        Assert.Contains("开始游戏", Texts(Game.Panel<HomePanel>()));
        StandIn.Wait(1);
        Game.Tap("Button_setting");
        Assert.Contains("设置", Texts(Game.Panel<SettingPanel>()));
        Game.Tap("Button_back");
        World.Until(() => Game.Panel<HomePanel>().isOpened);
        StandIn.Wait(1);
        Game.Tap("Button_play");
        Assert.Contains("入门", Texts(Game.Panel<DifficultyPanel>()));

        // With SHOW_LOG=false the parsed key is still logged, but the cache line is not, even
        // though CLEAN_CACHE is set.
        File.WriteAllText(assets + "/config.ini", "UPDATE_MODE=off\nCLEAN_CACHE=true\nSHOW_LOG=false");
        log = World.Log(() => Game.Start(EGameType.Line, dir, assets));
        Assert.Contains("key: SHOW_LOG value: false", log);
        Assert.DoesNotContain("需要缓存资源", log);
    }

    [Fact]
    public void Cdn_ANewerTextSheetIsFetchedAloneOverHttp_TheCdnManifestIsKept_ASecondStartUsesTheCache()
    {
        string dir = World.Reset(), assets = Streaming(dir);
        using HttpCdn cdn = Cdn(dir, assets, out string root);
        // Only the CDN copy of the text sheet changes, so it is the one bundle whose hash differs
        // from the local pack.
        ChangeBundle(root, TextSheet, "\"english\":\"Play\"}", "\"english\":\"Play Now\"}");

        string log = World.Log(() => Game.Start(EGameType.Line, dir, assets));
        // Exactly one fetch over http, and it names the text sheet under the CDN's bundle root.
        Assert.Equal(1, Count(log, "需要缓存资源,url http://"));
        Assert.Contains("需要缓存资源,url " + cdn.url + "/android/bundle_resources/" + TextSheet, log);
        Assert.Equal(2, PlayerPrefs.GetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString()));
        Assert.Contains("Play Now", Texts(Game.Panel<HomePanel>()));

        log = World.Log(() => Game.Start(EGameType.Line, dir, assets));
        Assert.DoesNotContain("需要缓存资源", log);
        Assert.Contains("Play Now", Texts(Game.Panel<HomePanel>()));
    }

    [Fact]
    public void Cdn_LackingABundleOrGone_IsRetriedWithoutEnd_TheStartStaysLoading()
    {
        string dir = World.Reset(), assets = Streaming(dir);
        using HttpCdn cdn = Cdn(dir, assets, out string root);
        ChangeBundle(root, TextSheet, "\"english\":\"Play\"}", "\"english\":\"Play Now\"}");
        // The manifest lists the new hash but the file is gone, so the CDN answers 404 for it.
        File.Delete(root + TextSheet);
        // In the first pass the text sheet is missing. The CDN is then closed, and the version
        // bundle is the one retried.
        foreach (string missing in new[] { TextSheet, "assets/version.asset.bundle" })
        {
            string log = World.Log(() =>
            {
                Game.Start(EGameType.Line, dir, assets, toHome: false);
                // toHome is false because home never opens. The null-conditional with == true
                // keeps waiting while the machine does not exist yet.
                World.Until(() => WEntry.instance.gameMachine?.isInState<WCDNAssetsCacheState>() == true);
                StandIn.Wait(1);
            });
            // More than three retries of the same bundle within the one-second wait.
            Assert.True(Count(log, "重新加载 " + missing) > 3);
            Assert.True(WEntry.instance.gameMachine.isInState<WCDNAssetsCacheState>());
            Assert.False(Game.Panel<HomePanel>().isOpened);
            if (missing == TextSheet) cdn.Dispose();
        }
    }

    static Button Icon() => Game.Panel<HomePanel>().gameobject.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "button_icon");

    [Fact]
    public void HomeIcon_TapOpensTheHomeLinkPaysOnceAndHides_NotOfferedAgain()
    {
        string dir = Game.Returning();
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1);
        Game.Tap("button_icon");

        Assert.Equal("https://games.example/home/", StandIn.lastOpenedURL);
        Assert.Contains("150", Texts(Game.Panel<HomePanel>()));
        Assert.True(Icon().transform.localPosition.x < -500);

        Game.Start(EGameType.Line, dir);
        // In a later start the icon is gone and the coins stay at 150, so the reward is paid once.
        Assert.Null(Icon());
        Assert.Equal(150, Singleton<PlayerInfoData>.Instance.coin);
    }
}
