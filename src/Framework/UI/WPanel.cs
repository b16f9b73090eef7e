/*
 * Top-level panel backed by a named prefab placed under the UI manager's canvas, with an optional
 * fixed depth, that owns sub-panels sharing its GameObject. PreLoad gathers the panel prefab and
 * every asset path that the panel and its sub-panels report, asks the matching pools to preload
 * each, and once the last pending path reports back, PreLoadComplete attaches the GameObject and
 * fires the queued callbacks. Open and Close change state directly or route through WUIManager
 * depending on IsPanelWillOpened. Sub-panels follow the parent's open, close, language, update and
 * GUI calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class WPanel : WBasePanel
{
    private string _prefabName = string.Empty;
    public string prefabName
    {
        get { return _prefabName; }
    }

    /// <summary>
    /// int.MinValue is the default when no depth is passed; WBaseLoadingPanel passes 1000.
    /// </summary>
    private int _fixDepth = int.MinValue;
    public int fixDepth
    {
        get { return _fixDepth; }
    }

    protected List<WSubPanel> _subPanels = new List<WSubPanel>();
    /// <summary>
    /// Records whether each sub-panel opens together with the parent; only the first registration
    /// of a sub-panel sets it.
    /// </summary>
    private Dictionary<WSubPanel, bool> _subPanels2isDirectOpen = new Dictionary<WSubPanel, bool>();

    public WPanel(string prefabName, int fixDepth = int.MinValue)
    {
        _prefabName = prefabName;
        _fixDepth = fixDepth;
    }

    public override void OnPrefabLoadBack(string shortPath, UnityEngine.Object asset, params System.Object[] args)
    {
        // A missing asset is replaced by an empty GameObject named after the type with a _FailBack
        // suffix, so the panel always has an object to configure.
        GameObject go = asset as GameObject;
        if (go == null)
        {
            go = new GameObject(this.GetType() + "_FailBack");
        }
        go.transform.SetParent(WEntry.instance.GetManager<WUIManager>().canvas.transform);
        WTools.SetLayer(go, go.transform.parent.gameObject.layer, true);
        // As first sibling the panel is drawn before, and therefore behind, the canvas's other
        // children at this point.
        go.transform.SetAsFirstSibling();
        // Renaming to prefabName lets the later canvas.transform.Find(prefabName) lookups in
        // PreLoad and PreLoadComplete find this object.
        go.name = prefabName;
        base.OnPrefabLoadBack(shortPath, go, args);

        //自身填充
        if (this.panelHierarchy != null)
        {
            // Stretches a RectTransform to fill its parent: anchors 0 to 1, zero size delta and
            // position, centred pivot, no rotation and unit scale.
            RectTransform rectTf = this.gameobject.transform as RectTransform;
            if (rectTf != null)
            {
                rectTf.anchoredPosition3D = Vector3.zero;
                rectTf.sizeDelta = Vector2.zero;
                rectTf.anchorMin = Vector2.zero;
                rectTf.anchorMax = Vector2.one;
                rectTf.pivot = Vector2.one * 0.5f;
                rectTf.localEulerAngles = Vector3.zero;
                rectTf.localScale = Vector3.one;
            }
            else
            {
                this.gameobject.transform.localPosition = Vector3.zero;
                this.gameobject.transform.localRotation = Quaternion.identity;
                this.gameobject.transform.localScale = Vector3.one;
            }
        }

        //子界面数据回调
        for (int i = 0; i < _subPanels.Count; i++)
        {
            // Each sub-panel runs its own WBasePanel setup, so it ends up with its own references
            // to the hierarchy, CanvasGroup and Animator and runs its own DoStart.
            _subPanels[i].OnPrefabLoadBack(shortPath, asset, args);
        }

        // Applies the configured current language once the prefab is in place.
        this.UpdateLanguage(WEntry.instance.config.currentLanguage);
    }

    public override List<string> ParsePreLoadComponents(params System.Object[] args)
    {
        // The parent's paths come first and each sub-panel's are appended. Sub-panels receive no
        // args. Duplicates are kept here and filtered out in PreLoad.
        List<string> ret = base.ParsePreLoadComponents(args);
        for (int i = 0; i < _subPanels.Count; i++)
        {
            ret.AddRange(_subPanels[i].ParsePreLoadComponents());
        }
        return ret;
    }
    public override List<string> ParsePreLoadTextures(params System.Object[] args)
    {
        List<string> ret = base.ParsePreLoadTextures(args);
        for (int i = 0; i < _subPanels.Count; i++)
        {
            ret.AddRange(_subPanels[i].ParsePreLoadTextures());
        }
        return ret;
    }
    public override List<string> ParsePreLoadUIEffects(params System.Object[] args)
    {
        List<string> ret = base.ParsePreLoadUIEffects(args);
        for (int i = 0; i < _subPanels.Count; i++)
        {
            ret.AddRange(_subPanels[i].ParsePreLoadUIEffects());
        }
        return ret;
    }

    /// <summary>
    /// Callbacks waiting for the current preload; PreLoadComplete clears the list before invoking
    /// them.
    /// </summary>
    private List<Action<WPanel>> _preloadCallBackList = new List<Action<WPanel>>();//预加载回调
    /// <summary>
    /// Holds paths that have been requested but not yet reported back. It stops a pending path from
    /// being requested twice, and reaching zero entries triggers completion.
    /// </summary>
    private List<string> _inPreloadingAssetPathList = new List<string>();//记录预加载的路径，便于通知加载回调
    /// <summary>
    /// Calls made during one preload share the same state. Each callback is queued, only paths not
    /// already pending are requested, and all queued callbacks fire together at completion.
    /// </summary>
    public void PreLoad(Action<WPanel> callback = null, params System.Object[] args)
    {
        if (callback != null)
        {
            _preloadCallBackList.Add(callback);
        }

        //预加载皮肤单独处理
        if (this.gameobject == null)
        {
            //先检查一下用户是否自行将界面实例化到了场景中
            Transform tf = WEntry.instance.GetManager<WUIManager>().canvas.transform.Find(prefabName);
            // If a child named prefabName already sits on the canvas, the panel prefab is not
            // requested; PreLoadComplete attaches that child instead.
            if (tf == null)
            {
                string shortPath = WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath(_prefabName, UIAssetType.Panel);
                if (_inPreloadingAssetPathList.Contains(shortPath) == false)
                {
                    WEntry.instance.GetLogic<WPanelPool>().Preload(shortPath, 1, OnPreloadingCallBack);
                    _inPreloadingAssetPathList.Add(shortPath);
                }
            }
        }

        List<string> preloadAssetPathList = ParsePreLoadComponents(args);
        for (int i = 0, imax = preloadAssetPathList.Count; i < imax; ++i)
        {
            if (_inPreloadingAssetPathList.Contains(preloadAssetPathList[i]) == false)
            {
                // Component, texture and UI effect paths each go to their own pool, with the same
                // completion callback.
                WEntry.instance.GetLogic<WComponentPool>().Preload(preloadAssetPathList[i], 1, OnPreloadingCallBack);
                _inPreloadingAssetPathList.Add(preloadAssetPathList[i]);
            }
        }

        preloadAssetPathList = ParsePreLoadTextures(args);
        for (int i = 0, imax = preloadAssetPathList.Count; i < imax; ++i)
        {
            if (_inPreloadingAssetPathList.Contains(preloadAssetPathList[i]) == false)
            {
                WEntry.instance.GetLogic<WTexturePool>().Preload(preloadAssetPathList[i], 1, OnPreloadingCallBack);
                _inPreloadingAssetPathList.Add(preloadAssetPathList[i]);
            }
        }

        preloadAssetPathList = ParsePreLoadUIEffects(args);
        for (int i = 0, imax = preloadAssetPathList.Count; i < imax; ++i)
        {
            if (_inPreloadingAssetPathList.Contains(preloadAssetPathList[i]) == false)
            {
                WEntry.instance.GetLogic<WUIEffectPool>().Preload(preloadAssetPathList[i], 1, OnPreloadingCallBack);
                _inPreloadingAssetPathList.Add(preloadAssetPathList[i]);
            }
        }

        // If nothing is pending, completion is scheduled through WCallBackManager instead of
        // running inline. If paths from an earlier call are still pending, the new callback just
        // waits for them.
        if (_inPreloadingAssetPathList.Count == 0)
        {
            WEntry.instance.GetManager<WCallBackManager>().AddCallBack(0, (objs) =>
            {
                PreLoadComplete();
            });
        }
    }
    private void OnPreloadingCallBack(string shortPath, System.Object[] args)
    {
        // Removes the reported path; once no paths remain, the preload completes.
        if (_inPreloadingAssetPathList.Contains(shortPath) == true)
        {
            _inPreloadingAssetPathList.Remove(shortPath);
        }
        if (_inPreloadingAssetPathList.Count == 0)
        {
            PreLoadComplete();
        }
    }
    private void PreLoadComplete()
    {
        // The GameObject is attached only once. A prefab-named child already on the canvas takes
        // priority over a copy taken synchronously from the panel pool.
        if (this.gameobject == null)
        {
            string shortPath = WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath(_prefabName, UIAssetType.Panel);

            //先检查一下用户是否自行将界面实例化到了场景中
            Transform tf = WEntry.instance.GetManager<WUIManager>().canvas.transform.Find(prefabName);
            if (tf != null)
            {
                this.OnPrefabLoadBack(shortPath, tf.gameObject);
            }
            else
            {
                this.OnPrefabLoadBack(shortPath, WEntry.instance.GetLogic<WPanelPool>().GetObjectSync<GameObject>(shortPath));
            }
        }

        // Callbacks are copied and the list cleared before invoking, so a callback that calls
        // PreLoad again queues into the fresh list instead of the one being iterated.
        Action<WPanel>[] callbackArr = new Action<WPanel>[_preloadCallBackList.Count];
        _preloadCallBackList.CopyTo(callbackArr);
        _preloadCallBackList.Clear();
        foreach (Action<WPanel> callback in callbackArr)
        {
            callback(this);
        }
    }

    public override void UpdateLanguage(SystemLanguage currentLanguage)
    {
        base.UpdateLanguage(currentLanguage);
        for (int i = 0; i < _subPanels.Count; i++)
        {
            // Only sub-panels that are opened or opening receive the new language.
            if (_subPanels[i].isOpened == true || _subPanels[i].isOpening == true)
            {
                _subPanels[i].UpdateLanguage(currentLanguage);
            }
        }
    }

    public override void Open(bool direct = false, params object[] args)
    {
        // Does nothing if the panel is already opened or opening. If IsPanelWillOpened reports
        // this panel, it changes state here; otherwise the request goes to WUIManager.OpenPanel
        // with this panel's type.
        if (this.isOpened == false && this.isOpening == false)
        {
            if (WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened(this) == true)
            {
                base.Open(direct, args);
                for (int i = 0; i < _subPanels.Count; i++)
                {
                    // A sub-panel opens with the parent only if it was registered with
                    // isDirectOpen true, and it receives the same direct flag and args.
                    if (_subPanels2isDirectOpen.ContainsKey(_subPanels[i]) && _subPanels2isDirectOpen[_subPanels[i]] == true)
                    {
                        _subPanels[i].Open(direct, args);
                    }
                }
            }
            else
            {
                WEntry.instance.GetManager<WUIManager>().OpenPanel(this.GetType(), false, null, args);
            }
        }
    }

    public override void Close(bool direct = false)
    {
        // Acts only on opened or opening panels. The panel closes here when IsPanelWillOpened is
        // false and goes through WUIManager.ClosePanel otherwise. Any opened or opening sub-panels
        // close with it.
        if (this.isOpened == true || this.isOpening == true)
        {
            if (WEntry.instance.GetManager<WUIManager>().IsPanelWillOpened(this) == false)
            {
                base.Close(direct);
                for (int i = 0; i < _subPanels.Count; i++)
                {
                    if (_subPanels[i].isOpened == true || _subPanels[i].isOpening == true)
                    {
                        _subPanels[i].Close(direct);
                    }
                }
            }
            else
            {
                WEntry.instance.GetManager<WUIManager>().ClosePanel(this.GetType(), false, null);
            }
        }
    }

    /// <summary>
    /// Sub-panels receive update and GUI calls unless they are closed.
    /// </summary>
    public override void DoUpdate()
    {
        base.DoUpdate();
        for (int i = 0; i < _subPanels.Count; i++)
        {
            if (_subPanels[i].isClosed == false)
            {
                _subPanels[i].DoUpdate();
            }
        }
    }
    public override void DoOnGUI()
    {
        base.DoOnGUI();
        for (int i = 0; i < _subPanels.Count; i++)
        {
            if (_subPanels[i].isClosed == false)
            {
                _subPanels[i].DoOnGUI();
            }
        }
    }

    /// <summary>
    /// Registering the same sub-panel twice has no effect, and the isDirectOpen flag from the first
    /// call is kept.
    /// </summary>
    protected void AddSubDailog(WSubPanel sub, bool isDirectOpen = true)
    {
        if (_subPanels.Contains(sub) == false)
        {
            _subPanels.Add(sub);
        }
        if (_subPanels2isDirectOpen.ContainsKey(sub) == false)
        {
            _subPanels2isDirectOpen.Add(sub, isDirectOpen);
        }
    }

    /// <summary>
    /// Matches the exact type only, so a subclass of T is not returned. The first match wins, and
    /// null is returned when there is none.
    /// </summary>
    public T GetSubPanel<T>() where T : WSubPanel
    {
        for (int i = 0, imax = _subPanels.Count; i < imax; ++i)
        {
            if (_subPanels[i].GetType() == typeof(T))
            {
                return _subPanels[i] as T;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same exact-type match; opening counts as opened, and an unregistered type gives
    /// false.
    /// </summary>
    public bool IsSubPanelOpened<T>() where T : WSubPanel
    {
        for (int i = 0, imax = _subPanels.Count; i < imax; ++i)
        {
            if (_subPanels[i].GetType() == typeof(T))
            {
                return (_subPanels[i].isOpened == true || _subPanels[i].isOpening == true);
            }
        }

        return false;
    }
}
