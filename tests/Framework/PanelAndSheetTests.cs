/*
 * Tests of the sheet pool, panel opening and language updates. Each runs on a freshly reset and
 * booted world.
 */
using UnityEngine;
using Xunit;

public class PanelAndSheetTests
{
    /// <summary>
    /// A UI component built with no game object that only counts UpdateLanguage calls.
    /// </summary>
    class LanguageCount : WUIComponent
    {
        public int calls;
        public LanguageCount() : base(null) { }
        public override void UpdateLanguage(SystemLanguage currentLanguage = SystemLanguage.Unknown) => calls++;
    }

    [Fact]
    public void BundleOutsideTheManifest_LoadsAsNothing()
    {
        World.Reset();
        World.Boot();
        var pool = World.Logic<WSheetDataPool>();
        bool called = false;
        Object asset = null;
        // The manifest is never loaded here, so the text sheet's bundle is unknown. The callback
        // still comes, with a null asset, and no sheet is stored.
        pool.GetObjectNoSync(World.TextSheet, (path, a, args) => { called = true; asset = a; });
        World.Until(() => called);

        Assert.Null(asset);
        Assert.Null(pool.GetSheet<TextSheetData>());
    }

    [Fact]
    public void Panel_ReopenedWhileItsCanvasIsHidden_PlaysItsOpeningOnceShownAndOpens()
    {
        World.Reset();
        World.Boot();
        World.LoadManifest();
        var ui = WEntry.instance.GetManager<WUIManager>();
        var panel = ui.GetPanel<WOtherLoadingPanel>();
        panel.PreLoad();
        World.Until(() => panel.gameobject != null);
        // Gives the panel's animator a controller, so opening and closing have something to play
        // through the 1.5 s waits.
        panel.wAnimator.animator.runtimeAnimatorController = new RuntimeAnimatorController();
        ui.OpenPanel<WOtherLoadingPanel>();
        StandIn.Wait(1.5f);
        Assert.True(panel.isOpened);
        ui.ClosePanel<WOtherLoadingPanel>();
        StandIn.Wait(1.5f);
        Assert.True(panel.isClosed);

        // An open requested while the canvas is inactive must not be lost. The panel opens once
        // the canvas is shown again.
        ui.canvas.gameObject.SetActive(false);
        ui.OpenPanel<WOtherLoadingPanel>();
        StandIn.Wait(0.5f);
        ui.canvas.gameObject.SetActive(true);
        StandIn.Wait(1.5f);
        Assert.True(panel.isOpened);
    }

    [Fact]
    public void UIComponent_OnceDestroyed_NoLongerFollowsTheLanguage()
    {
        World.Reset();
        World.Boot();
        LanguageCount live = new LanguageCount(), destroyed = new LanguageCount();
        // Destroyed before the language change, so only the live component is told: 1 call against
        // 0.
        destroyed.DoDestroy();
        WEntry.instance.config.ChangeLanguage(SystemLanguage.Chinese);

        Assert.Equal(1, live.calls);
        Assert.Equal(0, destroyed.calls);
    }
}
