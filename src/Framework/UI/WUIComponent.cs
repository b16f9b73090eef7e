/*
 * Logic wrapper around an existing UI GameObject that offers node lookup through WPanelHierarchy
 * and receives the config's language-change notifications from construction until DoDestroy or
 * finalization.
 */
using UnityEngine;

public class WUIComponent : WLogic
{
    private GameObject _gameObject;
    public GameObject gameObject
    {
        get
        {
            return _gameObject;
        }
    }

    protected RectTransform _rectTf;
    public RectTransform rectTf
    {
        get { return _rectTf; }
    }

    private WPanelHierarchy _panelHierarchy;

    /// <summary>
    /// A null object is accepted; lookups then return null and rectTf stays null.
    /// </summary>
    public WUIComponent(GameObject gb)
    {
        _gameObject = gb;
        if (_gameObject != null)
        {
            _panelHierarchy = _gameObject.GetComponent<WPanelHierarchy>();
            if (_panelHierarchy == null)
            {
                _panelHierarchy = _gameObject.AddComponent<WPanelHierarchy>();
                _panelHierarchy.RecrodPanel();
            }
            // Null when the object's transform is not a RectTransform.
            _rectTf = _gameObject.transform as RectTransform;
        }

        // The config event keeps a reference to this object until the handler is removed, so in
        // practice DoDestroy is what ends the subscription.
        WEntry.instance.config.onLanguageChange += UpdateLanguage;
    }

    ~WUIComponent()
    {
        WEntry.instance.config.onLanguageChange -= UpdateLanguage;
    }

    public override void DoDestroy()
    {
        WEntry.instance.config.onLanguageChange -= UpdateLanguage;
        base.DoDestroy();
    }

    /// <summary>
    /// Receives the new language on each change; the Unknown default only serves direct calls.
    /// </summary>
    public virtual void UpdateLanguage(SystemLanguage currentLanguage = SystemLanguage.Unknown)
    {
    }

    //填充指定节点
    public Transform FindComponentNode(string tfName)
    {
        if (_panelHierarchy != null)
        {
            return _panelHierarchy.FindNode(tfName);
        }
        return null;
    }

    //得到目标节点下的目标组件
    public T GetComponentInNode<T>(string tfName) where T : Component
    {
        Transform tf = FindComponentNode(tfName);
        if (tf != null)
        {
            return tf.GetComponent<T>();
        }
        return null;
    }
}
