/*
 * Base for UI panels that ties a loaded prefab GameObject to an animator wrapper and a panel state
 * machine with opening, opened, closing and closed states. The constructor builds the machine
 * through the overridable CreateMachine and listens for state entries, turning entry into an
 * opened or closed state into the Opened or Closed hooks. OnPrefabLoadBack attaches hierarchy
 * lookup, a CanvasGroup and an Animator, leaves the object inactive and non-interactive, then
 * calls DoStart. Frame calls go to the animator first and then the machine, and DoDestroy hands
 * the GameObject to the panel pool for destruction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class WBasePanel : WLogic
{
    private GameObject _gameobject;
    private WPanelHierarchy _panelHierarchy;

    private WAnimator _wAnimator;
    private CanvasGroup _canvasGroup;
    private WBasePanelMachine _machine;

    public GameObject gameobject
    {
        get
        {
            return _gameobject;
        }
    }
    public WPanelHierarchy panelHierarchy
    {
        get
        {
            return _panelHierarchy;
        }
    }

    /// <summary>
    /// These state queries test the machine's current trunk state; before any state is entered only
    /// isClosed is true.
    /// </summary>
    public bool isOpened
    {
        get
        {
            return _machine.currentTrunkState != null && _machine.isInState<WBasePanelOpenedState>() == true;
        }
    }

    public bool isClosed
    {
        get
        {
            return _machine.currentTrunkState == null || _machine.isInState<WBasePanelClosedState>() == true;
        }
    }

    public bool isOpening
    {
        get
        {
            return _machine.currentTrunkState != null && _machine.isInState<WBasePanelOpeningState>() == true;
        }
    }

    public bool isClosing
    {
        get
        {
            return _machine.currentTrunkState != null && _machine.isInState<WBasePanelClosingState>() == true;
        }
    }

    public WAnimator wAnimator
    {
        get
        {
            return _wAnimator;
        }
    }

    public CanvasGroup canvasGroup
    {
        get
        {
            return _canvasGroup;
        }
    }

    public WBasePanelMachine machine
    {
        get
        {
            return _machine;
        }
    }

    /// <summary>
    /// CreateMachine is virtual and called from this constructor, so an override runs before the
    /// derived constructor body and cannot rely on anything that body sets.
    /// </summary>
    public WBasePanel()
    {
        _wAnimator = new WAnimator();
        _machine = CreateMachine();
        if (_machine != null)
        {
            _machine.Initialize();
            _machine.onEnterState += OnMachineEnter;
        }
        else
        {
            Debug.LogError("WBasePanel 的状态机为 null !");
        }
    }

    protected virtual WBasePanelMachine CreateMachine()
    {
        return new WBasePanelMachine(this);
    }

    /// <summary>
    /// Subclasses of the opened and closed states also trigger the hooks; entering the opening or
    /// closing state triggers neither.
    /// </summary>
    private void OnMachineEnter(System.Type stateType)
    {
        if (stateType == typeof(WBasePanelOpenedState) || stateType.IsSubclassOf(typeof(WBasePanelOpenedState)))
        {
            Opened();
        }
        else if (stateType == typeof(WBasePanelClosedState) || stateType.IsSubclassOf(typeof(WBasePanelClosedState)))
        {
            Closed();
        }
    }

    /// <summary>
    /// If the asset is null or not a GameObject, only an error is logged. DoStart still runs, with
    /// gameobject, canvasGroup and panelHierarchy left unset.
    /// </summary>
    public virtual void OnPrefabLoadBack(string shortPath, UnityEngine.Object asset, params System.Object[] args)
    {
        _gameobject = asset as GameObject;
        if (_gameobject != null)
        {
            _panelHierarchy = _gameobject.GetComponent<WPanelHierarchy>();
            // A missing WPanelHierarchy is added and RecrodPanel is called on it before FindUINode
            // relies on it.
            if (_panelHierarchy == null)
            {
                _panelHierarchy = _gameobject.AddComponent<WPanelHierarchy>();
                _panelHierarchy.RecrodPanel();
            }

            _canvasGroup = _gameobject.GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
            {
                _canvasGroup = _gameobject.AddComponent<CanvasGroup>();
            }
            // The panel starts inactive, non-interactive and transparent to raycasts.
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _gameobject.SetActive(false);

            _wAnimator.animator = _gameobject.GetComponent<Animator>();
            if(_wAnimator.animator == null)
            {
                _wAnimator.animator = _gameobject.AddComponent<Animator>();
            }
            // Unscaled time keeps panel animations running while Time.timeScale is 0.
            _wAnimator.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            if (_wAnimator.animator.runtimeAnimatorController == null)
			{
                // The UI manager's default controller is used only when the prefab has none of its
                // own.
                _wAnimator.animator.runtimeAnimatorController = WEntry.instance.GetManager<WUIManager>().defaultAnimatorController;
			}
			_wAnimator.animator.enabled = true;
        }
        else
        {
            Debug.LogError("界面" + this.GetType() + "的GameObjec不存在！");
        }
        DoStart();
    }

    public virtual void DoStart()
    {

    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        _wAnimator.DoUpdate();
        if (_machine != null)
        {
            _machine.DoUpdate();
        }
    }
    public override void DoFixedUpdate()
    {
        base.DoFixedUpdate();
        _wAnimator.DoFixedUpdate();
        if (_machine != null)
        {
            _machine.DoFixedUpdate();
        }
    }
    public override void DoLateUpdate()
    {
        base.DoLateUpdate();
        _wAnimator.DoLateUpdate();
        if (_machine != null)
        {
            _machine.DoLateUpdate();
        }
    }
    public override void DoOnGUI()
    {
        base.DoOnGUI();
        _wAnimator.DoOnGUI();
        if (_machine != null)
        {
            _machine.DoOnGUI();
        }
    }
    public override void DoOnDrawGizmos()
    {
        base.DoOnDrawGizmos();
        _wAnimator.DoOnDrawGizmos();
        if (_machine != null)
        {
            _machine.DoOnDrawGizmos();
        }
    }

    /// <summary>
    /// These hooks return empty lists by default. Subclasses return asset short paths, which
    /// WPanel.PreLoad then requests from the matching pools.
    /// </summary>
    public virtual List<string> ParsePreLoadTextures(params System.Object[] args)
    {
        return new List<string>();
    }
    public virtual List<string> ParsePreLoadUIEffects(params System.Object[] args)
    {
        return new List<string>();
    }
    public virtual List<string> ParsePreLoadComponents(params System.Object[] args)
    {
        return new List<string>();
    }

    public virtual void UpdateLanguage(SystemLanguage currentLanguage)
    {
    }

    /// <summary>
    /// When direct is true or animation is disabled on the wrapper, the panel skips the opening
    /// state and enters opened at once, so Opened runs immediately.
    /// </summary>
    public virtual void Open(bool direct = false, params System.Object[] args) 
	{
        if (direct == true || !_wAnimator.enableAmination)
        {
            _machine.Enter<WBasePanelOpenedState>(null);
        }
        else
        {
            _machine.Enter<WBasePanelOpeningState>(null);
        }
	}
    protected virtual void Opened()
    {
        Debug.Log(this.GetType() + " opened ");
    }

    /// <summary>
    /// Mirrors Open: the panel enters closed directly when direct is true or animation is off, and
    /// passes through closing otherwise.
    /// </summary>
    public virtual void Close(bool direct = false)
    {
        if (direct == true || !_wAnimator.enableAmination)
        {
			_machine.Enter<WBasePanelClosedState>(null);
        }
        else
        {
			_machine.Enter<WBasePanelClosingState>(null);
        }

    }
    protected virtual void Closed()
    {
        Debug.Log(this.GetType() + " closed ");
    }

    /// <summary>
    /// Unsubscribes before destroying the machine. Afterwards both the machine and animator
    /// references are null, so the panel must receive no further frame calls.
    /// </summary>
    public override void DoDestroy()
    {
        if (_machine != null)
        {
            _machine.onEnterState -= OnMachineEnter;
            _machine.DoDestroy();
        }
        _machine = null;

        _wAnimator.DoDestroy();
        _wAnimator = null;

        WEntry.instance.GetLogic<WPanelPool>().RetrieveObject(_gameobject, ERetrieveType.ToDestroy);
    }

    /// <summary>
    /// Returns null until a GameObject with a hierarchy has been attached.
    /// </summary>
    protected Transform FindUINode(string tfName)
    {
        if (_panelHierarchy != null)
        {
            return _panelHierarchy.FindNode(tfName);
        }
        return null;
    }

    //得到目标节点下的目标组件
    protected T GetComponentInNode<T>(string tfName) where T : Component
    {
        Transform tf = FindUINode(tfName);
        if (tf != null)
        {
            return tf.GetComponent<T>();
        }
        return null;
    }
}
