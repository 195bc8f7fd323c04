// Stand-in for UnityEngine.Resources: data files under EngineLoop.ResourcesRoot become TextAssets; prefabs, which are
// not written, are built from the script named by the path (PrefabBuilder); missing art is a blank Sprite/Texture, and a
// placeholder image file (.png) makes an untyped load of its path a texture.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_Extensions = { ".json", ".txt", ".bytes", ".csv", ".xml", "" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string leaf = Leaf(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && !path.StartsWith("Prefabs/", StringComparison.Ordinal))) // a prefab's file is not the prefab
            {
                TextAsset ta = LoadText(path);
                if (ta != null || type == typeof(TextAsset)) return ta;
            }
            if (type == typeof(Sprite)) return Cached("s:" + path, () => Sprite.Blank(leaf));
            if (type == typeof(Texture2D) || type == typeof(Texture) || (type == typeof(Object) && FindFile(path + ".png") != null)) return Cached("t:" + path, () => new Texture2D(2, 2) { name = leaf });
            if (type == typeof(Material)) return Cached("m:" + path, () => new Material((Shader)null) { name = leaf });
            if (type == typeof(Font)) return Cached("f:" + path, () => new Font(leaf));
            if (type == typeof(GameObject) || type == typeof(Object)) return PrefabBuilder.Get(path);
            if (typeof(Component).IsAssignableFrom(type)) return PrefabBuilder.Get(path).GetComponent(type);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) return Cached("o:" + path, () => { ScriptableObject so = ScriptableObject.CreateInstance(type); so.name = leaf; return so; });
            return null;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> r = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) if (o is T t) r.Add(t);
            return r.ToArray();
        }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> r = new List<Object>();
            string root = EngineLoop.ResourcesRoot;
            if (root == null) return r.ToArray();
            string dir = Path.Combine(root, path ?? "");
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir))
                {
                    string rel = Path.Combine(path ?? "", Path.GetFileNameWithoutExtension(f)).Replace('\\', '/');
                    Object o = Load(rel, systemTypeInstance);
                    if (o != null) r.Add(o);
                }
            }
            else
            {
                Object o = Load(path, systemTypeInstance);
                if (o != null && (!(o is GameObject) || LoadText(path) != null)) r.Add(o);
            }
            return r.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(Load(path, type));
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        static string Leaf(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }
        static Object Cached(string key, Func<Object> make)
        {
            if (!s_Cache.TryGetValue(key, out Object o) || o == null) s_Cache[key] = o = make();
            return o;
        }
        static TextAsset LoadText(string path)
        {
            foreach (string ext in s_Extensions)
            {
                string f = FindFile(path + ext);
                if (f != null) return (TextAsset)Cached("a:" + path, () => new TextAsset(File.ReadAllBytes(f), Leaf(path)));
            }
            return null;
        }

        // The file at a path under the Resources folder, its case ignored as Unity's Resources does.
        internal static string FindFile(string path)
        {
            string dir = EngineLoop.ResourcesRoot;
            if (dir == null) return null;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                string exact = Path.Combine(dir, parts[i]);
                bool last = i == parts.Length - 1;
                if (last ? File.Exists(exact) : Directory.Exists(exact)) { dir = exact; continue; }
                if (!Directory.Exists(dir)) return null;
                string found = null;
                foreach (string e in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) { found = e; break; }
                if (found == null) return null;
                dir = found;
            }
            return dir;
        }
        internal static void Clear() { s_Cache.Clear(); }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; }
        public Object asset { get; }
    }
}
