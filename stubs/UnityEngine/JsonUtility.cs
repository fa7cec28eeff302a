// Stand-in for Unity's UnityEngine.JsonUtility (engine), handed on to System.Text.Json with Unity's field rules.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>
    /// Serialization goes through System.Text.Json, with field choice rewritten to Unity's rules.
    /// Unlike Unity, a null nested object is written as null rather than as an object of default
    /// values. Dictionaries, which Unity skips, are serialized too.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions compact = Options(false), pretty = Options(true);

        static JsonSerializerOptions Options(bool indented) => new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = indented,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } },
        };

        // Unity serializes instance fields that are public or marked [SerializeField], never properties or readonly fields.
        static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            for (var t = info.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    if (info.Properties.Any(p => p.Name == f.Name)) continue;
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    var field = f;
                    p.Get = o => field.GetValue(o) ?? (field.FieldType == typeof(string) ? "" : null);
                    p.Set = (o, v) => field.SetValue(o, v);
                    info.Properties.Add(p);
                }
            if (info.CreateObject == null && !info.Type.IsAbstract)
                info.CreateObject = () => info.Type.IsValueType || info.Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(info.Type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(info.Type);
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, compact);

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            using var doc = JsonDocument.Parse(json);
            Overwrite(doc.RootElement, objectToOverwrite);
        }

        // Fills fields named in the JSON and keeps the rest; nested objects are filled the same way, arrays are replaced.
        static object Overwrite(JsonElement element, object target)
        {
            var info = compact.GetTypeInfo(target.GetType());
            if (element.ValueKind != JsonValueKind.Object || info.Kind != JsonTypeInfoKind.Object)
                return element.Deserialize(target.GetType(), compact);
            foreach (var member in element.EnumerateObject())
            {
                var p = info.Properties.FirstOrDefault(x => x.Name == member.Name);
                if (p?.Set == null) continue;
                var current = p.Get(target);
                bool nested = current != null && member.Value.ValueKind == JsonValueKind.Object
                              && !(current is IEnumerable) && compact.GetTypeInfo(p.PropertyType).Kind == JsonTypeInfoKind.Object;
                p.Set(target, nested ? Overwrite(member.Value, current) : member.Value.Deserialize(p.PropertyType, compact));
            }
            return target;
        }
    }
}
