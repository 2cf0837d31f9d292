// Stand-in for the Unity engine, UI and TextMeshPro parts that the plugin and the game use. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public string name;

        // Copies the object with its components and children, each field into the tree pointing at its copy.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<object, object>();
            var copy = original.Copy(copies);
            // Every field is copied, private ones too, and cloned UnityEvents keep their
            // AddListener calls. Unity's Instantiate copies only serialized data, so those start
            // empty there, and it calls Awake on the copies, which never happens here.
            foreach (var o in copies.Values)
                for (var t = o.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                        if (f.GetValue(o) is object v)
                            f.SetValue(o, copies.TryGetValue(v, out var c) ? c : v is ICloneable k ? k.Clone() : v);
            copy.transform.SetParent(parent);
            return copy;
        }

        /// <summary>
        /// Destruction happens at once here and leaves the object usable, while Unity destroys at
        /// the end of the frame, and the object then compares equal to null.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.transform.SetParent(null);
            foreach (var c in obj.GetComponentsInChildren<Component>(true)) c.Call("OnDestroy");
        }

        internal void Call(string method) => GetType().GetMethod(method, Members)?.Invoke(this, null);
    }

    public class GameObject : Object
    {
        internal List<Component> _components = new();
        public GameObject(string name) { this.name = name; AddComponent<Transform>(); }
        public Transform transform => (Transform)_components[0];

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            _components.Add(c);
            // Only Awake runs here, while Unity also calls OnEnable at this point and calls Start
            // before the first Update.
            c.Call("Awake");
            return c;
        }

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        /// <summary>
        /// includeInactive is ignored, since nothing here can be inactive.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            [.. transform.GetComponents<T>(), .. transform.children.SelectMany(c => c.GetComponentsInChildren<T>(includeInactive))];

        internal GameObject Copy(Dictionary<object, object> copies)
        {
            var go = (GameObject)MemberwiseClone();
            copies[this] = go;
            go._components = _components.ConvertAll(c => (Component)(copies[c] = c.Copy()));
            go.transform.children = transform.children.ConvertAll(c => c.gameObject.Copy(copies).transform);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => gameObject._components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Transform : Component
    {
        internal List<Transform> children = new();
        public Transform parent { get; private set; }
        /// <summary>
        /// These are plain values, so moving a parent leaves its children where they are, unlike
        /// Unity's world-space position and rotation.
        /// </summary>
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.Identity;
        public Vector3 forward => Vector3.Transform(Vector3.UnitZ, rotation);

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            (parent = p)?.children.Add(this);
        }

        /// <summary>
        /// Only a direct child's exact name matches here, while Unity's Find also takes a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string n) => children.Find(c => c.gameObject.name == n);
        public int GetSiblingIndex() => parent.children.IndexOf(this);
        public void SetSiblingIndex(int index) { parent.children.Remove(this); parent.children.Insert(index, this); }
        public bool IsChildOf(Transform t) => this == t || parent != null && parent.IsChildOf(t);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.CreateFromAxisAngle(Vector3.Normalize(axis), angle * MathF.PI / 180);
            position = point + Vector3.Transform(position - point, q);
            rotation = q * rotation;
        }
    }

    public class RectTransform : Transform { }

    public class Canvas
    {
        public static void ForceUpdateCanvases() { }
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    // Kept in PlayerPrefs.txt in the working folder; SetInt holds a value in memory until Save.
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static readonly Dictionary<string, int> Unsaved = new();

        private static Dictionary<string, int> Saved() => (File.Exists(FileName) ? File.ReadAllLines(FileName) : [])
            .Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));

        public static int GetInt(string key, int defaultValue) => Unsaved.TryGetValue(key, out var v) || Saved().TryGetValue(key, out v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Unsaved[key] = value;

        public static void Save()
        {
            var all = Saved();
            foreach (var (k, v) in Unsaved) all[k] = v;
            File.WriteAllLines(FileName, all.Select(p => $"{p.Key}={p.Value}"));
            Unsaved.Clear();
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T> : ICloneable
    {
        private Action<T> _calls;
        public void AddListener(Action<T> call) => _calls += call;
        public void Invoke(T arg) => _calls?.Invoke(arg);
        public object Clone() => MemberwiseClone();
    }
}

namespace UnityEngine.UI
{
    public class Toggle : MonoBehaviour
    {
        public ToggleEvent onValueChanged = new();
        public bool isOn { get; set { if (field != value) onValueChanged.Invoke(field = value); } }

        public class ToggleEvent : Events.UnityEvent<bool> { }
    }

    public class LayoutGroup : MonoBehaviour { }
    public class VerticalLayoutGroup : LayoutGroup { }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; }
    }
}
