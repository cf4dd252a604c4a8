using UnityEngine;

/// <summary>
/// Three lazily created singletons: Singleton&lt;T&gt; for plain classes built with new T(), and
/// two MonoBehaviour variants that first look for an existing component in the scene and otherwise
/// create a GameObject named after the type. Only MonoSingleton marks its instance with
/// DontDestroyOnLoad, so it survives scene changes while UnityNormalSingleton's instance does not.
/// </summary>
public abstract class Singleton<T> where T : class, new()
{
    private static T _instance = null;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }

            return _instance;
        }
    }

    protected Singleton()
    {
    }
}

public class UnityNormalSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance = null;

    public static T Instance
    {
        get
        {
            // Because T is a MonoBehaviour, this uses Unity's null check, so a destroyed instance
            // is looked up or created again.
            if (_instance == null)
            {
                var instance = FindObjectOfType<T>();
                _instance = instance;
                if (instance == null)
                {
                    _instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                }
            }

            return _instance;
        }
    }
}

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance = null;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                var instance = FindObjectOfType<T>();
                _instance = instance;
                if (instance == null)
                {
                    _instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                }

                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }
}
