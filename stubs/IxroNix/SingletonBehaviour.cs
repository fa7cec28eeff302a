// Stand-in for IxroNix's global SingletonBehaviour<T> (a self-registering, self-creating singleton component).
using UnityEngine;

public abstract class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    // The one slot per T, shared with PrefabSingletonBehaviour<T>.
    protected static T instance;

    /// <summary>The registered instance; else one found in the scene; else a new GameObject named after T.</summary>
    public static T Instance
    {
        get
        {
            if (!InstanceExists())
            {
                GameObject go = new GameObject(typeof(T).Name);
                T created = go.AddComponent<T>();
                if (instance == null)
                {
                    instance = created;
                }
            }
            return instance;
        }
    }

    /// <summary>True when an instance is registered or can be found in the scene; never creates one.</summary>
    public static bool InstanceExists()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<T>();
        }
        return instance != null;
    }

    protected virtual void Init()
    {
    }

    protected virtual void Awake()
    {
        instance = (T)this;
        Init();
    }

    protected virtual void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }
}
