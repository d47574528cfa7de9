/*
 * Plain stand-in for the Unity engine: objects, components and the transform hierarchy, as the
 * game's scripts use them. The loop that runs them is in Engine.cs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        /// <summary>
        /// Only the one-type constructor exists here; Unity's attribute also takes two or three
        /// types.
        /// </summary>
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Plain reference equality, so a destroyed object's Equals(null) is false here, unlike
        /// Unity, where Equals treats a destroyed object as null just as == does.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj) { if (obj != null) EngineHost.destroyQueue.Add(obj); }
        public static void DontDestroyOnLoad(Object target) { EngineHost.Keep(target); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // The original is cast to GameObject, so passing a component throws
            // InvalidCastException in this stub, whereas Unity clones the component's whole object
            // and returns the copied component.
            return EngineHost.Instantiate((GameObject)original, position, rotation);
        }

        /// <summary>Objects of the type on active objects of the scene, kept-alive ones included.</summary>
        public static Object[] FindSceneObjectsOfType(Type type)
        {
            IEnumerable<GameObject> live = EngineHost.objects.Where(g => g.active && !g.destroyed);
            if (type == typeof(GameObject)) return live.ToArray();
            return live.SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool live, isPrefab, keep, activeSelf = true;
        readonly Transform ownTransform;

        public string tag { get; set; }
        public Transform transform { get { return ownTransform; } }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            ownTransform = new Transform { gameObject = this };
            components.Add(ownTransform);
            EngineHost.Register(this);
        }

        /// <summary>Sets this object only; children keep their own flag, as in the engine's old API.</summary>
        public bool active
        {
            get { return activeSelf; }
            set
            {
                if (activeSelf == value) return;
                activeSelf = value;
                if (!live || destroyed) return;
                foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
                {
                    if (value) EngineHost.Wake(mb, true);
                    else if (mb.awoken && mb.enabled) EngineHost.Call(mb, "OnDisable");
                }
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(rc.type) == null) AddComponent(rc.type);
            }
            Component c = EngineHost.CreateComponent(this, type, true);
            if (c is MonoBehaviour) EngineHost.Wake((MonoBehaviour)c, false);
            return c;
        }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        /// <summary>This object and its active descendants.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>(GetComponents<T>());
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                if (child.active) found.AddRange(child.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray()) EngineHost.Call(c, methodName, value);
        }

        /// <summary>This object and its active descendants, depth first.</summary>
        public void BroadcastMessage(string methodName, object value = null)
        {
            if (!active) return;
            SendMessage(methodName, value);
            foreach (Transform child in transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, value);
        }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Any tag string is accepted and an unknown one just gives an empty array, unlike
            // Unity, which throws a UnityException for a tag that is not defined.
            return EngineHost.objects.Where(g => g.active && !g.destroyed && g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
        public void BroadcastMessage(string methodName, object value = null) { gameObject.BroadcastMessage(methodName, value); }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public Collider collider { get { return gameObject.collider; } }
        public Camera camera { get { return gameObject.camera; } }
        public AudioSource audio { get { return gameObject.audio; } }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && gameObject.live && gameObject.active && !destroyed)
                    EngineHost.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal int guiDepth;
    }

    public class Transform : Component
    {
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        internal Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPos); }
            set
            {
                if (parentTransform == null) { localPos = value; return; }
                Vector3 p = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                Vector3 s = parentTransform.lossyScale;
                localPos = new Vector3(Divide(p.x, s.x), Divide(p.y, s.y), Divide(p.z, s.z));
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>Setting it keeps the world pose.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScl = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
            }
        }

        static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 up { get { return rotation * Vector3.up; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>True for the transform itself and for any of its descendants.</summary>
        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (t == other) return true;
            }
            return false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
    }

    /// <summary>
    /// Has no members here, unlike Unity's Touch, which carries position, phase and finger id.
    /// </summary>
    public struct Touch
    {
    }

    public static class Input
    {
        /// <summary>Pixels, origin bottom-left.</summary>
        public static Vector3 mousePosition { get { return EngineHost.mouse; } }
        /// <summary>
        /// Only button 0 is ever reported as held; buttons 1 and 2 always read as not pressed here,
        /// while Unity reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && EngineHost.held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && EngineHost.held && !EngineHost.wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !EngineHost.held && EngineHost.wasHeld; }
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        public static string persistentDataPath { get; internal set; }

        public static void LoadLevel(int index) { EngineHost.pendingLoad = index; }

        public static void LoadLevel(string name)
        {
            int index = EngineHost.scenes.FindIndex(s => s.Key == name);
            if (index < 0) Debug.Log("Level '" + name + "' (-1) couldn't be loaded");
            else EngineHost.pendingLoad = index;
        }

        public static void Quit() { EngineHost.Quit(); }
    }
}
