/*
 * UI component whose GameObject is taken synchronously from the component pool by prefab name,
 * given the parent's layer, placed under the given transform with a reset local transform, and
 * handed back to the pool on destroy.
 */
using UnityEngine;

public class WPoolUIComponent : WUIComponent
{
    private string _prefabName;
    public string prefabName
    {
        get { return _prefabName; }
    }

    /// <summary>
    /// The pooled object goes to the base constructor, so the hierarchy lookup and rectTf are
    /// already set when this body runs.
    /// </summary>
    public WPoolUIComponent(string prefabName, Transform parent)
        : base(WEntry.instance.GetLogic<WComponentPool>().GetObjectSync<GameObject>(WEntry.instance.GetManager<WUIManager>().GetUIAssetShortPath(prefabName, UIAssetType.Component)))
    {
        _prefabName = prefabName;
        if (gameObject != null)
        {
            if (parent != null)
            {
                // The object takes the parent's layer.
                WTools.SetLayer(gameObject, parent.gameObject.layer, true);
            }
            if (gameObject.transform.parent != parent)
            {
                gameObject.transform.SetParent(parent);
            }
        }

        // Position, scale and rotation are reset, and the object activated, only when it has a
        // RectTransform.
        if (_rectTf != null)
        {
            _rectTf.localPosition = Vector3.zero;
            _rectTf.localScale = Vector3.one;
            _rectTf.localEulerAngles = Vector3.zero;
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The object is returned to the pool with ToPool before the base cleanup removes the language
    /// subscription.
    /// </summary>
    public override void DoDestroy()
    {
        WEntry.instance.GetLogic<WComponentPool>().RetrieveObject(gameObject, ERetrieveType.ToPool);
        base.DoDestroy();
    }
}
