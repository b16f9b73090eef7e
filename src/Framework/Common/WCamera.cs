/*
 * Wraps a Unity Camera in a WGameObject, either taking the Camera from the passed camera's
 * GameObject or adding a new Camera to its own transform. A subclass can supply a camera state
 * machine through CreateMachine. The machine is initialized in the constructor and then follows
 * every update, GUI, clean and destroy call. A WCameraFader component is found or added lazily the
 * first time the fader property, FadeIn or FadeOut needs it. DoDestroy tears down the machine, the
 * fader and, for self-created cameras only, the Camera component.
 */
using UnityEngine;

public abstract class WCamera : WGameObject
{
    #region Data
    private Camera _camera;
    private WCameraMachine _machine;
    #endregion
    public WCamera(Camera cam = null)
        : base(null, cam != null ? cam.transform : null)
    {
        // With no specifyTransfram, a fresh Camera is added here and the GameObject is renamed to
        // the concrete type name; otherwise the existing Camera on that GameObject is reused.
        if (specifyTransfram == null)
        {
            _camera = transform.gameObject.AddComponent<Camera>();
            transform.gameObject.name= GetType().ToString();
        }
        else
        {
            _camera = specifyTransfram.gameObject.GetComponent<Camera>();
        }
        // CreateMachine runs inside this base constructor, so an override sees the subclass's
        // field initializers but not anything its own constructor body assigns.
        _machine = CreateMachine();
        if (_machine != null)
        {
            _machine.Initialize();
        }
    }

    public Camera camera { get { return _camera; } }

    public WCameraMachine machine
    {
        get
        {
            return _machine;
        }
    }



    /// <summary>
    /// The default null means no machine, and every forwarding call below is skipped.
    /// </summary>
    protected virtual WCameraMachine CreateMachine()
    {
        return null;
    }

    #region Camera Fader
    private WCameraFader _fader;

    /// <summary>
    /// Returns null once _camera is gone, for example after DoDestroy.
    /// </summary>
    public WCameraFader fader
    {
        get
        {
            if (_camera != null)
            {
                if (_fader == null)
                {
                    _fader = _camera.GetComponent<WCameraFader>();
                    if (_fader == null)
                    {
                        _fader = _camera.gameObject.AddComponent<WCameraFader>();
                    }
                }
            }
            return _fader;
        }
    }

    /// <summary>
    /// Does nothing without a camera; otherwise it reuses, finds or adds the fader the same way as
    /// the fader property.
    /// </summary>
    public void FadeIn(float duration = 4, bool rePlay = false)
    {
        if (_camera != null)
        {
            if (_fader == null)
            {
                _fader = _camera.GetComponent<WCameraFader>();
                if (_fader == null)
                {
                    _fader = _camera.gameObject.AddComponent<WCameraFader>();
                }
            }
            _fader.FadeIn(duration, rePlay);
        }
    }

    public void FadeOut(float duration = 4, bool rePlay = false)
    {
        if (_camera != null)
        {
            if (_fader == null)
            {
                _fader = _camera.GetComponent<WCameraFader>();
                if (_fader == null)
                {
                    _fader = _camera.gameObject.AddComponent<WCameraFader>();
                }
            }
            _fader.FadeOut(duration, rePlay);
        }
    }
    #endregion


    #region DoUpdate DoClean


    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_machine != null)
        {
            _machine.DoUpdate();
        }
    }

    public override void DoFixedUpdate()
    {
        base.DoFixedUpdate();
        if (_machine != null)
        {
            _machine.DoFixedUpdate();
        }
    }

    public override void DoLateUpdate()
    {
        base.DoLateUpdate();
        if (_machine != null)
        {
            _machine.DoLateUpdate();
        }
    }

    public override void DoOnGUI()
    {
        base.DoOnGUI();
        if (_machine != null)
        {
            _machine.DoOnGUI();
        }
    }

    /// <summary>
    /// The machine is cleaned before the base, the reverse of the update order.
    /// </summary>
    public override void DoClean()
    {
        if (_machine != null)
        {
            _machine.DoClean();
        }
        base.DoClean();
    }

    /// <summary>
    /// The isDestroyed guard makes repeat calls no-ops. The fader is destroyed in every case, but
    /// the Camera only when this object added it, so a passed-in camera keeps its component.
    /// </summary>
    public override void DoDestroy()
    {
        if (isDestroyed) return;
        if (_machine != null)
        {
            _machine.DoDestroy();
        }
        _machine = null;
        if (_fader != null)
        {
            GameObject.DestroyImmediate(_fader);
        }
        _fader = null;
        if (specifyTransfram == null)
        {
            GameObject.DestroyImmediate(_camera);
        }
        _camera = null;
        base.DoDestroy();
    }

    #endregion
}
