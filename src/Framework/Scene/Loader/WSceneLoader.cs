/*
 * Base for loaders that switch to a scene. Enter reads the target scene's row, plans the batches,
 * leaves the current scene and records the target. When all batches finish, LoadComplete clears
 * the dependency bundle list and enters the recorded scene.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class WSceneLoader : WMultBatchLoader
{   //--开放出来
    protected WScene _scene;
    protected SceneRowData _sceneRowData;

    private AsyncOperation _asyncOperation;

    protected WSceneLoader() //非单例
    {
    }

    public WScene scene
    {
        get
        {
            return _scene;
        }
    }

    public SceneRowData sceneRowData
    {
        get
        {
            return _sceneRowData;
        }
    }

    //进入
    public override bool Enter(params object[] args)
    {
        // args[0] must be a WScene and args[1] a row id that int.Parse accepts as text; with fewer
        // than two arguments Enter returns false.
        if (args != null && args.Length > 1)
        {
            WScene scene = args[0] as WScene;
            SceneRowData sceneRawData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<SceneSheetData>().GetRowData(int.Parse(args[1].ToString()));

            if (scene == null)
            {
                return false;
            }

            //当前加载场景的名字
            string activeSceneName = SceneManager.GetActiveScene().name;
            //正在载入的场景名字
            string loadingSceneName = sceneRawData == null ? activeSceneName : Path.GetFileNameWithoutExtension(sceneRawData.scenePath.Replace(".unity",string.Empty));
       
            //当前场景与将要进入的场景名称不一致
            if (activeSceneName != loadingSceneName)
            {
                // Example: a scene path of "Scenes/Battle.unity" gives "Battle". If that differs
                // from the active scene, scene bundles plus the scene take 0.75 of progress and
                // other assets 0.25; otherwise other assets take all of it. A missing row counts
                // as the active scene.
                AddLoader(new WSceneBatchLoader(loadingSceneName, 0.75f, LoadSceneAssets));
                AddLoader(new WBatchLoader(0.25f, LoadOtherAssets));
            }
            else
            {
                AddLoader(new WBatchLoader(1, LoadOtherAssets));
            }

            // Loaders are added before base.Enter because AddLoader accepts them only in the
            // Waiting state that Enter leaves.
            if (base.Enter(args))
            {
                //切换清场
                WEntry.instance.GetManager<WSceneManager>().LeaveScene();

                  
                // These are stored after the batches are queued. LoadSceneAssets reads
                // _sceneRowData only later, when its batch starts in DoUpdate.
                _scene = scene;
                _sceneRowData = sceneRawData;

                return true;
            }
        }
        return false;
    }

    //资源加载
    protected void LoadSceneAssets()
    {
        // Requests every bundle of the scene path from the last entry down to index 0, none with a
        // callback.
        List<BundleInfo> infoList = _sceneRowData.scenePath.GetAssetDependInfoList();
        for (int i = infoList.Count - 1; i >= 0; i--)
        {            
                WEntry.instance.GetManager<WLoadManager>().LoadBundle(infoList[i], null, true, false, false);
        }
    }

    /// <summary>
    /// Loads the other assets.
    /// </summary>
    protected virtual void LoadOtherAssets()
    {
    }

    //加载完成
    protected override void LoadComplete()
    {
        base.LoadComplete();

        WEntry.instance.GetManager<WLoadManager>().ClearDependBundleList();

        WEntry.instance.GetManager<WSceneManager>().EnterScene(_scene, this);
    }
}
