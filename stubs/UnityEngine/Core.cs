// Stand-in for the Unity engine: objects, game objects, components, the behaviour lifecycle and the frame step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => (o == null || o is Object) && this == (Object)o;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// A Transform queued here is later skipped with no message, unlike Unity, which logs an
        /// error when asked to destroy a Transform.
        /// </summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) PlayerLoop.pendingDestroy.Add(obj); }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var made = new List<(Component, Component)>();
            var copy = Clone(src, map, made);
            copy.name = src.name + "(Clone)";
            foreach (var (a, b) in made) CopyFields(a, b, map);
            PlayerLoop.AwakeNew(made.Select(p => p.Item2));
            return original is GameObject ? copy : map[original];
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> made)
        {
            var g = new GameObject(src.name, src.transform is RectTransform) { selfActive = src.selfActive };
            Transform a = src.transform, b = g.transform;
            b.lp = a.lp; b.lr = a.lr; b.ls = a.ls;
            if (a is RectTransform ra) ((RectTransform)b).sizeDelta = ra.sizeDelta;
            map[src] = g; map[a] = b;
            foreach (var c in src.comps.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = cc; made.Add((c, cc));
                g.Attach(cc);
            }
            foreach (var ch in a.children) Clone(ch.gameObject, map, made).transform.SetParent(b, false);
            return g;
        }

        // Shallow copy of the source component's fields; references into the copied hierarchy point at the copies.
        static void CopyFields(Component src, Component c, Dictionary<Object, Object> map)
        {
            object Remap(object v) => v is Object o && map.TryGetValue(o, out var m) ? m : v;
            for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                // Every instance field is copied, private and unserialized ones too, and lists and
                // other objects are shared, unlike Unity, which copies only serialized fields and
                // duplicates serializable lists.
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(src);
                    if (v is Array arr)
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length && na.Rank == 1; i++) na.SetValue(Remap(na.GetValue(i)), i);
                        v = na;
                    }
                    else if (v is UI.Button.ButtonClickedEvent e) v = e.Copy();
                    f.SetValue(c, Remap(v));
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool selfActive = true, prefab;
        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            prefab = PlayerLoop.suppress > 0;
            Attach(rect ? new RectTransform() : new Transform());
            if (prefab) return;
            PlayerLoop.all.Add(this);
            SceneManagement.SceneManager.recording?.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !prefab) PlayerLoop.behaviours.Add(mb);
        }

        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !prefab && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only Awake can run here; OnEnable and OnDisable are never called, unlike Unity, where
        /// activating or deactivating an object calls them.
        /// </summary>
        public void SetActive(bool value)
        {
            selfActive = value;
            if (activeInHierarchy) PlayerLoop.AwakeNew(GetComponentsInChildren<MonoBehaviour>());
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            PlayerLoop.AwakeNew(new[] { c });
            return c;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        internal List<T> GetComponentsInChildren<T>()
        {
            var list = new List<T>(GetComponents<T>());
            foreach (var ch in transform.children) list.AddRange(ch.gameObject.GetComponentsInChildren<T>());
            return list;
        }

        public static GameObject Find(string name) =>
            PlayerLoop.all.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);

        // Calls the method of that name, public or not, on each behaviour of an active object.
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            // A behaviour without the method is passed over with no message, unlike Unity, whose
            // default option logs an error when nothing receives the message.
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                var m = PlayerLoop.Method(mb.GetType(), methodName, true);
                if (m != null) PlayerLoop.Guard(() => m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value }));
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing this calls neither OnEnable nor OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame counts as exactly a sixtieth of a second, unlike Unity, where this is the
        /// measured time of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class PlayerLoop
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int suppress, deferAwake;
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        // host side
        public static GameObject[] Roots() => all.Where(g => !g.destroyed && g.transform.parent == null).ToArray();

        // host side: forgets every scene object (they compare equal to null) and queued work, for a fresh start.
        public static void Reset()
        {
            foreach (var g in all) { g.destroyed = true; g.comps.ForEach(c => c.destroyed = true); }
            all.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            Input.BeginFrame();
            Input.EndFrame();
        }

        // host side
        public static void RunFrame()
        {
            Input.BeginFrame();
            // Bodies move once per frame by the frame time, not on a separate fixed-timestep
            // physics loop as in Unity.
            foreach (var g in all.ToArray())
                foreach (var rb in g.GetComponents<Rigidbody2D>())
                    if (g.activeInHierarchy) rb.Step(Time.deltaTime);
            // Only Start and Update are called in a frame; FixedUpdate and LateUpdate never run,
            // unlike Unity.
            var snap = StartPending();
            foreach (var mb in snap)
                if (mb.started && Live(mb)) Call(mb, "Update");
            Guard(() => DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.deltaTime));
            ProcessDestroys();
            Input.EndFrame();
        }

        // host side: Start runs for each behaviour that is awake and not yet started, as a frame runs it first.
        public static MonoBehaviour[] StartPending()
        {
            var snap = behaviours.ToArray();
            foreach (var mb in snap)
                if (mb.awoken && !mb.started && Live(mb)) { mb.started = true; Call(mb, "Start"); }
            return snap;
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        internal static void AwakeNew(IEnumerable<Component> list)
        {
            if (deferAwake > 0) return;
            foreach (var c in list)
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
        }

        internal static void AwakePending() => AwakeNew(behaviours.ToArray());

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (o.destroyed) continue;
                if (o is GameObject g)
                {
                    var sub = new List<GameObject>();
                    Collect(g, sub);
                    foreach (var mb in sub.SelectMany(x => x.comps).OfType<MonoBehaviour>()) Gone(mb);
                    foreach (var x in sub) { x.destroyed = true; foreach (var c in x.comps) c.destroyed = true; }
                    g.transform.parent?.children.Remove(g.transform);
                }
                else if (o is Component c && !(c is Transform))
                {
                    if (c is MonoBehaviour mb) Gone(mb);
                    c.destroyed = true;
                    c.gameObject.comps.Remove(c);
                }
            }
            all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void Gone(MonoBehaviour mb) { if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy"); }

        internal static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (var ch in g.transform.children) Collect(ch.gameObject, into);
        }

        static void Call(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name, false);
            if (m != null) Guard(() => m.Invoke(mb, null));
        }

        internal static MethodInfo Method(Type type, string name, bool withArg)
        {
            if (methods.TryGetValue((type, name, withArg), out var found)) return found;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= (withArg ? 1 : 0));
            return methods[(type, name, withArg)] = found;
        }

        // An exception in a script is logged and the frame goes on. Also host side.
        public static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine($"Exception: {e.GetType().FullName}: {e.Message}");
                Console.WriteLine(e.StackTrace?.Split('\n')[0].Trim());
            }
        }
    }
}
