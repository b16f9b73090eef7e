/*
 * WSceneManager
 * **/
using UnityEngine;

public class WSceneManager : WLogicManager
{
    /// <summary>
    /// Set by a successful EnterScene and cleared by LeaveScene.
    /// </summary>
    private WScene _currentScene = null;

    public event System.Action<WScene> onEnterScene;
    public event System.Action<WScene> onLeaveScene;

    public WScene currentScene
    {
        get { return _currentScene; }
    }

    /// <summary>
    /// Resolves T to the instance WEntry holds and leaves all checks to the overload.
    /// </summary>
    public bool EnterScene<T>(WSceneLoader loader) where T : WScene, new()
    {
        return this.EnterScene(WEntry.instance.GetLogic<T>(), loader);

    }
    public bool EnterScene(WScene scene, WSceneLoader loader)
    {
        if (scene == null)
        {
            return false;
        }
        // Rejects any scene that is not the instance WEntry holds for its type.
        if (WEntry.instance.GetLogic(scene.GetType()) != scene)
        {
            return false;
        }

        // currentScene is switched before Enter runs, so code inside scene.Enter already sees the
        // new scene. If Enter fails, the previous scene is restored. The old scene is not cleaned
        // here; only LeaveScene runs DoClean.
        WScene oldScene = _currentScene;
        _currentScene = scene;

        if (scene.Enter(loader))
        {
            _currentScene = scene;
            if (onEnterScene != null)
            {
                onEnterScene(_currentScene);
            }
            return true;
        }
        else
        {
            _currentScene = oldScene;
            return false;
        }
    }
    /// <summary>
    /// Cleans the current scene, clears currentScene, and only then raises onLeaveScene with the
    /// old scene, so handlers already see currentScene as null. With no current scene nothing
    /// happens and no event fires.
    /// </summary>
    public void LeaveScene()
    {
        WScene oldScene = _currentScene;
        if (_currentScene != null)
        {
            _currentScene.DoClean();
        }
        _currentScene = null;

        if (oldScene != null)
        {
            if (onLeaveScene != null)
            {
                onLeaveScene(oldScene);
            }
        }
    }

    public override void DoUpdate()
    {
        if (_currentScene != null)
        {
            _currentScene.DoUpdate();
        }
    }
    public override void DoLateUpdate()
    {
        if (_currentScene != null)
        {
            _currentScene.DoLateUpdate();
        }
    }

    public override void DoOnGUI()
    {
        if (_currentScene != null)
        {
            _currentScene.DoOnGUI();
        }
    }
}
