/*
 * Stand-in for the engine's web request and asset bundle: reads a local bundle file in the text
 * format of the design (path, then a type name and member=value pairs, member.field=value for a
 * field of a struct member) and gives its root objects as prefabs, built outside the scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class WWW : System.Collections.IEnumerator, IDisposable
    {
        readonly string url;
        readonly string text;
        AssetBundle bundle;

        /// <summary>
        /// Takes file:// or file:/// and a path whose slashes may be backslashes; reads it at once.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            string path = (url.StartsWith("file://") ? url.Substring(7) : url).Replace('\\', '/');
            if (path.Length > 2 && path[0] == '/' && path[2] == ':')
            {
                path = path.Substring(1);
            }
            try
            {
                text = File.ReadAllText(path);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string error { get; }

        // Null when the text does not parse; Player.log names the line.
        public AssetBundle assetBundle
        {
            get { return bundle ?? (bundle = text == null ? null : AssetBundle.Load(text, url)); }
        }

        // Done when made, so a coroutine that yields it goes straight on.
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }

        // The file is read when made, so nothing stays open.
        public void Dispose()
        {
        }
    }

    public class AssetBundle : Object
    {
        readonly List<Object> roots = new List<Object>();
        readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
        // Members are set after the whole file is read, so paths may point anywhere in it.
        readonly List<(int line, Type type, Action<object> set, string value)> values = new List<(int, Type, Action<object>, string)>();
        int line;

        public Object[] LoadAllAssets(Type type)
        {
            // Only the root GameObjects count as assets here, so asking for a type that GameObject
            // does not derive from gives an empty array, where Unity would return the bundle's
            // assets of that type, such as materials.
            return type.IsAssignableFrom(typeof(GameObject)) ? roots.ToArray() : new Object[0];
        }

        // The loaded objects stay usable either way.
        public void Unload(bool unloadAllLoadedObjects)
        {
        }

        internal static AssetBundle Load(string text, string source)
        {
            AssetBundle bundle = new AssetBundle();
            bool loading = SceneManager.Loading;
            SceneManager.Loading = true;
            try
            {
                bundle.Read(text.Split('\n'));
                return bundle;
            }
            catch (Exception e)
            {
                Debug.Log("Bundle " + source + " line " + bundle.line + ": " + (e.InnerException ?? e).Message);
                return null;
            }
            finally
            {
                SceneManager.Loading = loading;
            }
        }

        void Read(string[] lines)
        {
            for (line = 1; line <= lines.Length; line++)
            {
                string[] tokens = Regex.Replace(lines[line - 1], @"(^|\s)#.*", "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0)
                {
                    continue;
                }
                object target = Make(tokens[0]);
                if (tokens.Length > 1 && tokens[1] != "GameObject")
                {
                    Type type = FindType(tokens[1]) ?? throw new Exception("unknown type " + tokens[1]);
                    GameObject go = (GameObject)target;
                    target = go.components.Find(c => c.GetType() == type) ?? go.AddComponent(type);
                }
                for (int i = 2; i < tokens.Length; i++)
                {
                    string[] pair = tokens[i].Split('=', 2);
                    Member(target, pair[0], pair.Length == 2 ? pair[1] : throw new Exception("expected member=value: " + tokens[i]));
                }
            }
            foreach ((int line, Type type, Action<object> set, string value) v in values)
            {
                line = v.line;
                v.set(Parse(v.type, v.value));
            }
        }

        // The object at a path, made with any missing parents.
        GameObject Make(string path)
        {
            if (objects.TryGetValue(path, out GameObject go))
            {
                return go;
            }
            int slash = path.LastIndexOf('/');
            go = objects[path] = new GameObject(path.Substring(slash + 1));
            if (slash < 0)
            {
                roots.Add(go);
            }
            else
            {
                go.transform.SetParent(Make(path.Substring(0, slash)).transform, false);
            }
            return go;
        }

        void Member(object target, string name, string value)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            if (target is GameObject go && name == "active")
            {
                values.Add((line, typeof(bool), v => go.SetActive((bool)v), value));
            }
            else if (name.Split('.') is [string outer, string inner] && target.GetType().GetField(outer, flags) is FieldInfo m && m.FieldType.GetField(inner, flags) is FieldInfo mf)
            {
                // A field of a struct member: read the struct, set the field, write it back.
                values.Add((line, mf.FieldType, v => { object box = m.GetValue(target); mf.SetValue(box, v); m.SetValue(target, box); }, value));
            }
            else if (target.GetType().GetField(name, flags) is FieldInfo f)
            {
                values.Add((line, f.FieldType, v => f.SetValue(target, v), value));
            }
            else if (target.GetType().GetProperty(name, flags) is PropertyInfo p && p.CanWrite)
            {
                values.Add((line, p.PropertyType, v => p.SetValue(target, v), value));
            }
            else
            {
                throw new Exception("unknown member " + name + " of " + target.GetType().Name);
            }
        }

        object Parse(Type type, string value)
        {
            if (type == typeof(string))
            {
                return value;
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                string[] items = value.Split(';');
                Array array = Array.CreateInstance(itemType, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Parse(itemType, items[i]), i);
                }
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (type == typeof(GameObject) || type.IsSubclassOf(typeof(Component)))
            {
                GameObject go = objects.GetValueOrDefault(value) ?? throw new Exception("no object " + value);
                return (type == typeof(GameObject) ? go : (Object)go.GetComponent(type)) ?? throw new Exception("no " + type.Name + " on " + value);
            }
            float[] n = Array.ConvertAll(value.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
            if (type == typeof(Vector2) && n.Length == 2)
            {
                return new Vector2(n[0], n[1]);
            }
            if (type == typeof(Vector3) && n.Length == 3)
            {
                return new Vector3(n[0], n[1], n[2]);
            }
            if (type == typeof(Quaternion) && n.Length == 3)
            {
                return Quaternion.Euler(n[0], n[1], n[2]);
            }
            throw new Exception("bad value " + value + " for " + type.Name);
        }

        // A component type by simple name among the stand-ins and the assemblies built on them.
        static Type FindType(string name)
        {
            Assembly stubs = typeof(Component).Assembly;
            try
            {
                Assembly.Load("Assembly-CSharp");
            }
            catch (FileNotFoundException)
            {
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == stubs || Array.Exists(a.GetReferencedAssemblies(), r => r.Name == stubs.GetName().Name))
                {
                    Type found = Array.Find(a.GetTypes(), t => t.Name == name && t.IsSubclassOf(typeof(Component)));
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
