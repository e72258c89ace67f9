// Stand-in for the Unity engine (UnityEngine): Resources.Load of data files, prefab views (.json) and art placeholders, TextAsset, and Instantiate's deep copy of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using LitJson;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static string Root { get { return Application.dataPath + "/Resources"; } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        /// <summary>
        /// Unlike Unity, which loads assets built into the player, this stub reads loose files
        /// under Application.dataPath/Resources when they are first asked for. Text comes from .txt
        /// files and prefabs from .json views, and both are cached in assets until Reset.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path) || type == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            if (type == typeof(TextAsset)) return LoadText(path);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab == null || type == typeof(GameObject)) return prefab;
                return prefab.GetComponent(type);
            }
            // A request for plain Object tries only a .json prefab and then a .txt text here.
            // Unity returns whatever asset sits at the path, such as a texture or an audio clip.
            if (type == typeof(Object)) return (Object)LoadPrefab(path) ?? LoadText(path);
            // Texture, Material, AudioClip and AnimationClip requests get a blank placeholder even
            // when no file exists, and every other type gets null. Unity returns null when nothing
            // is at the path.
            return Placeholder(path, type);
        }

        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path.Trim('/'));
            List<Object> found = new List<Object>();
            // LoadAll reads only .txt or .json files and gives an empty array for any type other
            // than TextAsset, GameObject or a Component, while Unity's LoadAll returns assets of
            // any type.
            string ext = type == typeof(TextAsset) ? "*.txt" : type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) ? "*.json" : null;
            if (ext == null || !Directory.Exists(dir)) return found.ToArray();
            List<string> files = new List<string>(Directory.GetFiles(dir, ext, SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                Object o = Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), type);
                if (o != null) found.Add(o);
            }
            return found.ToArray();
        }

        /// <summary>
        /// The body is empty here and the method returns void. Unity's version unloads assets that
        /// are no longer referenced and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        internal static void Reset() { assets.Clear(); }

        static TextAsset LoadText(string path)
        {
            if (assets.TryGetValue("txt:" + path, out Object cached) && cached != null) return (TextAsset)cached;
            // Only the .txt extension is tried. Unity also imports .json, .bytes, .csv, .xml and
            // other text files as TextAsset.
            string file = Root + "/" + path + ".txt";
            if (!File.Exists(file)) return null;
            TextAsset t = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
            assets["txt:" + path] = t;
            return t;
        }

        static GameObject LoadPrefab(string path)
        {
            if (assets.TryGetValue("prefab:" + path, out Object cached)) return (GameObject)cached;
            string file = Root + "/" + path + ".json";
            if (!File.Exists(file)) return null;
            GameObject go = PrefabReader.Build(JsonMapper.ToObject(File.ReadAllText(file)), Path.GetFileName(path));
            assets["prefab:" + path] = go;
            return go;
        }

        // The art is missing: a blank stand-in named after the path, the same object for the same path.
        static Object Placeholder(string path, Type type)
        {
            string kind = typeof(Texture).IsAssignableFrom(type) ? "tex" : type == typeof(Material) ? "mat" : type == typeof(AudioClip) ? "audio" : type == typeof(AnimationClip) ? "anim" : null;
            if (kind == null) return null;
            if (assets.TryGetValue(kind + ":" + path, out Object cached) && cached != null) return type.IsInstanceOfType(cached) ? cached : null;
            Object made;
            switch (kind)
            {
                case "tex": made = new Texture2D(128, 128) { name = path }; break;
                case "mat": made = new Material(path) { mainTexture = (Texture)Placeholder(path, typeof(Texture2D)) }; break;
                case "audio": made = new AudioClip { name = path, length = 1f }; break;
                default: made = new AnimationClip { name = path, length = 1f }; break;
            }
            assets[kind + ":" + path] = made;
            return type.IsInstanceOfType(made) ? made : null;
        }
    }

    // Builds an inactive template (outside the scene) from a prefab view; see conventions for the format.
    internal static class PrefabReader
    {
        static Dictionary<string, Type> types;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject Build(JsonData json, string defaultName)
        {
            List<KeyValuePair<Component, JsonData>> pending = new List<KeyValuePair<Component, JsonData>>();
            GameObject root = BuildObject(json, defaultName, null, pending);
            foreach (KeyValuePair<Component, JsonData> p in pending)
                foreach (string key in p.Value.Keys)
                {
                    if (key == "type") continue;
                    try
                    {
                        if (key == "clips" && p.Key is Animation anim)
                            foreach (JsonData n in p.Value[key]) anim.AddClip(new AnimationClip { name = (string)n, length = 1f }, (string)n);
                        else SetMember(p.Key, key, p.Value[key], root);
                    }
                    catch (Exception e) { Debug.LogError("Prefab " + defaultName + ": can't set " + p.Key.GetType().Name + "." + key + ": " + e.Message); }
                }
            return root;
        }

        static bool Has(JsonData j, string key) { return j.IsObject && j.ContainsKey(key) && j[key] != null; }

        static GameObject BuildObject(JsonData j, string defaultName, Transform parent, List<KeyValuePair<Component, JsonData>> pending)
        {
            GameObject go = new GameObject(Has(j, "name") ? (string)j["name"] : defaultName, false);
            if (parent != null) go.transform.SetParent(parent, false);
            if (Has(j, "layer")) go.layer = j["layer"].IsString ? LayerMask.NameToLayer((string)j["layer"]) : (int)Num(j["layer"]);
            if (Has(j, "tag")) go.tag = (string)j["tag"];
            if (Has(j, "active")) go.activeFlag = (bool)j["active"];
            if (Has(j, "position")) go.transform.localPosition = (Vector3)Convert(j["position"], typeof(Vector3), null);
            if (Has(j, "rotation")) go.transform.localEulerAngles = (Vector3)Convert(j["rotation"], typeof(Vector3), null);
            if (Has(j, "scale")) go.transform.localScale = (Vector3)Convert(j["scale"], typeof(Vector3), null);
            List<Component> autoAdded = new List<Component>();
            if (Has(j, "components"))
                foreach (JsonData spec in j["components"])
                {
                    string typeName = Has(spec, "type") ? (string)spec["type"] : "";
                    Type type = ResolveType(typeName);
                    if (type == null) { Debug.LogError("Prefab " + defaultName + ": unknown component type '" + typeName + "'"); continue; }
                    Component c = autoAdded.Find(a => a.GetType() == type);
                    if (c != null) autoAdded.Remove(c);
                    else
                    {
                        int before = go.components.Count;
                        c = go.AddComponent(type);
                        if (c == null) continue;
                        for (int i = before; i < go.components.Count; i++) if (go.components[i] != c) autoAdded.Add(go.components[i]);
                    }
                    pending.Add(new KeyValuePair<Component, JsonData>(c, spec));
                }
            if (Has(j, "children"))
                foreach (JsonData child in j["children"]) BuildObject(child, "GameObject", go.transform, pending);
            return go;
        }

        // A full name ("KGui.KUIButton", nested types with '.') or a simple name when only one component type has it.
        static Type ResolveType(string name)
        {
            for (int attempt = 0; attempt < 2; attempt++)
            {
                if (types == null || attempt == 1) types = IndexTypes();
                if (types.TryGetValue(name, out Type t) && t != null) return t;
            }
            return null;
        }

        static Dictionary<string, Type> IndexTypes()
        {
            foreach (string extra in new[] { "Game", "ThirdParty" })
                try { Assembly.Load(extra); } catch { }
            Dictionary<string, Type> index = new Dictionary<string, Type>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (Type t in all)
                {
                    if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
                    index[t.FullName.Replace('+', '.')] = t;
                    index[t.Name] = index.TryGetValue(t.Name, out Type other) && other != t ? null : t;
                }
            }
            return index;
        }

        static void SetMember(object target, string key, JsonData value, GameObject root)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(key, Members);
                if (f != null && !f.IsStatic && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                {
                    f.SetValue(target, Convert(value, f.FieldType, root));
                    return;
                }
                PropertyInfo p = t.GetProperty(key, Members);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, root));
                    return;
                }
            }
            throw new MissingMemberException(target.GetType().Name, key);
        }

        static double Num(JsonData v)
        {
            if (v.IsDouble) return (double)v;
            if (v.IsLong) return (long)v;
            if (v.IsInt) return (int)v;
            if (v.IsBoolean) return (bool)v ? 1 : 0;
            return double.Parse(v.ToString(), CultureInfo.InvariantCulture);
        }

        static float[] Floats(JsonData v, int min)
        {
            float[] r = new float[Math.Max(min, v.Count)];
            for (int i = 0; i < v.Count; i++) r[i] = (float)Num(v[i]);
            return r;
        }

        static object Convert(JsonData v, Type t, GameObject root)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.IsString ? (string)v : v.ToJson();
            if (t.IsEnum) return v.IsString ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, (long)Num(v));
            if (t == typeof(bool)) return v.IsBoolean ? (bool)v : Num(v) != 0;
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(Num(v), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2)) { float[] f = Floats(v, 2); return new Vector2(f[0], f[1]); }
            if (t == typeof(Vector3)) { float[] f = Floats(v, 3); return new Vector3(f[0], f[1], f[2]); }
            if (t == typeof(Vector4)) { float[] f = Floats(v, 4); return new Vector4(f[0], f[1], f[2], f[3]); }
            if (t == typeof(Quaternion)) { float[] f = Floats(v, 3); return v.Count == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(f[0], f[1], f[2]); }
            if (t == typeof(Rect)) { float[] f = Floats(v, 4); return new Rect(f[0], f[1], f[2], f[3]); }
            if (t == typeof(Color)) { float[] f = Floats(v, 3); return new Color(f[0], f[1], f[2], v.Count > 3 ? f[3] : 1f); }
            if (typeof(Object).IsAssignableFrom(t))
            {
                string path = (string)v;
                if (root != null && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)))
                {
                    Transform found = path.Length == 0 ? root.transform : root.transform.Find(path);
                    if (found != null)
                    {
                        object r = t == typeof(GameObject) ? found.gameObject : (object)found.GetComponent(t);
                        if (r == null) Debug.LogWarning("Prefab " + root.name + ": '" + path + "' has no " + t.Name);
                        return r;
                    }
                }
                return Resources.Load(path, t);
            }
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                Array a = Array.CreateInstance(e, v.Count);
                for (int i = 0; i < v.Count; i++) a.SetValue(Convert(v[i], e, root), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonData item in v) list.Add(Convert(item, t.GetGenericArguments()[0], root));
                return list;
            }
            if (v.IsObject)
            {
                object o = Activator.CreateInstance(t, true);
                foreach (string key in v.Keys) SetMember(o, key, v[key], root);
                return o;
            }
            throw new InvalidCastException("can't make a " + t.Name + " from " + v.ToJson());
        }
    }

    // Instantiate: copies a hierarchy with its components and serialized fields, remapping references into the copy.
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Material mat) return new Material(mat);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // This stub throws NotSupportedException for any Object that is not a Material,
            // GameObject or Component, whereas Unity can clone other Objects such as a
            // ScriptableObject.
            if (src == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            List<GameObject> made = new List<GameObject>();
            GameObject clone = CloneTree(src, null, map, pairs, made);
            clone.name = src.name + "(Clone)";
            clone.transform.localPosition = position ?? src.transform.position;
            clone.transform.localRotation = rotation ?? src.transform.rotation;
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                p.Value.CopyFrom(p.Key);
                for (Type t = p.Key.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                        if (Serialized(f))
                            try { f.SetValue(p.Value, Copy(f.GetValue(p.Key), f.FieldType, map, 0)); }
                            catch (Exception e) { Debug.LogException(e); }
            }
            foreach (GameObject go in made) Engine.Register(go);
            foreach (GameObject go in made)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) Engine.Awaken(c);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs, List<GameObject> made)
        {
            GameObject go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag };
            go.activeFlag = src.activeFlag;
            go.transform.CopyFrom(src.transform);
            if (parent != null) go.transform.SetParent(parent, false);
            made.Add(go);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = Engine.CreateComponent(c.GetType(), go);
                if (copy == null) continue;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.children.ToArray()) CloneTree(child.gameObject, go.transform, map, pairs, made);
            return go;
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType, 0);
        }

        static bool SerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            if (depth == 0 && t.IsArray) return SerializableType(t.GetElementType(), 1);
            if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0], 1);
            return !t.IsArray && !t.IsGenericType && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (type.IsPrimitive || type.IsEnum || value is string || (type.IsValueType && type.Namespace == "UnityEngine")) return value;
            if (type.IsArray)
            {
                Array src = (Array)value;
                Array a = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) a.SetValue(Copy(src.GetValue(i), type.GetElementType(), map, depth), i);
                return a;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList l = (IList)Activator.CreateInstance(type);
                foreach (object item in list) l.Add(Copy(item, type.GetGenericArguments()[0], map, depth));
                return l;
            }
            // Nested serializable class values more than seven levels down are copied as null
            // here, while Unity's serializer goes ten levels deep.
            if (depth >= 7) return null;
            object copy = Activator.CreateInstance(type, true);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Serialized(f)) f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, map, depth + 1));
            return copy;
        }
    }
}
