/*
 * Gives one scene-persistent instance of component T, found or made on first access. Instance
 * first reuses a T already in the scene. Failing that, it instantiates the prefab at
 * Resources/Singleton/ plus the type name, or adds T to a bare GameObject. Either way the object's
 * root is marked DontDestroyOnLoad. The static state is separate for each T.
 */
using UnityEngine;

public class PrefabSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static object _lock = new object();
    private static T _instance;
    /// <summary>
    /// Set once a new object is spawned; Instance never spawns again, even if that object is
    /// destroyed.
    /// </summary>
    private static bool created = false;
    /// <summary>
    /// Set by any OnDestroy of a T and never reset; after that, Instance just returns the stored
    /// reference.
    /// </summary>
    private static bool applicationIsQuitting = false;

    protected virtual void Awake()
    {
        // Reading Instance makes an object placed in the scene register itself and become
        // persistent at Awake.
        T temp = Instance;
    }

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                Debug.Log("[Singleton] Instance '" + typeof(T) +
                    "' already destroyed on application quit." +
                    " Won't create again.");
                return _instance;
            }

            lock (_lock)
            {
                if (_instance == null && !created)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // With duplicates, the first one found is returned without being renamed or
                    // made persistent.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopenning the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        created = true;
                        GameObject prefab = Resources.Load<GameObject>("Singleton/" + typeof(T).Name);

                        if (prefab != null)
                        {
                            _instance = (Instantiate(prefab) as GameObject).GetComponent<T>();
                        }
                        else
                        {
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                        }

                        _instance.gameObject.name = "~" + typeof(T);
                        Debug.Log("[Singleton] An instance of " + typeof(T) +
                            " is needed in the scene, so '" + _instance.gameObject.name +
                            "' was created with DontDestroyOnLoad.");
                    }
                    else
                    {
                        _instance.gameObject.name = "~" + typeof(T);
                        Debug.Log("[Singleton] Using instance already created: " +
                            _instance.gameObject.name);
                    }

                    // The root is used because DontDestroyOnLoad acts on root objects.
                    DontDestroyOnLoad(_instance.transform.root.gameObject);
                }

                return _instance;
            }
        }
    }

    public virtual void OnDestroy()
    {
        applicationIsQuitting = true;
    }
}
