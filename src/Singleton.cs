/*
 * Gives one shared MonoBehaviour instance per type T. Instance finds an existing T in the scene,
 * or creates a GameObject named after T to host one. Awake keeps the first instance alive across
 * scene loads and destroys the whole GameObject of any duplicate. OnApplicationQuit clears the
 * static reference.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    protected Singleton() { }

    public static T Instance {
        get {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));

                if (instance == null)
                {
                    var go = new GameObject();
                    instance = go.AddComponent<T>();
                    go.name = typeof(T).ToString();
                }
            }

            return instance;
        }
    }

    public virtual void Awake()
    {
		if (instance == null || instance == this)
        {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
	}

    public virtual void OnApplicationQuit()
    {
        instance = null;
    }
}
