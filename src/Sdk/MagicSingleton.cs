/*
 * Lazy singleton: when no live instance exists, accessing Instance creates a GameObject named
 * after T, keeps it across scene loads and adds T to it.
 */
using UnityEngine;

public class MagicSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}
