/*
 * Owns the UI camera, the background camera and a screen-space-camera canvas, and manages panels
 * registered as logics. OpenPanel marks a panel as wanted and asks it to preload. The preload
 * callback opens the panel only if it is still wanted, then restacks the canvas children.
 * ClosePanel removes the panel from the wanted list and closes it. Frame hooks and language
 * changes reach only panels whose gameobject has been loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WUIManager : WLogicManager
{
    private Canvas _canvas;
    private Camera _camera;
    private Camera _bgCamera;
    private RuntimeAnimatorController _defaultAnimatorController;

    //已打开或请求打开的界面，按打开顺序
    private List<WPanel> _willOpenedPanelList = new List<WPanel>();

    public Canvas canvas
    {
        get { return _canvas; }
    }

    public Camera camera
    {
        get { return _camera; }
    }

    public Camera bgCamera
    {
        get { return _bgCamera; }
    }

    public RuntimeAnimatorController defaultAnimatorController
    {
        get { return _defaultAnimatorController; }
    }

    public WUIManager()
    {
        // Objects already in the scene are reused by name instead of duplicated, and each one is
        // kept across scene loads.
        _bgCamera = FindOrCreate<Camera>(WDefine.BG_CAMERA_NAME);
        _camera = FindOrCreate<Camera>(WDefine.UI_CAMERA_NAME);
        _canvas = FindOrCreate<Canvas>(WDefine.UI_CANVAS_NAME);
        _canvas.gameObject.layer = WDefine.Layer_UI;
        _canvas.renderMode = RenderMode.ScreenSpaceCamera;
        _canvas.worldCamera = _camera;
    }

    private static T FindOrCreate<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        if (go == null)
        {
            go = new GameObject(name);
        }
        GameObject.DontDestroyOnLoad(go);
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    public override void Initialize()
    {
        base.Initialize();
        AddLogic<WFirstLoadingPanel>();
        AddLogic<WOtherLoadingPanel>();
        WEntry.instance.config.onLanguageChange += OnLanguageChange;
    }

    /// <summary>
    /// Example: type Panel joins the resources bundle folder, the panel root and
    /// "name.prefab.bundle" with '/', then lowercases the result. An unlisted type leaves root
    /// null, which concatenates as an empty segment.
    /// </summary>
    public string GetUIAssetShortPath(string name, UIAssetType type = UIAssetType.Component)
    {
        string root = null;
        switch (type)
        {
            case UIAssetType.Panel:
                root = WDefine.panel_prefab_root;
                break;
            case UIAssetType.Component:
                root = WDefine.component_prefab_root;
                break;
            case UIAssetType.Atlas:
                root = WDefine.atlas_prefab_root;
                break;
        }
        return (WDefine.project_resources_bundle_folder_name + "/" + root + "/" + name + ".prefab.bundle").ToLower();
    }

    public T GetPanel<T>() where T : WPanel
    {
        return GetLogic(typeof(T)) as T;
    }

    public bool IsPanelWillOpened<T>() where T : WPanel
    {
        return IsPanelWillOpened(GetPanel<T>());
    }

    public bool IsPanelWillOpened(WPanel panel)
    {
        return _willOpenedPanelList.Contains(panel);
    }

    public void OpenPanel<T>(bool direct = false, Action<WPanel> onOpened = null, params object[] args) where T : WPanel
    {
        OpenPanel(typeof(T), direct, onOpened, args);
    }

    public void OpenPanel(Type panelType, bool direct = false, Action<WPanel> onOpened = null, params object[] args)
    {
        WPanel panel = GetLogic(panelType) as WPanel;
        // Removing and then adding moves a reopened panel to the end, so it counts as the newest
        // when depths are ordered.
        _willOpenedPanelList.Remove(panel);
        _willOpenedPanelList.Add(panel);
        panel.PreLoad((WPanel p) =>
        {
            // If ClosePanel runs between the request and the end of the preload, the panel is no
            // longer in the list, so the late callback does nothing.
            if (IsPanelWillOpened(p))
            {
                p.Open(direct, args);
                RefreshDepth();
                if (onOpened != null)
                {
                    onOpened(p);
                }
            }
        });
    }

    public void ClosePanel<T>(bool direct = false, Action<WPanel> onClosed = null) where T : WPanel
    {
        ClosePanel(typeof(T), direct, onClosed);
    }

    //不指定界面时关闭所有界面
    public void ClosePanel(Type panelType = null, bool direct = false, Action<WPanel> onClosed = null)
    {
        if (panelType == null)
        {
            // Walks backwards because each ClosePanel removes its own entry, so the newest panels
            // close first and onClosed fires once per panel.
            for (int i = _willOpenedPanelList.Count - 1; i >= 0; i--)
            {
                ClosePanel(_willOpenedPanelList[i].GetType(), direct, onClosed);
            }
            return;
        }
        // GetLogic can also match a registered subclass of panelType.
        WPanel panel = GetLogic(panelType) as WPanel;
        _willOpenedPanelList.Remove(panel);
        panel.Close(direct);
        if (onClosed != null)
        {
            onClosed(panel);
        }
    }

    //按 fixDepth 从低到高、同深度按打开顺序排列在画布下
    private void RefreshDepth()
    {
        List<WPanel> sortedList = new List<WPanel>(_willOpenedPanelList);
        // Example: A has depth 0 and opened first, B has depth 1, and C has depth 0 and opened
        // last; they sort as A, C, B. Moving each to the last sibling in that order leaves B drawn
        // on top.
        sortedList.Sort((a, b) => a.fixDepth != b.fixDepth
            ? a.fixDepth.CompareTo(b.fixDepth)
            : _willOpenedPanelList.IndexOf(a).CompareTo(_willOpenedPanelList.IndexOf(b)));
        for (int i = 0; i < sortedList.Count; i++)
        {
            // Panels that are still preloading have no gameobject yet and are skipped.
            if (sortedList[i].gameobject != null)
            {
                sortedList[i].gameobject.transform.SetAsLastSibling();
            }
        }
    }

    private void OnLanguageChange(SystemLanguage currentLanguage)
    {
        foreach (WLogic logic in loadedPanels)
        {
            (logic as WPanel).UpdateLanguage(currentLanguage);
        }
    }

    //只驱动已加载出实例的界面
    private IEnumerable<WLogic> loadedPanels
    {
        get
        {
            foreach (WLogic logic in _logicDict.Values)
            {
                // Every logic held by this manager is treated as a WPanel here.
                if ((logic as WPanel).gameobject != null)
                {
                    yield return logic;
                }
            }
        }
    }

    /// <summary>
    /// Unlike the base, only loaded panels get these frame calls; DoOnDrawGizmos, DoClean and
    /// DoDestroy still use the base versions over all logics.
    /// </summary>
    public override void DoUpdate()
    {
        foreach (WLogic logic in loadedPanels)
        {
            logic.DoUpdate();
        }
    }

    public override void DoFixedUpdate()
    {
        foreach (WLogic logic in loadedPanels)
        {
            logic.DoFixedUpdate();
        }
    }

    public override void DoLateUpdate()
    {
        foreach (WLogic logic in loadedPanels)
        {
            logic.DoLateUpdate();
        }
    }

    public override void DoOnGUI()
    {
        foreach (WLogic logic in loadedPanels)
        {
            logic.DoOnGUI();
        }
    }
}
