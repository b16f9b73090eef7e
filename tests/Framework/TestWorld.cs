/*
 * Runs the framework without the game, so tests can drive it frame by frame. TestEntry adds a
 * reduced set of managers and a TestMachine whose five TestState subclasses count their updates,
 * and TestLoader splits a load into two weighted batches. World prepares each run with a new temp
 * persistent folder and, optionally, a private StreamingAssets copy. Boot then adds the entry and
 * pumps frames through Until until the asset update has reported and no trunk state is current.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FenvaNix;
using UnityEngine;

// WEntry with the framework's managers alone, for tests of the framework without the game.
public class TestEntry : WEntry
{
    /// <summary>
    /// Null until OnAssetsUpdateComplete runs, so Boot can wait for that callback whether it
    /// reports true or false.
    /// </summary>
    public bool? hasFullAsset;

    protected override void AddAllManager()
    {
        AddManager<WLoadManager>();
        AddManager<WCallBackManager>();
        AddManager<GamePoolManager>();
        AddManager<WUIManager>();
        AddManager<TestSceneLoaderManager>();
    }

    protected override WGameMachine CreateGameMachine() => new TestMachine();

    protected override void OnAssetsUpdateComplete(bool hasFullAsset)
    {
        // Set only after the base call returns, so Boot sees the flag once the base handling is
        // done.
        base.OnAssetsUpdateComplete(hasFullAsset);
        this.hasFullAsset = hasFullAsset;
    }
}

public class TestMachine : WGameMachine
{
    public override void Initialize()
    {
        base.Initialize();
        // The first two keep the base stateLevel; the last three override it to Branch.
        RegistState(new TrunkState(this));
        RegistState(new OtherTrunkState(this));
        RegistState(new BranchState(this));
        RegistState(new OtherBranchState(this));
        RegistState(new LastBranchState(this));
    }
}

public abstract class TestState : WGameState
{
    public int updates;
    public Action onUpdate;
    public TestState(WGameMachine machine) : base(machine) { }
    public override void DoUpdate() { updates++; onUpdate?.Invoke(); }
    /// <summary>
    /// Sets the phase directly, so a test can end a state from outside the machine.
    /// </summary>
    public void Finish() => _statePhase = EStatePhase.Complete;
}

public class TrunkState : TestState
{
    public TrunkState(WGameMachine machine) : base(machine) { }
}

public class OtherTrunkState : TestState
{
    public OtherTrunkState(WGameMachine machine) : base(machine) { }
}

public class BranchState : TestState
{
    public BranchState(WGameMachine machine) : base(machine) { }
    public override EStateLevel stateLevel => EStateLevel.Branch;
}

public class OtherBranchState : TestState
{
    public OtherBranchState(WGameMachine machine) : base(machine) { }
    public override EStateLevel stateLevel => EStateLevel.Branch;
}

public class LastBranchState : TestState
{
    public LastBranchState(WGameMachine machine) : base(machine) { }
    public override EStateLevel stateLevel => EStateLevel.Branch;
}

public class TestSceneLoaderManager : WSceneLoaderManager
{
    public override void Initialize()
    {
        base.Initialize();
        AddLogic<TestLoader>();
    }
}

// Two half-weight batches: the text sheet, then nothing.
public class TestLoader : WMultBatchLoader
{
    public int completes;

    public override bool Enter(params object[] args)
    {
        // Both batches weigh 0.5, so each is half the progress; the second runs an empty action.
        AddLoader(new WBatchLoader(0.5f, () => WEntry.instance.GetLogic<WSheetDataPool>().GetObjectNoSync(World.TextSheet)));
        AddLoader(new WBatchLoader(0.5f, () => { }));
        return base.Enter(args);
    }

    protected override void LoadComplete() => completes++;
}

public static class World
{
    public const string TextSheet = "bundle_resources/assets/wxlsxassets/text.asset.bundle";
    public static string PackRoot => StandIn.streamingAssetsPath + "/android/bundle_resources/";

    // A fresh world over a fresh persistent folder; streamingAssets back to the project's own.
    public static string Reset()
    {
        // A GUID in "N" form is 32 hex digits with no hyphens, so every reset gets its own folder.
        string dir = Path.Combine(Path.GetTempPath(), "fenvanix-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        StandIn.streamingAssetsPath = null;
        StandIn.Reset(dir);
        return dir;
    }

    // A copy of StreamingAssets under dir that a test may change.
    public static void UseStreamingCopy(string dir)
    {
        string src = StandIn.streamingAssetsPath, dst = Path.Combine(dir, "StreamingAssets");
        foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dst, Path.GetRelativePath(src, f));
            // File.Copy makes no folders, so each file's parent folder is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            // Without overwrite, File.Copy throws on an existing file, so a second call with the
            // same dir fails.
            File.Copy(f, to);
        }
        StandIn.streamingAssetsPath = dst;
    }

    public static TestEntry Boot()
    {
        var entry = new GameObject("entry").AddComponent<TestEntry>();
        Until(() => entry.hasFullAsset != null);
        Until(() => entry.gameMachine.currentTrunkState == null);
        return entry;
    }

    public static T Logic<T>() where T : WLogic, new() => WEntry.instance.GetLogic<T>();

    // Frames until done; the loading panels pace themselves on the wall clock (500 ms).
    public static void Until(Func<bool> done, double realSeconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            // The limit is wall-clock time and is checked before every frame; done is tested
            // first, so a condition that already holds runs no frame.
            if (clock.Elapsed.TotalSeconds > realSeconds) throw new TimeoutException();
            StandIn.Frame();
            Thread.Sleep(1);
        }
    }

    // Runs act and returns what the framework logged meanwhile.
    public static string Log(Action act)
    {
        var old = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        // Console.Error is restored in finally even if act throws, but the captured text is then
        // lost with the exception.
        try { act(); }
        finally { Console.SetError(old); }
        return log.ToString();
    }

    public static void LoadManifest()
    {
        Logic<WMainfestPool>().PreLoadAllManifest();
        Until(() => Logic<WMainfestPool>().project2manifest.Count > 0);
    }

    public static List<bool> Results(out StateArgs args)
    {
        var results = new List<bool>();
        // The StateArgs callback appends each bool it receives, in order, so the caller reads the
        // list after the states have run.
        args = new StateArgs(results.Add);
        return results;
    }
}
