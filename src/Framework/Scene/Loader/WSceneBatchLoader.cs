/*
 * Batch loader whose init step loads a Unity scene by name once its bundles are ready, and which
 * counts as initialised when that scene is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class WSceneBatchLoader : WBatchLoader
{
    private float _initingProgress;

    private AsyncOperation _asyncOperationn;

    private string _sceneName;

    public WSceneBatchLoader(string sceneName,float requestProgress, Action assetParseDelegate):base(requestProgress, assetParseDelegate, true)
    {
        _sceneName = sceneName;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();

        if (_asyncOperationn != null)
        {
            // GetInitingProgress caps the operation's own progress below 1, so only a matching
            // active scene name ends the init step. Because this check runs after base.DoUpdate,
            // the Completed state follows on the next update.
            if (SceneManager.GetActiveScene().name == _sceneName)
            {
                _asyncOperationn = null;
                _initingProgress = 1;
            }
        }
    }

    protected override void DoAssetIniting()
    {
        base.DoAssetIniting();
        _asyncOperationn = SceneManager.LoadSceneAsync(_sceneName);
    }


    protected override float GetInitingProgress()
    {
        if (_asyncOperationn != null)
        {
            // Example: an operation progress of 0.9 gives 0.891.
            _initingProgress = _asyncOperationn.progress * 0.99f;
        }

        return _initingProgress;
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        _asyncOperationn = null;
        _sceneName = string.Empty;
        _initingProgress = 0;
    }
}
