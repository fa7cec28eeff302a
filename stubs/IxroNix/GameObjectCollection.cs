// Stand-in for IxroNix's GameObjectCollection<T> (a pool of copies of a template GameObject).
using System.Collections.Generic;
using UnityEngine;

namespace IxroNix
{
    public enum GameObjectCollectionObjectState
    {
        DEACTIVATE_AND_REUSE
    }

    /// <summary>
    /// Copies of a template, made under the template's parent. GetObject activates a pooled copy (or makes
    /// one); AddObject deactivates a copy and puts it back for reuse.
    /// </summary>
    public class GameObjectCollection<T> where T : Component
    {
        private readonly GameObject template;
        private readonly Stack<T> pool = new Stack<T>();

        /// <param name="hideTemplate">deactivate the template itself, so only the copies show</param>
        public GameObjectCollection(GameObject template, int initialCount, GameObjectCollectionObjectState state, bool hideTemplate)
        {
            this.template = template;
            if (hideTemplate)
            {
                template.SetActive(false);
            }
            for (int i = 0; i < initialCount; i++)
            {
                T item = CreateObject();
                item.gameObject.SetActive(false);
                pool.Push(item);
            }
        }

        public T GetObject()
        {
            T item = null;
            while (item == null && pool.Count > 0)
            {
                item = pool.Pop();
            }
            if (item == null)
            {
                item = CreateObject();
            }
            item.gameObject.SetActive(true);
            return item;
        }

        public void AddObject(T item)
        {
            if (item == null)
            {
                return;
            }
            item.gameObject.SetActive(false);
            if (!pool.Contains(item))
            {
                pool.Push(item);
            }
        }

        private T CreateObject()
        {
            GameObject copy = (GameObject)Object.Instantiate(template);
            copy.transform.SetParent(template.transform.parent, false);
            copy.name = template.name;
            return copy.GetComponent<T>();
        }
    }
}
