/*
 * Runs a WMultBatchLoader and then enters the state type named in LoadingStateArgs. Enter checks
 * the arguments and prepares a loading panel. The first update in the Doing phase starts the
 * loader through WSceneLoaderManager, and later updates wait until the loader's progress is 1 and
 * the open loading panel reports complete before entering the next state. Leave is refused while
 * the loader is unfinished.
 */
using UnityEngine;

public sealed class LoadingStateArgs : StateArgs
{
    public WMultBatchLoader loader;
    public object[] loaderEnterArgs;
    public System.Type nextStateType;
    public StateArgs nextStateArgs;

    public LoadingStateArgs(WMultBatchLoader loader, object[] loaderEnterArgs, System.Type nextStateType, StateArgs nextStateArgs = null, System.Action<bool> cb = null)
        : base(cb)
    {
        this.loader = loader;
        this.loaderEnterArgs = loaderEnterArgs;
        this.nextStateType = nextStateType;
        this.nextStateArgs = nextStateArgs;
    }
}

public class WLoadingState : WGameState
{
    private LoadingStateArgs _loadingStateArgs;

    private bool _startloader;

    public WTimer _completeDelayTimer;

    public WLoadingState(WGameMachine machine) : base(machine)
    {

    }

    public LoadingStateArgs loadingStateArgs
    {
        get
        {
            return this._loadingStateArgs;
        }
    }

    public LoadingStateArgs stateArgs
    {
        get
        {
            return this._loadingStateArgs;
        }
    }

    /// <summary>
    /// The arguments must be LoadingStateArgs with a loader and a next state type; otherwise the
    /// callback gets false.
    /// </summary>
    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        bool e = true;
        LoadingStateArgs loadingStateArg = stateArgs as LoadingStateArgs;
        if (loadingStateArg == null || loadingStateArg.loader == null)
        {
            Debug.LogError("Loading状态参数异常，无法进入Loading!");
            e = false;
        }
        if (e && loadingStateArg.nextStateType == null)
        {
            Debug.LogError("Loading结束后的状态为空，无法进入Loading状态!");
            e = false;
        }
        if (e)
        {
            if (base.Enter(preState, stateArgs))
            {
                _loadingStateArgs = loadingStateArg;
                // When the first loading panel is open its progress restarts; otherwise the other
                // loading panel is opened unless it already is.
                if (!WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened<WFirstLoadingPanel>())
                {
                    if (!WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened<WOtherLoadingPanel>())
                    {
                        WEntry.instance.GetManager<WUIManager>().OpenPanel<WOtherLoadingPanel>();
                    }
                }
                else
                {
                    WEntry.instance.GetManager<WUIManager>().GetPanel<WFirstLoadingPanel>().ResetProgress();
                }
                Resources.UnloadUnusedAssets();
                // Cleared so the first DoUpdate in the Doing phase starts the loader.
                this._startloader = false;
                return true;
            }
            return false;
        }
        // Reached only when the arguments were rejected and base.Enter was never called; a failing
        // base.Enter sends its own false report.
        this.DelayCompleteCallBack(stateArgs, false);
        return e;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (this._statePhase == EStatePhase.Doing)
        {
            if (!this._startloader)
            {
                this._startloader = true;
                WEntry.instance.GetManager<WSceneLoaderManager>().EnterLoading(this._loadingStateArgs.loader, this._loadingStateArgs.loaderEnterArgs);
            }
            else
            {
                if (this._loadingStateArgs.loader.progress == 1)
                {
                    // Either loading panel counts, as long as it is open and finished.
                    if ((WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened<WFirstLoadingPanel>() &&
                        WEntry.instance.GetManager<WUIManager>().GetPanel<WFirstLoadingPanel>().isComplete) ||
                        (WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened<WOtherLoadingPanel>() &&
                        WEntry.instance.GetManager<WUIManager>().GetPanel<WOtherLoadingPanel>().isComplete))
                    {
                        // Set before the next state is entered, so a Leave from this point reports
                        // completion true to the callback.
                        this._statePhase = EStatePhase.Complete;
                        this.gameMachine.Enter(this._loadingStateArgs.nextStateType, this._loadingStateArgs.nextStateArgs);
                        // The loading panel is closed here only when the current loader is a
                        // WSceneLoader.
                        if (WEntry.instance.GetManager<WSceneLoaderManager>().currentLoader is WSceneLoader)
                        {
                            if (WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened<WFirstLoadingPanel>())
                            {
                                WEntry.instance.GetManager<WUIManager>().ClosePanel<WFirstLoadingPanel>();
                            }
                            else if (WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened<WOtherLoadingPanel>())
                            {
                                WEntry.instance.GetManager<WUIManager>().ClosePanel<WOtherLoadingPanel>();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refuses to leave until the loader reports progress 1; on leaving it clears the start flag
    /// and unloads unused assets again.
    /// </summary>
    public override bool Leave(WState nextState)
    {
        if (this._loadingStateArgs != null)
        {
            if (this._loadingStateArgs.loader.progress != 1)
            {
                return false;
            }
        }
        if (base.Leave(nextState))
        {
            this._completeDelayTimer = null;
            this._startloader = false;
            Resources.UnloadUnusedAssets();
            return true;
        }
        return false;
    }
}
