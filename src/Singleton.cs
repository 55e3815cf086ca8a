/*
 * A generic base that gives each MonoBehaviour subclass T one shared instance, read through
 * Instance. The first read looks for an existing T in the scene, or else creates a new GameObject
 * carrying T, and marks its root DontDestroyOnLoad. Later reads return the cached reference. Awake
 * runs the same lookup and destroys any second copy. After OnApplicationQuit fires, the getter
 * returns whatever is cached and creates nothing new.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Static fields belong to each closed generic type, so every T has its own lock, instance and
    /// flags.
    /// </summary>
    private static object _lock = new object();

    private static T _instance;
    private static bool created = false;

    private static bool applicationIsQuitting = false;
    public static T Instance
    {
        get
        {
            if (applicationIsQuitting) {
                if (_instance == null)
                {
                    Debug.Log("[Singleton] Instance '" + typeof(T) +
                                 "' already destroyed on application quit." +
                                 " Won't create again.");
                }
                return _instance;
            }

            lock (_lock)
            {
                if (_instance == null && created == false)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // With several copies present, the first one found stays cached but is
                    // returned before DontDestroyOnLoad is applied.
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
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        _instance.gameObject.name = "~" + typeof(T);
                        Debug.Log("[Singleton] An instance of " + typeof(T) +
                                     " is needed in the scene, so '" + singleton +
                                     "' was created with DontDestroyOnLoad.");
                    }
                    else
                    {
                        Debug.Log("[Singleton] Using instance already created: " +
                                     _instance.gameObject.name);
                    }

                    // DontDestroyOnLoad acts on root objects, so a T nested under a parent carries
                    // its whole hierarchy across scene loads.
                    DontDestroyOnLoad(_instance.transform.root.gameObject);
                }

                return _instance;
            }
        }
    }

    protected virtual void Awake()
    {
        // When this object is the one Instance found or cached, nothing is destroyed.
        if (Instance != null && Instance != this)
        {
            Debug.Log("More than 1 singleton : Destroying new one");
            Destroy(this.gameObject);
        }
        else
        {
            // Reading Instance forces the lookup and the DontDestroyOnLoad marking for the first
            // copy.
            var temp = Instance; // Construct!
        }
    }

    public virtual void OnDestroy() {
    }

    private void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
