/*
 * Provides one root object named "Pool" that survives scene loads, reusing an existing object
 * found by that name.
 */
using UnityEngine;

public class WPoolManager : WLogicManager
{
    public const string POOL_GAMEOBJECT_NAME = "Pool";


    private GameObject _poolGroupRoot;

    public WPoolManager()
    {
        _poolGroupRoot = GameObject.Find(POOL_GAMEOBJECT_NAME);
        if(_poolGroupRoot == null)
        {
            _poolGroupRoot = new GameObject(POOL_GAMEOBJECT_NAME);
            // The layer is set only on a root created here; a found root keeps its own layer.
            _poolGroupRoot.layer = (int)ERenderLayer.RL_RenderObj;
        }
        GameObject.DontDestroyOnLoad(_poolGroupRoot);
    }

    public GameObject poolGroupRoot { get { return _poolGroupRoot; } }
}
