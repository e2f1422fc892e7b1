/*
 * Stand-in for the game engine's object model: objects, game objects, components and scripts.
 * A destroyed object compares equal to null, as the engine's objects do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        /// <summary>
        /// Unity removes the object at the end of the frame and accepts a delay; this stub destroys
        /// it at once, so it compares equal to null right after the call.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.SetParent(null, false);
                go.DestroyTree();
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        /// <summary>
        /// The components of a type on the active objects of the running scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return SceneManager.Active<T>().ToArray();
        }

        /// <summary>
        /// Copies the whole hierarchy of a game object or component: public fields are copied and
        /// references inside the hierarchy point at the copies.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool loading = SceneManager.Loading;
            SceneManager.Loading = true;
            GameObject copy;
            try
            {
                copy = CopyTree(source, null, map);
            }
            finally
            {
                SceneManager.Loading = loading;
            }
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            copy.Join();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.active = source.active;
            copy.transform.SetParent(parent, false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component made = (Component)Activator.CreateInstance(c.GetType());
                    copy.Attach(made);
                    map[c] = made;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Only public fields are copied, while Unity also copies private fields marked
            // SerializeField.
            foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
            }
            SetSerializedDefaults(to);
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                }
                return copy;
            }
            // Other values are kept as they are, so an instance of a plain serializable class held
            // in a field is shared by original and copy, whereas Unity gives the copy its own
            // instance.
            return value;
        }

        /// <summary>
        /// As the engine's serializer does: null public strings become "", null arrays and lists
        /// become empty.
        /// </summary>
        internal static void SetSerializedDefaults(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(c) != null)
                {
                    continue;
                }
                if (f.FieldType == typeof(string))
                {
                    f.SetValue(c, "");
                }
                else if (f.FieldType.IsArray)
                {
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool inScene;
        Transform ownTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            ownTransform = new Transform();
            Attach(ownTransform);
            if (!SceneManager.Loading)
            {
                inScene = true;
                SceneManager.objects.Add(this);
            }
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity would also send OnEnable or OnDisable to the object's
            // scripts.
            active = value;
        }

        /// <summary>
        /// The object of the running scene with this name, active or not, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            // Unity's Find returns only active objects; this loop also returns inactive ones,
            // taking the first match in list order.
            foreach (GameObject go in SceneManager.objects)
            {
                if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(need.type) == null)
                {
                    AddComponent(need.type);
                }
            }
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            SetSerializedDefaults(c);
            // Awake runs whenever the object is in the scene, even if it is inactive; Unity waits
            // until the object is active.
            if (inScene)
            {
                SceneManager.Call(c, "Awake", null);
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>
        /// Sends a message to every script of this object, as collisions and triggers do.
        /// </summary>
        internal void Send(string message, object argument)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    SceneManager.Call(c, message, argument);
                }
            }
        }

        /// <summary>
        /// Puts this object and its children into the running scene and wakes their scripts.
        /// </summary>
        internal void Join()
        {
            inScene = true;
            SceneManager.objects.Add(this);
            foreach (Component c in components.ToArray())
            {
                SceneManager.Call(c, "Awake", null);
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Join();
            }
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            destroyed = true;
            inScene = false;
            SceneManager.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            return owner.TryGetComponent(out component);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it sends no OnEnable or OnDisable, as Unity's property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class Material : Object
    {
    }

    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped; Unity's attribute keeps it in its header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type type;

        /// <summary>
        /// Unity's attribute also takes two or three types; this one takes only one.
        /// </summary>
        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}
