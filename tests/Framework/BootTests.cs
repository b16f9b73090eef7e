using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Maps each entry of the manifest's bundles array from name to Hash128. A repeated name would
    /// make ToDictionary throw.
    /// </summary>
    static Dictionary<string, Hash128> Manifest() =>
        JsonDocument.Parse(File.ReadAllText(World.PackRoot + "bundle_resources")).RootElement.GetProperty("bundles")
            .EnumerateArray().ToDictionary(b => b.GetProperty("name").GetString(), b => Hash128.Parse(b.GetProperty("hash").GetString()));

    /// <summary>
    /// A bundle counts as cached only under its pack path with exactly the manifest's hash. A name
    /// missing from the manifest throws KeyNotFoundException.
    /// </summary>
    static bool Cached(string bundle) => Caching.IsVersionCached(World.PackRoot + bundle, Manifest()[bundle]);

    [Fact]
    public void Boot_ReadsConfigAndCachesEveryPackBundle()
    {
        World.Reset();
        TestEntry entry = World.Boot();

        Assert.Equal(EAssetsUpdateMode.Off, entry.config.assets_update_mode);
        Assert.False(entry.config.canGetServerAssets);
        // With every bundle cached, the boot flags the full asset set and stores 1 under the
        // manifest version key.
        Assert.True(entry.hasFullAsset);
        Assert.Equal(1, PlayerPrefs.GetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString()));
        Assert.All(Manifest().Keys, b => Assert.True(Cached(b), b));
    }

    [Fact]
    public void Config_UpdateModeIsLocalOnly_RequestFetchesTheCdn_OffKeepsThePack()
    {
        World.Reset();
        var config = new WConfig();
        // "request" becomes the Wifi mode. With the second argument true the server is still not
        // used. With it false the same line allows server assets, and "off" takes that back.
        config.AttachConfigs("UPDATE_MODE=request", true);
        Assert.Equal(EAssetsUpdateMode.Wifi, config.assets_update_mode);
        Assert.False(config.canGetServerAssets);

        config.AttachConfigs("UPDATE_MODE=request", false);
        Assert.True(config.canGetServerAssets);
        config.AttachConfigs("UPDATE_MODE=off", false);
        Assert.False(config.canGetServerAssets);
    }

    [Fact]
    public void PackCache_RetriesAMissingBundleThenReportsIt()
    {
        World.UseStreamingCopy(World.Reset());
        string manifest = World.PackRoot + "bundle_resources";
        // Adds, as the first manifest entry, a bundle that the boot then fails to cache.
        File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("\"bundles\": [",
            "\"bundles\": [{\"name\": \"assets/missing.asset.bundle\", \"hash\": \"0123456789abcdef0123456789abcdef\"},"));
        TestEntry entry = null;
        string log = World.Log(() => entry = World.Boot());

        Assert.False(entry.hasFullAsset);
        // Split returns one piece more than the number of matches, so 4 pieces mean the reload
        // line appeared 3 times before the give-up line.
        Assert.Equal(3, log.Split("重新加载 assets/missing.asset.bundle").Length - 1);
        Assert.Contains("missing.asset.bundle 一直缓存失败,放弃", log);
        Assert.False(PlayerPrefs.HasKey(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString()));
        // One failing bundle leaves the full mark unset, yet the other bundles still get cached.
        Assert.True(Cached("assets/wxlsxassets/text.asset.bundle"));
    }

    [Fact]
    public void PackCache_SkipsAPackNewerThanTheApp()
    {
        World.UseStreamingCopy(World.Reset());
        // The version bundle is replaced by JSON asking for app version 9.0.0. The test expects
        // this to exceed the app's version, so the pack is not cached at all.
        File.WriteAllText(World.PackRoot + "assets/version.asset.bundle", "{\"type\": \"AssetsVersionInfo\", \"name\": \"version\", \"supportMinVersionCode\": \"9.0.0\"}");
        TestEntry entry = null;
        string log = World.Log(() => entry = World.Boot());

        Assert.False(entry.hasFullAsset);
        Assert.Contains("工程的资源版本大于当前安装包版本", log);
        Assert.False(Cached("assets/wxlsxassets/text.asset.bundle"));
    }

    [Fact]
    public void FirstLoadingPanelInTheScene_WithATextAndNoSlider_CountsTheBootTo100()
    {
        World.Reset();
        var panel = new GameObject(WDefine.FIRST_LOADING_PANEL);
        panel.transform.SetParent(new GameObject(WDefine.UI_CANVAS_NAME).transform);
        // Only a Text named progress_text is provided under the panel. The boot must write the
        // progress there and cope with the missing slider without throwing.
        var text = new GameObject("progress_text").AddComponent<UnityEngine.UI.Text>();
        text.transform.SetParent(panel.transform);
        string log = World.Log(() => World.Boot());

        Assert.DoesNotContain("Exception", log);
        Assert.Equal("100%", text.text);
    }
}
