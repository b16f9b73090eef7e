using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class HomeTests
{

    [Fact]
    public void LevelText_OpensThePlayerLevelPanel_OkClosesIt()
    {
        Game.Start(EGameType.Line);
        StandIn.Wait(1);
        Game.Tap("Text_lv");
        var level = Game.Panel<LevelPanel>();
        Assert.True(level.isOpened);
        Assert.Equal("1", TextOf(level, "Text_level_info"));
        Assert.Equal("OK", TextOf(level, "Text_lable"));

        Game.Tap("Button_ok");
        Assert.True(level.isClosed);
        Assert.True(Game.Panel<HomePanel>().isOpened);
    }
}
