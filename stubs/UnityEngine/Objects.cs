// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour (Start, Update,
// FixedUpdate, Invoke, coroutines, SendMessage, OnDestroy) and the scene they live in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string objectName;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !Alive(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, Tuple.Create(position, rotation)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

        /// <summary>The object goes at the end of this frame, or after the delay.</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float delay) { if (Alive(obj)) Scene.toDestroy.Add(Tuple.Create(obj, Time.time + delay)); }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool inScene;
        bool active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool addToScene)
        {
            this.name = name;
            Attach(new Transform());
            if (addToScene) Scene.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value) { active = value; }
        public void SetActiveRecursively(bool value) { foreach (Transform t in GetComponentsInChildren<Transform>(true)) t.gameObject.active = value; }

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            // Unity calls Awake as soon as a behaviour is added to a live object, but this stub
            // never sends Awake, OnEnable or OnDisable; only Start comes, on the next Frame.
            if (inScene && c is MonoBehaviour) Scene.behaviours.Add(c as MonoBehaviour);
            return c;
        }
        public T AddComponent<T>() where T : Component, new() { return Attach(new T()); }
        public Component AddComponent(Type type) { return Attach((Component)Activator.CreateInstance(type)); }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T && !c.destroyed) return c as T;
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }
        void Collect<T>(List<T> found, bool includeInactive) where T : class
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) if (c is T && !c.destroyed) found.Add(c as T);
            foreach (Transform child in transform.children) child.gameObject.Collect(found, includeInactive);
        }

        /// <summary>Calls the named method, private or public, on every behaviour of this object; a method that
        /// returns IEnumerator runs as a coroutine.</summary>
        public void SendMessage(string methodName) { Send(methodName, null, false); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, true); }
        void Send(string methodName, object value, bool hasValue)
        {
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = Scene.Method(b.GetType(), methodName);
                // A behaviour with no method of that name is skipped silently here, while Unity's
                // SendMessage by default logs an error when no receiver is found.
                if (m == null) continue;
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { hasValue ? Convert(value, m.GetParameters()[0].ParameterType) : null };
                object result = Scene.Call(b, m, args);
                if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
            }
        }
        static object Convert(object value, Type type)
        {
            return value is IConvertible && type.IsPrimitive ? System.Convert.ChangeType(value, type) : value;
        }

        /// <summary>Finds an active object of the loaded scene by name, or by a path such as "A/B".</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in Scene.objects)
            {
                if (go.destroyed || go.name != path[path.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == path[i];
                }
                if (match) return go;
            }
            return null;
        }

        /// <summary>
        /// A tag that was never defined just gives an empty array in this stub, while Unity throws
        /// for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Scene.objects.Where(go => !go.destroyed && go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public void Invoke(string methodName, float time) { Scene.invokes.Add(new Scene.Invocation { target = this, method = methodName, due = Time.time + time, repeat = -1 }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scene.invokes.Add(new Scene.Invocation { target = this, method = methodName, due = Time.time + time, repeat = repeatRate }); }

        /// <summary>Runs the routine up to its first yield now, and on from there each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Scene.Routine r = new Scene.Routine { owner = this, routine = routine };
            Scene.Step(r);
            return new Coroutine();
        }
    }

    /// <summary>The loaded scene and its frame loop, which the host drives.</summary>
    public static class Scene
    {
        internal class Invocation { public MonoBehaviour target; public string method; public float due, repeat; }
        internal class Routine { public MonoBehaviour owner; public IEnumerator routine; public float until; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Tuple<Object, float>> toDestroy = new List<Tuple<Object, float>>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static float fixedTime;

        /// <summary>The scenes the host can build, by name.</summary>
        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static string pendingLevel;

        internal static void Add(GameObject go)
        {
            go.inScene = true;
            objects.Add(go);
            foreach (Component c in go.components) if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            Tuple<Type, string> key = Tuple.Create(type, name);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[key] = m;
            }
            return m;
        }

        internal static object Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); return null; }
        }

        static void Message(MonoBehaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name);
            if (m != null) Call(b, m, null);
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        /// <summary>Runs one frame: Start for new behaviours, FixedUpdate and physics every 0.02 s, Update,
        /// invokes and coroutines, then the destroys and any level load that were asked for.</summary>
        public static void Frame()
        {
            Time.NextFrame();
            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Live(b)) Message(b, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Live(b)) Message(b, "Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.due > Time.time || !invokes.Contains(i)) continue;
                if (i.target.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat < 0) invokes.Remove(i); else i.due += i.repeat;
                Message(i.target, i.method);
            }
            foreach (Routine r in routines.ToArray())
            {
                routines.Remove(r);
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) continue;
                if (r.until > Time.time) routines.Add(r); else Step(r);
            }
            EndFrame();
            Input.EndFrame();
        }

        /// <summary>Handles the destroys that are due and any level load that was asked for.</summary>
        public static void EndFrame()
        {
            foreach (Tuple<Object, float> d in toDestroy.ToArray())
                if (d.Item2 <= Time.time) { toDestroy.Remove(d); Remove(d.Item1); }
            if (pendingLevel != null) LoadNow();
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.started || !Live(b)) continue;
                    b.started = any = true;
                    Message(b, "Start");
                }
            }
        }

        internal static void Step(Routine r)
        {
            if (!r.routine.MoveNext()) return;
            WaitForSeconds wait = r.routine.Current as WaitForSeconds;
            // Any yielded value other than WaitForSeconds waits only one frame here, including the
            // Coroutine that StartCoroutine returns. In Unity, yielding a Coroutine waits until
            // that routine ends.
            r.until = wait == null ? 0 : Time.time + wait.seconds;
            routines.Add(r);
        }

        static void Remove(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go == null)
            {
                Component c = (Component)o;
                if (c is MonoBehaviour) Message((MonoBehaviour)c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                behaviours.Remove(c as MonoBehaviour);
                return;
            }
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                foreach (MonoBehaviour b in t.gameObject.components.OfType<MonoBehaviour>().ToArray()) Message(b, "OnDestroy");
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components) c.destroyed = true;
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.RemoveAll(x => x.destroyed);
            behaviours.RemoveAll(x => x.destroyed);
        }

        internal static void LoadNow()
        {
            string level = pendingLevel;
            pendingLevel = null;
            Clear();
            Application.loadedLevelName = level;
            // A level name with no builder throws KeyNotFoundException from the dictionary, while
            // Unity logs an error and keeps the current scene.
            Builders[level]();
        }

        /// <summary>Destroys every object of the loaded scene, sending OnDestroy to its behaviours.</summary>
        public static void Clear()
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (!b.destroyed) Message(b, "OnDestroy");
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            routines.Clear();
            toDestroy.Clear();
            Physics.Reset();
            fixedTime = Time.time;
            Application.isQuitting = false;
        }

        /// <summary>Sends OnApplicationQuit to every behaviour of the scene.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (!b.destroyed) Message(b, "OnApplicationQuit");
        }

        /// <summary>The active objects of the loaded scene, in the order they were made.</summary>
        public static IEnumerable<GameObject> Active { get { return objects.Where(go => !go.destroyed && go.activeInHierarchy).ToList(); } }

        internal static IEnumerable<T> All<T>() where T : Component
        {
            foreach (GameObject go in objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is T && !c.destroyed) yield return (T)c;
        }
    }
}
