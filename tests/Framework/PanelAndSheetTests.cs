using UnityEngine;
using Xunit;

public class PanelAndSheetTests
{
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
}
