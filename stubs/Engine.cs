/*
 * Plain stand-in for the Unity engine: the frame loop, scene loading and messages that wake, update
 * and draw the game's scripts, and the small surface a host program drives it with (scenes, screen,
 * data folder, mouse, frames, the drawing list). No renderer: drawing is recorded as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static int? pendingLoad;
        internal static Vector3 mouse;
        internal static bool held, wasHeld;
        static Vector3 lastMouse;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>The last frame's Repaint calls, back to front, one line each.</summary>
        public static List<string> DrawList { get; private set; }
        public static bool HasQuit { get; private set; }

        static EngineHost() { Reset(); }

        /// <summary>Forgets every scene and object: a fresh engine.</summary>
        public static void Reset()
        {
            objects.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            pendingLoad = null;
            held = wasHeld = false;
            mouse = lastMouse = Vector3.zero;
            DrawList = new List<string>();
            HasQuit = false;
            Time.timeScale = 1f;
            Time.time = 0;
            Time.deltaTime = FrameTime;
            Screen.width = 800;
            Screen.height = 600;
            Physics.contacts.Clear();
            GUI.pressed = null;
            Application.loadedLevel = -1;
            Application.loadedLevelName = "";
        }

        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetDataPath(string folder)
        {
            System.IO.Directory.CreateDirectory(folder);
            Application.persistentDataPath = folder;
        }

        /// <summary>Loads a scene at once, as the player does with scene 0 at start.</summary>
        public static void Start(int scene)
        {
            pendingLoad = scene;
            EndOfFrame();
        }

        /// <summary>Mouse position in GUI pixels (origin top-left) and button state for the next frames.</summary>
        public static void SetMouse(float x, float y, bool pressed)
        {
            mouse = new Vector3(x, Screen.height - y, 0);
            held = pressed;
        }

        /// <summary>Removes the object and its children from the scene: a prefab, never woken, drawn or found.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) Prefab(child.gameObject);
            return go;
        }

        public static void Quit()
        {
            if (HasQuit) return;
            foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnApplicationQuit");
            HasQuit = true;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++) Frame();
        }

        public static void Frame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour mb in Behaviours()) StartIfDue(mb);
            if (Time.timeScale > 0)
            {
                // FixedUpdate and Physics.Step run once per frame with the frame's deltaTime, 1/60
                // s at time scale 1; Unity instead runs FixedUpdate on its own fixed step, zero or
                // more times a frame.
                Run("FixedUpdate");
                Physics.Step(Time.deltaTime);
            }
            Run("Update");
            Run("LateUpdate");
            RunGUI();
            EndOfFrame();
            wasHeld = held;
            lastMouse = mouse;
        }

        static void Run(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                StartIfDue(mb);
                if (Runs(mb)) Call(mb, message);
            }
        }

        static void RunGUI()
        {
            List<MonoBehaviour> guis = Behaviours().Where(mb => Find(mb.GetType(), "OnGUI") != null).ToList();
            // Scripts get at most one input event a frame, chosen from the change in button and
            // position, then a Repaint; Unity also sends Layout events, which this stub never
            // does.
            EventType type = held && !wasHeld ? EventType.MouseDown : !held && wasHeld ? EventType.MouseUp
                : held && mouse != lastMouse ? EventType.MouseDrag : EventType.Repaint;
            Vector2 guiMouse = new Vector2(mouse.x, Screen.height - mouse.y);
            if (type != EventType.Repaint)
            {
                Event.current = new Event(type, guiMouse);
                foreach (MonoBehaviour mb in guis.OrderBy(mb => mb.guiDepth)) GUIPass(mb);
            }
            DrawList = new List<string>();
            Event.current = new Event(EventType.Repaint, guiMouse);
            foreach (MonoBehaviour mb in guis.OrderByDescending(mb => mb.guiDepth)) GUIPass(mb);
            if (!held) GUI.pressed = null;
        }

        static void GUIPass(MonoBehaviour mb)
        {
            StartIfDue(mb);
            if (!Runs(mb)) return;
            GUI.BeginScript();
            Call(mb, "OnGUI");
            mb.guiDepth = GUI.depth;
        }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingLoad.HasValue) Load(pendingLoad.Value);
        }

        static void Load(int index)
        {
            pendingLoad = null;
            foreach (GameObject go in objects.Where(g => !g.keep && g.transform.parent == null).ToArray()) DestroyNow(go);
            Physics.contacts.Clear();
            Application.loadedLevel = index;
            Application.loadedLevelName = scenes[index].Key;
            int first = objects.Count;
            building++;
            try { scenes[index].Value(); }
            finally { building--; }
            WakeFrom(first);
            foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnLevelWasLoaded", index);
        }

        /// <summary>Makes every object registered since index first live, then wakes their scripts in order.</summary>
        static void WakeFrom(int first)
        {
            List<GameObject> made = objects.Skip(first).ToList();
            foreach (GameObject go in made) go.live = true;
            foreach (GameObject go in made)
            {
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) Wake(mb, false);
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.live = building == 0;
        }

        static int building;

        internal static void Keep(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            MarkKept(go);
        }

        static void MarkKept(GameObject go)
        {
            go.keep = true;
            foreach (Transform child in go.transform.children) MarkKept(child.gameObject);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
                return;
            }
            Component comp = (Component)o;
            MonoBehaviour mb = comp as MonoBehaviour;
            // A destroyed script gets only OnDisable here; Unity also calls OnDestroy on a script
            // that was awoken.
            if (mb != null && mb.awoken && Active(mb)) Call(mb, "OnDisable");
            comp.gameObject.components.Remove(comp);
            comp.destroyed = true;
        }

        /// <summary>Scripts on live objects of the scene, in creation order.</summary>
        internal static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(g => g.live).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }

        /// <summary>Enabled, not destroyed, on an active object of the scene.</summary>
        static bool Active(MonoBehaviour mb)
        {
            return mb.enabled && !mb.destroyed && mb.gameObject.active && mb.gameObject.live;
        }

        static bool Runs(MonoBehaviour mb) { return mb.started && Active(mb); }

        static void StartIfDue(MonoBehaviour mb)
        {
            if (mb.started || !mb.awoken || !Active(mb)) return;
            mb.started = true;
            Call(mb, "Start");
        }

        internal static void Wake(MonoBehaviour mb, bool activating)
        {
            GameObject go = mb.gameObject;
            if (!go.live || !go.active || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.enabled && go.active && !mb.destroyed) Call(mb, "OnEnable");
            }
            else if (activating && mb.enabled) Call(mb, "OnEnable");
        }

        static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls the named method at any access level; an exception is logged, as the engine does.</summary>
        internal static bool Call(Component c, string name, object arg = null)
        {
            MethodInfo m = c is MonoBehaviour ? Find(c.GetType(), name) : null;
            if (m == null || c.destroyed) return false;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception in " + c.GetType().Name + "." + name + ": " + e.InnerException);
            }
            return true;
        }

        /// <summary>
        /// Creates a component with its constructor, even a private one. For a new script, null public
        /// fields are filled as the engine's loading of saved fields does: serializable objects, empty
        /// arrays and empty strings.
        /// </summary>
        internal static Component CreateComponent(GameObject go, Type type, bool fill)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            if (fill && c is MonoBehaviour) Fill(c, 0);
            go.components.Add(c);
            return c;
        }

        static IEnumerable<FieldInfo> SavedFields(Type type)
        {
            // Only public fields count as saved here, so Fill and Instantiate skip private fields
            // marked SerializeField, which Unity serializes and copies.
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly && f.DeclaringType != typeof(Object)
                && !typeof(Delegate).IsAssignableFrom(f.FieldType));
        }

        static void Fill(object target, int depth)
        {
            foreach (FieldInfo f in SavedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (depth < 4 && t != typeof(object) && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(t);
                    Fill(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>A live copy of the object and its children, named NAME(Clone), woken as a new object.</summary>
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            int first = objects.Count;
            GameObject clone = CloneTree(original, map);
            clone.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                Type type = pair.Key.GetType();
                IEnumerable<FieldInfo> fields = pair.Key is MonoBehaviour ? SavedFields(type).Where(f => f.DeclaringType.IsSubclassOf(typeof(MonoBehaviour)))
                    : AllFields(type);
                foreach (FieldInfo f in fields) f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map));
                if (pair.Key is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            WakeFrom(first);
            return clone;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
            }
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name) { tag = original.tag };
            go.activeSelf = original.activeSelf;
            go.live = false;
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                map[c] = CreateComponent(go, c.GetType(), false);
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject copy = CloneTree(child.gameObject, map);
                copy.transform.parent = go.transform;
                copy.transform.localPosition = child.localPosition;
                copy.transform.localRotation = child.localRotation;
                copy.transform.localScale = child.localScale;
            }
            return go;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null) { Object copy; return map.TryGetValue(o, out copy) ? copy : o; }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value == null || value is string || value.GetType().IsValueType || !value.GetType().IsDefined(typeof(SerializableAttribute), false) || value is Delegate || value is ICollection) return value;
            object result = Activator.CreateInstance(value.GetType(), true);
            foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) f.SetValue(result, CopyValue(f.GetValue(value), map));
            return result;
        }
    }
}
