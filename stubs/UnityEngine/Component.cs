// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour (engine): the component lifecycle (Awake, OnEnable, OnDisable, OnDestroy).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Refresh runs Awake, OnEnable and OnDisable from the game object's active state and, for a
    /// Behaviour, its enabled flag. DestroyComponent sends OnDisable and OnDestroy, stops the
    /// owner's coroutines and unregisters the component at once.
    /// </summary>
    public class Component : Object
    {
        internal static readonly System.Collections.Generic.List<Component> all = new System.Collections.Generic.List<Component>();
        internal bool awakened, live;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal virtual bool isEnabled => true;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentInChildren(type, includeInactive);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);

        internal void Refresh()
        {
            if (destroyed) return;
            bool goActive = gameObject.activeInHierarchy;
            if (goActive && !awakened)
            {
                awakened = true;
                Messages.Call(this, "Awake");
                if (destroyed) return;
                goActive = gameObject.activeInHierarchy;
            }
            bool want = goActive && awakened && isEnabled;
            if (want && !live) { live = true; Messages.Call(this, "OnEnable"); }
            else if (!want && live) { live = false; Messages.Call(this, "OnDisable"); }
            if (!gameObject.activeInHierarchy && this is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal void DestroyComponent()
        {
            if (destroyed) return;
            if (live) { live = false; Messages.Call(this, "OnDisable"); }
            if (awakened) Messages.Call(this, "OnDestroy");
            if (this is MonoBehaviour mb) Coroutines.StopAll(mb);
            destroyed = true;
            gameObject.components.Remove(this);
            all.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal override bool isEnabled => enabledFlag;

        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; Refresh(); }
        }

    }
}
