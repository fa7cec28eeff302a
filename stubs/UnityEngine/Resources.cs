// Stand-in for Unity's UnityEngine.Resources (engine): registered prefabs, text assets from the Resources folder, placeholder art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        // A registered GameObject becomes a prefab: it leaves the scene (not found, updated or awoken) and Instantiate copies it in.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.isAsset)
            {
                go.isAsset = true;
                go.RefreshTree();
            }
            registered[path] = asset;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (registered.TryGetValue(path, out var asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (loaded.TryGetValue((path, systemTypeInstance), out asset)) return asset;
            // An untyped load finds the art whatever its kind, as Unity's does: a blank texture.
            asset = LoadText(path, systemTypeInstance) ?? Placeholder(path, systemTypeInstance == typeof(Object) ? typeof(Texture) : systemTypeInstance);
            if (asset != null) loaded[(path, systemTypeInstance)] = asset;
            return asset;
        }

        static Object LoadText(string path, Type type)
        {
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in new[] { ".json", ".txt" })
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        static Object Placeholder(string path, Type type)
        {
            // A path with no asset comes back as blank art when a sprite, texture, render texture
            // or untyped object is asked for, named by the path's last part, whereas Unity's
            // Resources.Load returns null.
            Object art = type == typeof(Sprite) ? new Sprite()
                : type == typeof(Texture) || type == typeof(Texture2D) ? new Texture2D(1, 1)
                : type == typeof(RenderTexture) ? new RenderTexture(1, 1, 0)
                : null;
            if (art != null) art.name = Path.GetFileName(path);
            return art;
        }

        internal static void Clear()
        {
            foreach (var asset in registered.Values) Object.Destroy(asset);
            registered.Clear();
            loaded.Clear();
        }
    }
}
