using System.Collections.Generic;
using System.Linq;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LinePlayTests
{
    static LineGamingScene Scene => WEntry.instance.GetLogic<LineGamingScene>();
    static LineGamingPanel Panel => Game.Panel<LineGamingPanel>();
    static T Node<T>(WPanel panel, string node) where T : Component => panel.panelHierarchy.FindNode(node).GetComponent<T>();

    // What a level's pack row on the pack screen does: enter the level, then frames until its board is built.
    static LineGamingScene Enter(EGameMode mode, int diff, int index)
    {
        var row = LineGamingScene.GetLevelDataInfoByMode(mode)[diff][index - 1];
        MyTools.EnterLevel(row, EGameType.Line, mode);
        World.Until(() => Scene.currentLevelRowData == row && Panel.isOpened);
        StandIn.Wait(1.5f);
        return Scene;
    }

    static LineGamingScene Play(EGameMode mode, int diff, int index)
    {
        Game.Start(EGameType.Line, Game.Returning());
        return Enter(mode, diff, index);
    }

    static Vector2 At(int cell) => Scene.gamingCamera.camera.WorldToScreenPoint(Scene.GetCell(cell).transform.position);

    // The finger down on the first cell, over the others, up.
    static void Draw(params int[] cells)
    {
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

    // The line through cell, from the end it was started at.
    static int[] Line(int cell)
    {
        var c = Scene.GetCell(cell);
        while (c.preCell != null) c = c.preCell;
        var line = new List<int>();
        for (; c != null; c = c.nextCell) line.Add(c.index);
        return line.ToArray();
    }

    static void DrawSolution()
    {
        foreach (var line in Scene.currentLevelRowData.lines) Draw(line.list.ToArray());
    }

    static void WaitForResult() => World.Until(() => Node<Transform>(Panel, "balance_parent").gameObject.activeSelf && Node<Button>(Panel, "Button_next").interactable && Node<Button>(Panel, "Button_next").transform.localScale == Vector3.one);

    [Fact]
    public void FirstStart_GuideShowsTheFirstLine_DrawingWins_ResultShowsLevelAndExp_NextOpensLevelTwo()
    {
        string dir = World.Reset();
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1);
        Assert.False(Node<Button>(Game.Panel<HomePanel>(), "Button_setting").enabled);
        Game.Tap("Button_play");
        StandIn.Wait(1);
        Game.Tap("Normal_1");
        StandIn.Wait(1);
        Game.Tap("Text_lable_open");
        World.Until(() => Scene.currentLevelRowData != null && Game.Panel<LineGuidePanel>().isOpened);
        StandIn.Wait(1);

        var finger = Node<Image>(Game.Panel<LineGuidePanel>(), "Image_finger");
        Assert.True(finger.enabled);
        var first = Scene.currentLevelRowData.lines[0].list;
        Draw(first[first.Count - 1], first[1]);
        Assert.Single(Line(first[1]));
        DrawSolution();
        Assert.True(Scene.IsPass);
        WaitForResult();

        Assert.Equal("Beginner", Node<Text>(Panel, "Balance_Text_diffculty").text);
        Assert.Equal("1", Node<Text>(Panel, "Balance_Text_level").text);
        Assert.True(Node<RectTransform>(Panel, "normal_level_pass").gameObject.activeSelf);
        Assert.Equal(Singleton<PlayerInfoData>.Instance.expProgress, Node<Slider>(Panel, "Img_bar_slider").value);
        Assert.True(Node<Slider>(Panel, "Img_bar_slider").value > 0);
        Assert.False(Singleton<PlayerInfoData>.Instance.IsFirstPlay);

        Game.Tap("Button_next");
        Assert.Equal(2, Scene.currentLevelRowData.index);
        Assert.False(Scene.IsPass);

        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1);
        Assert.True(Node<Button>(Game.Panel<HomePanel>(), "Button_setting").enabled);
    }
}
