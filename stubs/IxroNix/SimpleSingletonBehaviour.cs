// Stand-in for IxroNix's global SimpleSingletonBehaviour<T> (a self-registering singleton component that is never created on demand).
using UnityEngine;

public abstract class SimpleSingletonBehaviour<T> : MonoBehaviour where T : SimpleSingletonBehaviour<T>
{
    private static T instance;

    /// <summary>The registered instance, else one found in the scene, else null.</summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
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
