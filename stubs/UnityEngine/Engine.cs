// Stand-in for the Unity engine (library): the player loop, life cycle messages, Instantiate/Destroy and scenes.
// The start (example/) calls Engine.Step() for each frame and feeds input through Engine.PressKey.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Scene> scenes = new List<Scene>();
        internal static Scene ActiveScene { get { if (scenes.Count == 0) scenes.Add(new Scene("Main")); return scenes[0]; } }
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Action> pendingLoads = new List<Action>();
        internal static readonly List<Func<bool>> tweens = new List<Func<bool>>();
        internal static readonly Stopwatch clock = new Stopwatch();
        static float fixedTime;

        internal sealed class Invocation
        {
            public readonly MonoBehaviour target;
            public readonly string method;
            public float at;
            public readonly float repeat;
            public Invocation(MonoBehaviour target, string method, float at, float repeat)
            {
                this.target = target; this.method = method; this.at = at; this.repeat = repeat;
            }
        }

        /// <summary>Destroys every object and forgets all state, so a new run starts from an empty player.</summary>
        public static void Reset()
        {
            foreach (var g in scenes.SelectMany(s => s.roots).ToList()) Dispose(g);
            scenes.Clear();
            pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); pendingLoads.Clear(); tweens.Clear();
            Input.Clear();
            EventSystems.EventSystem.current = null;
            SceneManagement.SceneManager.Reset();
            Application.quitting = false;
            clock.Restart();
            Time.time = 0; Time.deltaTime = 0; fixedTime = 0;
        }

        /// <summary>One frame: scene loads, Start, FixedUpdate, Update, Invoke, coroutines, tweens, then deferred Destroy.</summary>
        public static void Step()
        {
            if (!clock.IsRunning) clock.Start();
            float now = (float)clock.Elapsed.TotalSeconds;
            // Time.deltaTime here is the raw wall-clock gap since the previous Step, with no upper
            // limit, whereas Unity caps it at Time.maximumDeltaTime.
            Time.deltaTime = now - Time.time;
            Time.time = now;
            Input.NextFrame();
            foreach (var load in pendingLoads.ToList()) { pendingLoads.Remove(load); load(); }

            var behaviours = ActiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var m in behaviours)
                if (!m.started && m.enabled && m.Alive && m.gameObject.activeInHierarchy) { m.started = true; Send(m, "Start"); }
            int fixedSteps = 0;
            // At most 10 FixedUpdate passes run in one frame, and after 10 the remaining backlog
            // is dropped by moving fixedTime to now. Unity bounds this catch-up through
            // Time.maximumDeltaTime rather than by a step count.
            while (fixedTime + Time.fixedDeltaTime <= now && fixedSteps++ < 10)
            {
                fixedTime += Time.fixedDeltaTime;
                foreach (var m in behaviours) if (m.isActiveAndEnabled && m.Alive) Send(m, "FixedUpdate");
            }
            if (fixedSteps >= 10) fixedTime = now;
            foreach (var m in behaviours) if (m.started && m.isActiveAndEnabled && m.Alive) Send(m, "Update");

            foreach (var inv in invokes.Where(i => i.at <= now).ToList())
            {
                if (inv.repeat >= 0) inv.at = now + Math.Max(inv.repeat, 0.001f); else invokes.Remove(inv);
                if (inv.target.Alive) Call(inv.target, inv.method); else invokes.Remove(inv);
            }
            // The list also holds coroutines started earlier in this frame by Awake, Start or
            // Update. Such a coroutine that yielded null is Ready here, so it runs on to its next
            // yield in this same frame, whereas Unity resumes it on the next frame.
            foreach (var co in coroutines.ToList())
            {
                if (!co.done && (!co.owner.Alive || !co.owner.gameObject.activeInHierarchy)) co.done = true;
                if (!co.done && co.Ready) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
            tweens.RemoveAll(t => !t());
            foreach (var o in pendingDestroy.ToList()) Dispose(o);
            pendingDestroy.Clear();
        }

        /// <summary>Calls OnApplicationQuit on every behaviour, as the player does when it closes.</summary>
        public static void Quit()
        {
            foreach (var m in scenes.SelectMany(s => s.roots).SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true)).ToList())
                Send(m, "OnApplicationQuit");
        }

        /// <summary>Every active object of every scene, in hierarchy order.</summary>
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (var s in scenes.ToList())
                foreach (var r in s.roots.ToList())
                    foreach (var g in Walk(r)) yield return g;
        }

        static IEnumerable<GameObject> Walk(GameObject g)
        {
            if (!g.activeSelf || !g.Alive) yield break;
            yield return g;
            foreach (var c in g.transformValue.children.ToList())
                foreach (var x in Walk(c.gameObject)) yield return x;
        }

        internal static bool PathEndsWith(GameObject g, string path)
        {
            var parts = path.Split('/');
            Transform t = g.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parentValue)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        /// <summary>All objects in the hierarchy of g, the object itself first.</summary>
        internal static IEnumerable<GameObject> Hierarchy(GameObject g)
        {
            yield return g;
            foreach (var c in g.transformValue.children.ToList())
                foreach (var x in Hierarchy(c.gameObject)) yield return x;
        }

        /// <summary>Awake (once), then OnEnable for a component that has just become active in the hierarchy.</summary>
        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour m) || !m.Alive) return;
            if (!m.awoken) { m.awoken = true; Send(m, "Awake"); }
            if (m.enabled && m.Alive && m.gameObject.activeInHierarchy) Send(m, "OnEnable");
        }

        /// <summary>Sends the life cycle messages after g's place or active flag changed.</summary>
        internal static void HierarchyChanged(GameObject g, bool wasActive)
        {
            bool now = g.activeInHierarchy;
            if (now == wasActive) return;
            foreach (var o in Hierarchy(g).ToList())
            {
                if (!o.activeSelf) continue;
                if (o != g && !IsActiveUpTo(o, g)) continue;
                foreach (var c in o.components.ToList())
                {
                    if (now) Activate(c);
                    else if (c is MonoBehaviour m && m.awoken && m.enabled) Send(m, "OnDisable");
                }
            }
        }

        static bool IsActiveUpTo(GameObject o, GameObject top)
        {
            for (Transform t = o.transformValue; t != null && t.gameObject != top; t = t.parentValue)
                if (!t.gameObject.activeSelf) return false;
            return true;
        }

        static void Dispose(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                bool was = g.activeInHierarchy;
                foreach (var x in Hierarchy(g).Reverse().ToList())
                    foreach (var c in x.components.ToList())
                    {
                        if (was && x.activeInHierarchy && c is MonoBehaviour m && m.awoken && m.enabled) Send(m, "OnDisable");
                        if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                    }
                if (g.transformValue.parentValue != null) g.transformValue.parentValue.children.Remove(g.transformValue);
                else g.scene?.roots.Remove(g);
                foreach (var x in Hierarchy(g).ToList())
                {
                    x.destroyed = true;
                    foreach (var c in x.components) c.destroyed = true;
                }
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m && m.awoken)
                {
                    if (m.enabled && c.gameObject.activeInHierarchy) Send(m, "OnDisable");
                    Send(m, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var mi)) return mi;
            for (Type t = type; t != null && mi == null; t = t.BaseType)
                mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = mi;
        }

        /// <summary>Sends a life cycle message; an exception is logged and the loop goes on, as in Unity.</summary>
        internal static void Send(MonoBehaviour m, string message)
        {
            var mi = Method(m.GetType(), message);
            if (mi == null) return;
            try
            {
                var r = mi.Invoke(m, null);
                if (r is IEnumerator e && message == "Start") m.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static void Call(MonoBehaviour m, string method)
        {
            if (Method(m.GetType(), method) == null) Debug.LogError("Trying to Invoke method: " + m.GetType().Name + "." + method + " couldn't be called.");
            else Send(m, method);
        }

        internal static bool Serialized(FieldInfo f)
        {
            // Only the field's modifiers and attributes are checked, not whether Unity can
            // serialize its type. So Copy here also copies a field such as a public Dictionary,
            // which Unity's Instantiate leaves at its initial value in the clone.
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        /// <summary>Instantiate: a deep copy of the hierarchy and its components, references inside it pointing at the copies.</summary>
        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (!(pair.Key is Component src)) continue;
                foreach (var f in SerializedFields(src.GetType()))
                    f.SetValue(pair.Value, Remap(f.GetValue(src), map));
            }
            if (parent != null) { copy.scene = null; copy.transformValue.parentValue = parent; parent.children.Add(copy.transformValue); }
            else { copy.scene = ActiveScene; ActiveScene.roots.Add(copy); }
            if (copy.activeInHierarchy)
                foreach (var o in Hierarchy(copy).Where(x => x.activeInHierarchy).ToList())
                    foreach (var c in o.components.ToList()) Activate(c);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, null) { activeSelfValue = src.activeSelf, placeholder = src.placeholder };
            map[src] = g;
            map[src.transformValue] = g.transformValue;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObjectValue = g;
                g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transformValue.children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transformValue.parentValue = g.transformValue;
                g.transformValue.children.Add(cc.transformValue);
            }
            return g;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    return na;
                case IList l when value.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var x in l) nl.Add(Remap(x, map));
                    return nl;
                // Anything other than a Unity object, an array or a generic list is shared by
                // reference between original and clone, including instances of plain serializable
                // classes. Unity's Instantiate gives the clone its own copy of such serialized
                // data.
                default: return value;
            }
        }
    }

    /// <summary>Blank placeholders for the scene and prefab content that isn't written (design.md, rules 1 and 2).</summary>
    internal static class Placeholders
    {
        static readonly Stack<Type> filling = new Stack<Type>();

        internal static void Fill(Component c)
        {
            if (filling.Contains(c.GetType())) return;
            filling.Push(c.GetType());
            try
            {
                foreach (var f in Engine.SerializedFields(c.GetType()))
                {
                    // Unity leaves an unassigned reference field null. Here, on AddComponent, a
                    // null Sprite, GameObject or concrete Component field declared outside
                    // UnityEngine is filled with a blank named after the field. It becomes a child
                    // of this object, or is kept outside every scene when the name ends in Prefab.
                    if (f.GetValue(c) != null || f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                    Type t = f.FieldType;
                    if (t == typeof(Sprite)) f.SetValue(c, new Sprite { name = f.Name });
                    else if (t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
                    {
                        var g = Child(c.gameObject, f.Name, t == typeof(GameObject) ? null : t, f.Name.EndsWith("Prefab"));
                        f.SetValue(c, t == typeof(GameObject) ? (object)g : g.GetComponent(t));
                    }
                }
            }
            finally { filling.Pop(); }
        }

        /// <summary>A blank child named n carrying a component of type t; a prefab one lives outside every scene.</summary>
        internal static GameObject Child(GameObject parent, string n, Type t, bool prefab = false)
        {
            var g = new GameObject(n, null) { placeholder = true, prefab = prefab || parent.prefab };
            if (!prefab)
            {
                g.transformValue.parentValue = parent.transformValue;
                parent.transformValue.children.Add(g.transformValue);
            }
            if (t != null && g.GetComponent(t) == null) g.AddComponent(t);
            else if (t == null && parent.activeInHierarchy) Engine.HierarchyChanged(g, false);
            return g;
        }
    }
}
