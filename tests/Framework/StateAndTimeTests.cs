using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StateAndTimeTests
{
    [Fact]
    public void Machine_TrunkStateEntersCompletesAndCallsBackAFrameLater()
    {
        World.Reset();
        WGameMachine m = World.Boot().gameMachine;
        var entered = new List<Type>();
        m.onEnterState += entered.Add;
        List<bool> results = World.Results(out StateArgs args);

        // The state is current at once, but onEnterState and its first update run only on the next
        // frame.
        Assert.True(m.Enter<TrunkState>(args));
        var state = m.GetState<TrunkState>();
        Assert.Same(state, m.currentTrunkState);
        Assert.Empty(entered);
        StandIn.Frame();
        Assert.Equal(new[] { typeof(TrunkState) }, entered);
        Assert.Equal(1, state.updates);

        // Finishing leaves the result pending. The next frame reports true and clears the current
        // trunk.
        state.Finish();
        Assert.Empty(results);
        StandIn.Frame();
        Assert.Equal(new[] { true }, results);
        Assert.Null(m.currentTrunkState);
    }

    [Fact]
    public void Machine_BranchRunsBesideTheTrunk_ANewTrunkLeavesTheOldUnfinished()
    {
        World.Reset();
        WGameMachine m = World.Boot().gameMachine;
        List<bool> trunk = World.Results(out StateArgs trunkArgs), branch = World.Results(out StateArgs branchArgs);
        m.Enter<TrunkState>(trunkArgs);
        // A branch runs beside the trunk, so entering it leaves the trunk current.
        Assert.True(m.Enter<BranchState>(branchArgs));
        Assert.IsType<TrunkState>(m.currentTrunkState);
        StandIn.Frame();
        Assert.Equal(1, m.GetState<BranchState>().updates);

        // The new trunk replaces the old one, which reports false a frame later. The branch's own
        // finish reports true and empties branchStates.
        Assert.True(m.Enter<OtherTrunkState>());
        m.GetState<BranchState>().Finish();
        StandIn.Frame();
        Assert.Equal(new[] { false }, trunk);
        Assert.Equal(new[] { true }, branch);
        Assert.Empty(m.branchStates);
        Assert.IsType<OtherTrunkState>(m.currentTrunkState);
    }

    [Fact]
    public void Machine_ABranchEnteringAnotherInItsUpdate_EveryBranchStillUpdatesOnceThatFrame()
    {
        World.Reset();
        WGameMachine m = World.Boot().gameMachine;
        m.Enter<BranchState>();
        m.Enter<OtherBranchState>();
        // BranchState enters another branch from inside its update. The branches already running
        // must still each update exactly once that frame.
        m.GetState<BranchState>().onUpdate = () => m.Enter<LastBranchState>();
        StandIn.Frame();
        Assert.Equal(1, m.GetState<BranchState>().updates);
        Assert.Equal(1, m.GetState<OtherBranchState>().updates);
    }

    [Fact]
    public void Machine_RefusedEntersReportFalseAFrameLater()
    {
        World.Reset();
        WGameMachine m = World.Boot().gameMachine;
        List<bool> results = World.Results(out StateArgs args);

        // Three refusals: WBasePanelOpenedState entered by type, a loading state with no loader,
        // and a trunk while the loading state runs. All three report false together a frame later,
        // and the loading state stays current.
        Assert.False(m.Enter(typeof(WBasePanelOpenedState), args));
        Assert.False(m.Enter<WLoadingState>(new LoadingStateArgs(null, null, typeof(TrunkState), null, results.Add)));
        Assert.True(m.Enter<WLoadingState>(new LoadingStateArgs(World.Logic<TestLoader>(), null, typeof(TrunkState))));
        Assert.False(m.Enter<TrunkState>(args));
        Assert.Empty(results);
        StandIn.Frame();
        Assert.Equal(new[] { false, false, false }, results);
        Assert.IsType<WLoadingState>(m.currentTrunkState);
    }

    [Fact]
    public void LoadingState_DrivesALoaderBatchByBatchToOneThenEntersTheNextState_TheLoaderCanBeEnteredAgain()
    {
        World.Reset();
        WGameMachine m = World.Boot().gameMachine;
        World.LoadManifest();
        var loader = World.Logic<TestLoader>();
        var pool = World.Logic<WSheetDataPool>();
        var done = new List<bool>();
        Assert.True(m.Enter<WLoadingState>(new LoadingStateArgs(loader, null, typeof(TrunkState), null, done.Add)));

        // Checked every frame: progress stays at or below 0.5 until the text sheet is in the pool.
        // Only afterwards does the loader reach 1 and the machine enter TrunkState.
        World.Until(() => { Assert.True(loader.progress <= 0.5f); return pool.GetSheet<TextSheetData>() != null; });
        World.Until(() => done.Count > 0);
        Assert.Equal(new[] { true }, done);
        Assert.IsType<TrunkState>(m.currentTrunkState);
        Assert.Equal(1f, loader.progress);
        Assert.Equal(1, loader.completes);

        // the completed current loader, entered again by its type, loads again
        Assert.True(WEntry.instance.GetManager<WSceneLoaderManager>().EnterLoading<TestLoader>());
        // Half a second lets the repeated load finish, so completes goes from 1 to 2.
        StandIn.Wait(0.5f);
        Assert.Equal(2, loader.completes);
    }

    [Fact]
    public void CallBack_FiresOnceItsDelayHasPassed_ARemovedOneNever_AnEventItQueuesRunsNextFrame()
    {
        World.Reset();
        World.Boot();
        var callbacks = WEntry.instance.GetManager<WCallBackManager>();
        object[] got = null;
        bool removedFired = false;
        // Arguments after the callback reach it as its object array.
        callbacks.AddCallBack(0.5f, a => got = a, "x", 1);
        // AddCallBack returns the handle RemoveCallBack takes. Removed before its delay, the
        // callback never fires.
        callbacks.RemoveCallBack(callbacks.AddCallBack(0.5f, a => removedFired = true));
        bool queuedFired = false;
        // This callback only queues an event, which then runs on the following frame.
        callbacks.AddCallBack(0.5f, a => callbacks.AddEventList(new WCallBackEvent { eventFunc = b => queuedFired = true }));

        // 0.45 s is short of the 0.5 s delay. Another 0.1 s brings it to 0.55 s, past the delay.
        StandIn.Wait(0.45f);
        Assert.Null(got);
        StandIn.Wait(0.1f);
        Assert.Equal(new object[] { "x", 1 }, got);
        Assert.False(removedFired);
        StandIn.Frame();
        Assert.True(queuedFired);
    }

    [Fact]
    public void Timer_ExpiresOnScaledTimeAndRestartsOnRequest()
    {
        World.Reset();
        // A one-second timer: 0.95 s is short and 1.02 s is past.
        var timer = new WTimer(1);
        StandIn.Wait(0.95f);
        Assert.False(timer.IsExpired());
        StandIn.Wait(0.07f);
        // IsExpired(true) restarts the timer, so the next check is false again.
        Assert.True(timer.IsExpired(true));
        Assert.False(timer.IsExpired());

        // At timeScale 0.5, waiting 1.9 s adds 0.95 s of scaled time, which is still short. A
        // further 0.15 s adds 0.075 s, making 1.025 s, which expires it.
        Time.timeScale = 0.5f;
        StandIn.Wait(1.9f);
        Assert.False(timer.IsExpired());
        StandIn.Wait(0.15f);
        Assert.True(timer.IsExpired());
    }
}
