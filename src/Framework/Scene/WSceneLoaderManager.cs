/*
 * 场景加载管理器 
 * **/
using UnityEngine;

public class WSceneLoaderManager : WLogicManager
{
    /// <summary>
    /// The single loader that receives forwarded frame calls; it is replaced only when another
    /// loader's Enter returns true.
    /// </summary>
    private WMultBatchLoader _currentLoader = null;
    public WMultBatchLoader currentLoader
    {
        get { return _currentLoader; }
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Uses the loader instance WEntry holds for T. Enter runs unless that loader is already
    /// current and unfinished (progress below 1); in that case true is returned without restarting
    /// it. A current loader at progress 1 is entered again.
    /// </summary>
    public bool EnterLoading<T>(params System.Object[] args) where T : WMultBatchLoader, new()
    {
        WMultBatchLoader loader = WEntry.instance.GetLogic<T>();
        if (loader != _currentLoader || loader.progress == 1)
        {
            if (loader.Enter(args))
            {
                _currentLoader = loader;
                return true;
            }
        }
        else
        {
            return true;
        }
        return false;
    }
    public bool EnterLoading(WMultBatchLoader loader, params System.Object[] args)
    {
        if (loader == null)
        {
            return false;
        }
        // Only the instance WEntry holds for this type is accepted, so a separately constructed
        // loader returns false.
        if (WEntry.instance.GetLogic(loader.GetType()) != loader)
        {
            return false;
        }
        if (loader != _currentLoader || loader.progress == 1)
        {
            if (loader.Enter(args))
            {
                _currentLoader = loader;
                return true;
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Frame calls reach the loader only while one is current.
    /// </summary>
    public override void DoUpdate()
    {
        if (_currentLoader != null)
        {
            _currentLoader.DoUpdate();
        }
    }
    public override void DoLateUpdate()
    {
        if (_currentLoader != null)
        {
            _currentLoader.DoLateUpdate();
        }
    }

    public override void DoOnGUI()
    {
        if (_currentLoader != null)
        {
            _currentLoader.DoOnGUI();
        }
    }
}
