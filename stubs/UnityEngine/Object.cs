// Stand-in for Unity's UnityEngine.Object (engine): names, Unity's null semantics, Destroy, Instantiate, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value ?? ""; }

        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) c.DestroyComponent();
            else obj.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject)))
                return GameObject.all.Where(g => g.activeInHierarchy).ToArray();
            return Component.all.Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go);
            if (original is Component c)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CloneTree(c.gameObject, map);
                return (Object)map[c];
            }
            var copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<object, object> map = null)
        {
            map ??= new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            // The clone is attached under the original's parent here, unlike Unity, where
            // Instantiate without a parent argument puts the clone at the root of the scene.
            var root = CloneObject(original, original.transform.parent, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.RefreshTree();
            return root;
        }

        static GameObject CloneObject(GameObject original, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(original.name, original.transform.GetType(), original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            original.transform.CopyTo(copy.transform);
            copy.transform.Attach(parent);
            foreach (var c in original.components)
            {
                if (c is Transform) continue;
                var nc = copy.CreateComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in original.transform.children.ToList())
                CloneObject(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        /// <summary>
        /// Every declared instance field is copied here, private and non-serialized ones included,
        /// unlike Unity, which copies only serialized fields through serialization and leaves the
        /// rest at their defaults.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); !engineBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                // A UnityEvent field becomes a new empty event here, so the clone keeps no
                // listeners, unlike Unity, which carries persistent listeners over with the
                // serialized data.
                case UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) if (arr.GetValue(i) is Object) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in l) list.Add(item is Object ? Remap(item, map) : item);
                    return list;
                // Other reference values are shared between original and clone here, unlike Unity,
                // which copies serializable plain classes by value.
                default: return v;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
