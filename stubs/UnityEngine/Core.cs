// Stand-in for the Unity engine, written from the game's calls: objects, components and the transform tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static void Destroy(Object obj) => PlayerLoop.destroyQueue.Add(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.dontDestroyOnLoad = true;
        }

        /// <summary>
        /// The rotation argument is ignored here, and the copy's angles are not carried over from
        /// the source either, whereas Unity gives the new object the rotation passed in.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(source, null, map);
            copy.transform.position = position;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.SendAwakeAndEnable();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelf = source.activeSelf;
            if (parent != null) copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children.ToList()) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        // The engine copies serialized (public) fields; its own components keep all their state.
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                if (t != typeof(MonoBehaviour))
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || t.Assembly == typeof(Object).Assembly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Array a)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) n.Add(Remap(item, map));
                return n;
            }
            // A dictionary field gets its entries copied into a new dictionary here, while Unity
            // does not serialize dictionaries, so its clone keeps whatever the new instance's own
            // field initializer set.
            if (value is IDictionary dict)
            {
                var n = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry e in dict) n[e.Key] = e.Value;
                return n;
            }
            // Any other object, such as an instance of a plain serializable class, is shared by
            // reference with the source here, where Unity gives the clone its own copy.
            return value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject.activeInHierarchy) PlayerLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad, isAsset;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            PlayerLoop.roots.Add(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            // The engine's serializer never leaves a script's public string, array or list null.
            if (c is MonoBehaviour && c.GetType().Assembly != typeof(Object).Assembly)
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (f.GetValue(c) == null && (f.FieldType == typeof(string) || f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                        f.SetValue(c, f.FieldType == typeof(string) ? "" : Activator.CreateInstance(f.FieldType, f.FieldType.IsArray ? new object[] { 0 } : null));
            if (activeInHierarchy && c is MonoBehaviour b) { b.awoken = true; PlayerLoop.Send(b, "Awake"); PlayerLoop.Send(b, "OnEnable"); }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) SendAwakeAndEnable();
            else if (was && !activeInHierarchy) ForEachBehaviour(b => PlayerLoop.Send(b, "OnDisable"));
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToList())
                if (c is MonoBehaviour) PlayerLoop.Send(c, methodName, value);
        }

        internal void SendAwakeAndEnable()
        {
            var list = new List<MonoBehaviour>();
            ForEachBehaviour(list.Add);
            foreach (var b in list)
                if (!b.awoken) { b.awoken = true; PlayerLoop.Send(b, "Awake"); }
            foreach (var b in list) PlayerLoop.Send(b, "OnEnable");
        }

        internal void ForEachBehaviour(Action<MonoBehaviour> action)
        {
            if (!activeSelf) return;
            foreach (var c in components.ToList())
                if (c is MonoBehaviour b && b.enabled) action(b);
            foreach (var child in transform.children.ToList()) child.gameObject.ForEachBehaviour(action);
        }

        /// <summary>
        /// Only whole names are compared here; Unity also accepts a path with '/' to search under a
        /// parent.
        /// </summary>
        public static GameObject Find(string name) => PlayerLoop.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws a UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// An undefined tag gives an empty array here, where Unity throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => PlayerLoop.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            // Parent rotation plays no part in the world position here, unlike Unity, which also
            // rotates the local offset by the parents' rotations.
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 d = value - parent.position, s = parent.lossyScale;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        /// <summary>
        /// The local position is kept, so the world position moves with the new parent. Unity's
        /// SetParent keeps the world position by default and changes the local one instead.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this);
            else PlayerLoop.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else PlayerLoop.roots.Add(gameObject);
        }

        /// <summary>
        /// A root object is left where it is here, while Unity reorders it among the scene's root
        /// objects.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            var list = parent != null ? parent.children : null;
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Min(Math.Max(index, 0), list.Count), this);
        }

        // Rotation is kept only as the angles, since nothing is drawn.
        public Vector3 eulerAngles { get; set; }
        /// <summary>
        /// The angles are only added up here, where Unity composes the turn about the object's own
        /// axes. This gives different results once more than one axis turns.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) => eulerAngles += new Vector3(xAngle, yAngle, zAngle);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }

    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
}
