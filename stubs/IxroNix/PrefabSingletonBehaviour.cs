// Stand-in for IxroNix's global PrefabSingletonBehaviour<T> (a singleton created from the prefab Resources/<T's name>).
using UnityEngine;

public abstract class PrefabSingletonBehaviour<T> : SingletonBehaviour<T> where T : SingletonBehaviour<T>
{
    /// <summary>
    /// The existing instance; when there is none, a copy of the prefab registered as Resources/&lt;T's name&gt;
    /// (activated, so its Awake registers it); without such a prefab, a new GameObject as SingletonBehaviour does.
    /// </summary>
    public static new T Instance
    {
        get
        {
            if (InstanceExists())
            {
                return instance;
            }
            GameObject prefab = Resources.Load(typeof(T).Name) as GameObject;
            if (prefab == null)
            {
                return SingletonBehaviour<T>.Instance;
            }
            GameObject copy = (GameObject)Instantiate(prefab);
            copy.name = typeof(T).Name;
            copy.SetActive(true);
            if (instance == null)
            {
                instance = copy.GetComponent<T>();
            }
            return instance;
        }
    }
}
