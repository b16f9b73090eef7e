using UnityEngine;
using Xunit;

public class PanelAndSheetTests
{
    [Fact]
    public void SheetBundle_ArrivesInTheSheetPoolWithItsRows()
    {
        World.Reset();
        TestEntry entry = World.Boot();
        var pool = World.Logic<WSheetDataPool>();
        World.LoadManifest();
        pool.GetObjectNoSync(World.TextSheet);
        World.Until(() => pool.GetSheet<TextSheetData>() != null);

        TextSheetData sheet = pool.GetSheet<TextSheetData>();
        Assert.Same(sheet, pool.GetSheet<TextSheetData>("text"));
        Assert.Equal(System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(World.PackRoot + "assets/wxlsxassets/text.asset.bundle")).RootElement.GetProperty("_rows").GetArrayLength(), sheet.rows.Count);
        Assert.Equal("Play", 106001.GetLanguageText());
        entry.config.ChangeLanguage(SystemLanguage.Chinese);
        Assert.Equal("开始游戏", 106001.GetLanguageText());
        Assert.Null(sheet.GetRowData(1));
        Assert.Null(pool.GetSheet<TextSheetData>("nope"));
    }

    [Fact]
    public void BundleOutsideTheManifest_LoadsAsNothing()
    {
        World.Reset();
        World.Boot();
        var pool = World.Logic<WSheetDataPool>();
        bool called = false;
        Object asset = null;
        pool.GetObjectNoSync(World.TextSheet, (path, a, args) => { called = true; asset = a; });
        World.Until(() => called);

        Assert.Null(asset);
        Assert.Null(pool.GetSheet<TextSheetData>());
    }

    [Fact]
    public void UIManager_OpensAPanelFromItsPrefabAndClosesIt()
    {
        World.Reset();
        World.Boot();
        World.LoadManifest();
        var ui = WEntry.instance.GetManager<WUIManager>();
        var panel = ui.GetPanel<TestPanel>();
        WPanel back = null;
        ui.OpenPanel<TestPanel>(false, p => back = p);
        World.Until(() => panel.opened == 1);

        Assert.Same(panel, back);
        Assert.Equal(1f, panel.bar.maxValue);
        Assert.Equal("00%", panel.text.text);
        Assert.Same(ui.canvas.transform, panel.gameobject.transform.parent);
        Assert.True(panel.gameobject.activeSelf && panel.canvasGroup.interactable);
        Transform canvas = ui.canvas.transform;
        Assert.Equal(WDefine.FIRST_LOADING_PANEL, canvas.GetChild(canvas.childCount - 1).name);

        ui.ClosePanel<TestPanel>();
        StandIn.Frame();
        Assert.Equal(1, panel.closed);
        Assert.False(panel.gameobject.activeSelf || ui.IsPanelWillOpened(panel));
    }
}
