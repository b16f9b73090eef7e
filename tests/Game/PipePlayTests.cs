/*
 * Play tests for the Pipe game. They read each level's layout from Pipe_map sheet rows (position,
 * type, start rotation rotZ, solution rotation rotTip, colour), find the matching board cells on
 * PipeGamingPanel, and tap them to turn pieces, checking rotation, colour, the win flag, undo,
 * hints, the menu and NEXT. Key maps a pack and level to the sheet key shared by Rows and Enter.
 * Enter jumps straight into a level, and Solve taps each turnable piece until it reaches its
 * solution. Scene casts the current scene on every access, so it is used only while a Pipe level
 * is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class PipePlayTests
{
    /// <summary>
    /// Throws InvalidCastException if the current scene is not a PipeGamingScene.
    /// </summary>
    static PipeGamingScene Scene => (PipeGamingScene)WEntry.instance.GetManager<SceneManager>().currentScene;
    static PlayerInfoData Player => Singleton<PlayerInfoData>.Instance;
    static bool Tappable(WPanel panel, string node) => Node(panel, node).GetComponent<Button>().interactable;
    /// <summary>
    /// Counts entries in the scene's private _mgrList by reflection; the restart test expects
    /// exactly one.
    /// </summary>
    static int Boards => ((List<ManagerBase>)typeof(PipeGamingScene).GetField("_mgrList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scene)).Count;

    static List<Transform> Cells()
    {
        var cells = new List<Transform>();
        // Only active children are kept, in child order, so the count matches the board's cells.
        foreach (Transform t in Game.Panel<PipeGamingPanel>().PipeCellBg) if (t.gameObject.activeSelf) cells.Add(t);
        return cells;
    }

    static Transform Cell(Vector2 pos)
    {
        var cells = Cells();
        // Row-major lookup on a square board: with 25 cells the side is 5, so position (2,3) is
        // index 3*5+2 = 17.
        return cells[(int)pos.y * (int)Math.Sqrt(cells.Count) + (int)pos.x];
    }

    static Transform Piece(Vector2 pos) => Cell(pos).GetChild(0);
    /// <summary>
    /// Rounded and taken mod 360 so the angle matches sheet values from 0 to 270.
    /// </summary>
    static int Z(Vector2 pos) => Mathf.RoundToInt(Piece(pos).rotation.eulerAngles.z) % 360;
    static Color Colour(Vector2 pos) => Piece(pos).GetComponent<Image>().color;
    /// <summary>
    /// Converts a sheet config colour through its pipe colour type to the colour actually drawn.
    /// </summary>
    static Color Shown(Vector3 config) => new Color(config.x, config.y, config.z).GetPipeColorTypeByConfigColor().GetTrueColorByPipeColorType();
    /// <summary>
    /// Neighbour offset by rotation: 0 gives (1,0), 90 gives (0,-1), 180 gives (-1,0) and 270 gives
    /// (0,1).
    /// </summary>
    static Vector2 Arm(int rotZ) => new[] { new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0), new Vector2(0, 1) }[rotZ / 90 % 4];

    static void TapCell(Vector2 pos)
    {
        StandIn.Tap(ScreenPoint((RectTransform)Cell(pos)));
        // Gives the turn 0.7 s to finish before the angle is read.
        StandIn.Wait(0.7f);
    }


    static List<Pipe_mapRowData> Rows(int key) =>
        World.Logic<WSheetDataPool>().GetSheet<Pipe_mapSheetData>(string.Empty).rows.Where(r => r.level == key).ToList();

    /// <summary>
    /// Fifty levels per pack: pack 1 level 1 is 10001 (the guide level), and pack 3 level 5 is
    /// 10105.
    /// </summary>
    static int Key(int diff, int level) => 10000 + (diff - 1) * 50 + level;

    // A returning player whose passed levels are set before the start, on the pack screen.
    static void ReturningOnThePackScreen(Action prefs)
    {
        StartReturning(EGameType.Pipe, prefs);
        Game.Tap("Button_play");
        StandIn.Wait(1.5f);
    }

    static void Pass(int diff, int upTo)
    {
        // Records levels 1 to upTo of the pack as passed, each with a best time of 5.
        for (int i = 1; i <= upTo; i++) Player.UpdateLevelInfo(EGameType.Pipe, EGameMode.Normal, diff, i, 5);
    }

    // As a level button does.
    static void Enter(int diff, int level)
    {
        // Throws KeyNotFoundException if the key has no level row.
        MyTools.EnterLevel(World.Logic<WSheetDataPool>().GetSheet<Pipe_levelSheetData>(string.Empty).key2RowDataDict[Key(diff, level)], EGameType.Pipe, EGameMode.Normal);
        StandIn.Wait(2);
    }

    // Taps each normal cell round to its solution.
    static void Solve(int key, Vector2? skip = null)
    {
        // Pieces of type "i" and "e" are skipped because taps do not turn them. Each tap turns a
        // piece by -90, so ((Z - rotTip)/90 + 4) % 4 taps reach the solution: Z 180 and rotTip 0
        // give 2 taps, 180 to 90 to 0. The loop stops early once the level is won.
        foreach (var r in Rows(key).Where(r => r.type != "i" && r.type != "e" && r.pos != skip))
            for (int n = ((Z(r.pos) - r.rotTip) / 90 + 4) % 4; n > 0 && !Scene.BIsGameSuccess; n--) TapCell(r.pos);
    }

    [Fact]
    public void NewPlayer_GuideLevel_FingerLeadsEachTap_WonAfterTheLast()
    {
        // No directory, so a new player, which gets the guide level.
        Game.Start(EGameType.Pipe);
        StandIn.Wait(1);
        Game.Tap("Button_play");
        StandIn.Wait(1.5f);
        TapAndWait("Normal_1");
        Game.Tap("Text_lable_open");
        StandIn.Wait(1.5f);
        var board = Game.Panel<PipeGamingPanel>();
        Assert.True(Scene.BIsInGuideMode);
        Assert.True(Game.Panel<PipeGuidePanel>().isOpened);
        Assert.False(Tappable(board, "Button_menu") || Tappable(board, "Button_backStep") || Tappable(board, "Button_prompt"));

        var normals = Rows(10001).Where(r => r.type != "i" && r.type != "e").ToList();
        float lastX = -1;
        foreach (var _ in normals)
        {
            var finger = Node(Game.Panel<PipeGuidePanel>(), "Image_finger");
            // The finger's parent is the cell to tap; Single fails unless exactly one turnable
            // cell holds it.
            var led = normals.Single(r => Cell(r.pos) == finger.parent);
            // The guide moves through cells with non-decreasing x.
            Assert.True(led.pos.x >= lastX);
            // Only the led cell is interactable.
            Assert.All(normals, r => Assert.Equal(r == led, Cell(r.pos).GetComponent<Button>().interactable));
            Assert.False(Scene.BIsGameSuccess);
            lastX = led.pos.x;
            TapCell(led.pos);
        }
        Assert.True(Scene.BIsGameSuccess);
        // After the guide win every piece except the sources shows the config colour (1,0,0).
        Assert.All(Rows(10001).Where(r => r.type != "i"), r => Assert.Equal(Shown(new Vector3(1, 0, 0)), Colour(r.pos)));
        StandIn.Wait(3);
        Assert.True(Node(board, "balance_parent").gameObject.activeSelf);
        Assert.True(Tappable(board, "Button_next"));
    }

    [Fact]
    public void NormalLevel_TapsTurnNormalCells_ColourFlows_WonLevelShowsExpAndNext()
    {
        ReturningOnThePackScreen(() => Pass(1, 1));
        TapAndWait("Normal_1");
        // Taps the second level button in Normal_1, which is level 2 because level 1 is passed.
        StandIn.Tap(ScreenPoint((RectTransform)Node(Game.Panel<DifficultyPanel>(), "scroll_view_normal/Viewport/Content").Find("Normal_1").GetComponentsInChildren<Button>().Where(b => b.name.StartsWith("level_component")).ElementAt(1).transform));
        StandIn.Wait(2.5f);
        Assert.Equal(2, Scene.CurLevel);
        Assert.False(Scene.BIsInGuideMode);

        var rows = Rows(10002);
        var source = rows.First(r => r.type == "i");
        // A piece not already at its solution, so one tap changes it visibly.
        var normal = rows.First(r => r.type != "i" && r.type != "e" && r.rotZ != r.rotTip);
        TapCell(source.pos);
        // Tapping a source leaves its rotation as it was.
        Assert.Equal(source.rotZ, Z(source.pos));
        TapCell(normal.pos);
        // One tap turns by -90: rotZ 0 becomes 270.
        Assert.Equal((normal.rotZ + 270) % 360, Z(normal.pos));
        // pieces no source reaches are white, so some piece is white before the win
        Assert.Contains(rows.Where(r => r.type != "i" && r.type != "e"), r => Colour(r.pos) == Color.white);

        float exp = Player.exp;
        Solve(10002);
        Assert.True(Scene.BIsGameSuccess);
        Assert.All(rows.Where(r => r.type != "i"), r => Assert.Equal(Shown(source.color), Colour(r.pos)));
        StandIn.Wait(3);
        // A win adds 3 exp, compared to three decimals.
        Assert.Equal(exp + 3, Player.exp, 3);
        var board = Game.Panel<PipeGamingPanel>();
        Assert.True(Node(board, "balance_parent").gameObject.activeSelf);
        Assert.Equal("NEXT", Node(board, "Button_next_text").GetComponent<Text>().text);
        Assert.True(Tappable(board, "Button_next"));
    }

    [Fact]
    public void Undo_TurnsTheLastCellBack_HintCosts25AndLocksSolvedCells()
    {
        // Exactly 25 coins, the price of one hint.
        ReturningOnThePackScreen(() => { Pass(1, 2); Player.coin = 25; });
        Enter(1, 3);
        var rows = Rows(Key(1, 3)).Where(r => r.type != "i" && r.type != "e").ToList();
        TapCell(rows[0].pos);
        TapCell(rows[1].pos);
        // Undo reverts only the last tap: rows[1] returns to rotZ while rows[0] keeps its one
        // turn.
        Game.Tap("Button_backStep");
        StandIn.Wait(0.5f);
        Assert.Equal(rows[1].rotZ, Z(rows[1].pos));
        Assert.Equal((rows[0].rotZ + 270) % 360, Z(rows[0].pos));

        var board = Game.Panel<PipeGamingPanel>();
        Game.Tap("Button_prompt");
        // The hint spends all 25 coins.
        Assert.Equal(0, Player.coin);
        TapAndWait("Button_prompt");
        var locked = rows.Where(r => Cell(r.pos).GetComponent<Image>().sprite?.name == "img_box_tipped").ToList();
        // A quarter of the turnable pieces, by integer division (9 pieces give 2), show
        // img_box_tipped and sit at their solution.
        Assert.Equal(rows.Count / 4, locked.Count);
        Assert.All(locked, r => Assert.Equal(r.rotTip, Z(r.pos)));
        // Tapping a hinted cell does not turn it.
        TapCell(locked[0].pos);
        Assert.Equal(locked[0].rotTip, Z(locked[0].pos));
        Assert.False(Tappable(board, "Button_prompt"));
    }

    [Fact]
    public void Menu_ContinueRestartChooseHome_BackReturnsToThePack()
    {
        // Levels 1 and 2 of pack 2 passed, so level 3 can be entered.
        ReturningOnThePackScreen(() => Pass(2, 2));
        Enter(2, 3);
        var normal = Rows(Key(2, 3)).First(r => r.type != "i" && r.type != "e");
        TapCell(normal.pos);
        Game.Tap("Button_menu");
        Assert.True(Game.Panel<OptionPanel>().isOpened);
        TapAndWait("Button_continue");
        Assert.True(Game.Panel<OptionPanel>().isClosed);
        // Continue keeps the turn made before the menu.
        Assert.Equal((normal.rotZ + 270) % 360, Z(normal.pos));

        Game.Tap("Button_menu");
        Game.Tap("Button_restart");
        StandIn.Wait(2);
        Assert.Equal(normal.rotZ, Z(normal.pos));
        Assert.Equal(3, Scene.CurLevel);
        // Restart resets the piece and the level, and leaves one board manager in the scene.
        Assert.Equal(1, Boards);

        Game.Tap("Button_menu");
        Game.Tap("Button_choose");
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        StandIn.Wait(1);

        Enter(2, 3);
        Game.Tap("Button_menu");
        Game.Tap("BG/Button_home");
        World.Until(() => Game.Panel<HomePanel>().isOpened);

        Enter(2, 3);
        Game.Tap("Button_back");
        var packs = Game.Panel<DifficultyPanel>();
        World.Until(() => packs.isOpened);
        StandIn.Wait(1);
        // Back from a level leaves the level list of the pack just played (Normal_2) expanded.
        Assert.True(Node(packs, "scroll_view_normal/Viewport/Content").Find("Normal_2/Scroll_level").gameObject.activeInHierarchy);
    }

    [Fact]
    public void Next_GoesToTheNextLevel_ThenTheNextPack_AfterTheLastBackToTheFirst()
    {
        // Levels 1 to 49 of packs 1 to 5 are passed, so any level used below can be entered.
        ReturningOnThePackScreen(() => { for (int d = 1; d <= 5; d++) Pass(d, 49); });
        // Each tuple is the level won and the level NEXT should open: 1-2 goes to 1-3, 1-50 to
        // 2-1, and 5-50 wraps to 1-1.
        foreach (var (d, l, nd, nl) in new[] { (1, 2, 1, 3), (1, 50, 2, 1), (5, 50, 1, 1) })
        {
            Enter(d, l);
            Solve(Key(d, l));
            StandIn.Wait(3);
            Game.Tap("Button_next");
            StandIn.Wait(2);
            Assert.Equal((nd, nl), (Scene.CurDifficulty, Scene.CurLevel));
            // The new board has one Trigger2DDivertor per sheet row, so it was built for the next
            // level.
            Assert.Equal(Rows(Key(nd, nl)).Count, Cells().Sum(c => c.GetComponentsInChildren<Trigger2DDivertor>().Length));
        }
    }

    [Fact]
    public void PassedLevels_ShowOnPackAndMedalScreens_KeptAcrossAStart()
    {
        // Gets a returning player's directory without starting, so the pass is stored before the
        // first start.
        string dir = Game.Returning();
        Pass(1, 1);
        Game.Start(EGameType.Pipe, dir);
        StandIn.Wait(1);
        Enter(1, 2);
        Solve(10002);
        Assert.True(Scene.BIsGameSuccess);

        Game.Start(EGameType.Pipe, dir);
        StandIn.Wait(1);
        Game.Tap("Button_play");
        StandIn.Wait(1.5f);
        TapAndWait("Normal_1");
        var open = Node(Game.Panel<DifficultyPanel>(), "scroll_view_normal/Viewport/Content").Find("Normal_1").GetComponentsInChildren<Text>().Where(t => t.name == "Text_lable_open").Select(t => t.text);
        // Levels 1 and 2 passed and level 3 opened give three open labels.
        Assert.Equal(new[] { "1", "2", "3" }, open);
        TapAndWait("Button_back");
        TapAndWait("Button_data");
        Assert.Contains(Node(Game.Panel<MedalPanel>(), "Scroll View/Viewport/Content").GetComponentsInChildren<Text>(), t => t.text == "2/50");
    }

    // Two sources that meet take the mixed colour on to the sink; one source alone gives its own colour and does not win.
    [Fact]
    public void MixingLevel_OneSourceAloneDoesNotWin_BothMeetingGiveTheMixedColour()
    {
        // Pack 3 level 5 is key 10105, the mixing level.
        ReturningOnThePackScreen(() => Pass(3, 4));
        Enter(3, 5);
        var rows = Rows(Key(3, 5));
        var sources = rows.Where(r => r.type == "i").ToList();
        var tee = rows.Single(r => r.type == "t").pos;
        // The piece next to the second source in the direction its arm points.
        var cut = rows.Single(r => r.pos == sources[1].pos + Arm(sources[1].rotZ));
        // One tap fewer than the solution needs, so the piece ends at rotTip+90: Z 180 and rotTip
        // 0 give 1 tap, to 90. It is 0 taps if it is already there.
        for (int n = ((Z(cut.pos) - cut.rotTip) / 90 + 3) % 4; n > 0; n--) TapCell(cut.pos);
        // Solves every other piece and leaves the cut piece as set.
        Solve(Key(3, 5), cut.pos);
        Assert.False(Scene.BIsGameSuccess);
        // With only the first source connected, the tee shows that source's colour.
        Assert.Equal(Shown(sources[0].color), Colour(tee));

        // Now includes the cut piece, which needs one tap.
        Solve(Key(3, 5));
        Assert.True(Scene.BIsGameSuccess);
        // Both sources meeting give the tee the colour the sink row is configured with.
        Assert.Equal(Shown(rows.Single(r => r.type == "e").color), Colour(tee));
    }
}
