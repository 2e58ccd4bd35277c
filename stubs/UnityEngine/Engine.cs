// Stand-in for the Unity engine's player loop: lifecycle calls, frames and time, Invoke, coroutines,
// Destroy, Instantiate's deep copy, scenes by build index, and the host-side driver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> _toDestroy = new List<(Object, float)>();
        static readonly HashSet<GameObject> _kept = new HashSet<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame;
        static bool _inFrame, _inEndOfFrame;
        internal static int? pendingScene;
        internal static AsyncOperation pendingAsync;

        // Found by name on the type and its base types, whatever their access.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                null, Type.EmptyTypes, null);
            return _methods[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            try
            {
                if (m.Invoke(mb, null) is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go is null) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Behaviours.Add(mb);
                Call(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.go.activeInHierarchy;
            }
            if (!active) StopCoroutines(mb);
            bool want = active && mb.enabled;
            if (want == mb.on) return;
            mb.on = want;
            Call(mb, want ? "OnEnable" : "OnDisable");
        }

        internal static void Refresh(GameObject g)
        {
            foreach (var mb in g.transform.Walk().SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList()) Sync(mb);
        }

        static void StopCoroutines(MonoBehaviour mb) { foreach (var c in Coroutines) if (c.Owner == (object)mb) c.done = true; }

        internal static void Frame(float dt)
        {
            frame++;
            _inFrame = true;
            Time.Advance(dt);
            var list = Behaviours.ToList();
            foreach (var mb in list)
                if (mb.on && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in list)
                if (mb.on && mb.started && !mb.destroyed) Call(mb, "Update");
            foreach (var mb in list.Where(b => b.invokes.Count > 0))
            {
                foreach (var inv in mb.invokes.ToList())
                {
                    if (mb.destroyed || !mb.go.activeInHierarchy || inv.Time > Time.time || !mb.invokes.Contains(inv)) continue;
                    if (inv.Repeat >= 0) inv.Time += inv.Repeat; else mb.invokes.Remove(inv);
                    var m = FindMethod(mb.GetType(), inv.Method);
                    if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + inv.Method + " couldn't be called."); continue; }
                    try { m.Invoke(mb, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                }
            }
            RunCoroutines(false);
            foreach (var mb in list)
                if (mb.on && mb.started && !mb.destroyed) Call(mb, "LateUpdate");
            _inEndOfFrame = true;
            RunCoroutines(true);
            _inEndOfFrame = false;
            foreach (var d in _toDestroy.Where(d => d.time < 0 || d.time <= Time.time).ToList())
            {
                _toDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingScene.HasValue) SwitchTo(pendingScene.Value);
            else if (pendingAsync != null)
            {
                var op = pendingAsync;
                // Progress climbs by 0.1 per frame up to a cap of 0.9 and reaches 1 only when the
                // scene switches, while in Unity the pace follows the actual loading work.
                op.progress = Math.Min(0.9f, op.progress + 0.1f);
                if (op.progress >= 0.9f && op.allowSceneActivation) { SwitchTo(op.scene); op.progress = 1; op.isDone = true; }
            }
            _inFrame = false;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { Owner = owner, Routine = routine };
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                bool more;
                try { more = c.Routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more || c.done) { c.done = true; return; }
                object y = c.Routine.Current;
                if (y is IEnumerator nested) y = StartCoroutine(c.Owner, nested);
                if (y is Coroutine child && child.done) continue;
                c.wait = y;
                c.frame = frame;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                else if (y is WaitForSecondsRealtime r) c.until = Time.unscaledTime + r.waitTime;
                else if (y is WaitForEndOfFrame) c.frame = _inFrame && !_inEndOfFrame ? frame : frame + 1;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToList())
            {
                if (c.done) continue;
                if (c.Owner.destroyed || !c.Owner.go.activeInHierarchy) { c.done = true; continue; }
                bool ready;
                switch (c.wait)
                {
                    case WaitForEndOfFrame _: ready = endOfFrame && frame >= c.frame; break;
                    case WaitForSeconds _: ready = !endOfFrame && Time.time >= c.until; break;
                    case WaitForSecondsRealtime _: ready = !endOfFrame && Time.unscaledTime >= c.until; break;
                    case Coroutine child: ready = !endOfFrame && child.done; break;
                    case AsyncOperation op: ready = !endOfFrame && op.isDone; break;
                    // WaitForFixedUpdate, null and any other yield end up here and resume on a
                    // later frame, since no physics step runs in this stub; Unity resumes
                    // WaitForFixedUpdate right after the next FixedUpdate.
                    default: ready = !endOfFrame && frame > c.frame; break;
                }
                if (ready) Step(c);
            }
            Coroutines.RemoveAll(c => c.done);
        }

        internal static void Destroy(Object obj, float t) => _toDestroy.Add((obj, t <= 0 ? -1 : Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Transform tr) obj = tr.gameObject;
            if (obj is GameObject g)
            {
                var all = g.transform.Walk().Select(t => t.gameObject).ToList();
                var mbs = all.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList();
                foreach (var mb in mbs) if (mb.on) { mb.on = false; Call(mb, "OnDisable"); }
                foreach (var mb in mbs) if (mb.awoken) Call(mb, "OnDestroy");
                g.transform.Detach();
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.components) c.destroyed = true;
                    Live.Remove(x);
                    _kept.Remove(x);
                }
                foreach (var mb in mbs) Forget(mb);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.on) { mb.on = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    Forget(mb);
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            mb.destroyed = true;
            Behaviours.Remove(mb);
            mb.invokes.Clear();
            StopCoroutines(mb);
        }

        internal static void KeepOnLoad(Object obj)
        {
            var g = obj as GameObject ?? (obj as Component)?.gameObject;
            if (!(g is null)) _kept.Add(g.transform.root.gameObject);
        }

        // Loading destroys every object but those kept on load, then runs the scene's builder.
        internal static void SwitchTo(int buildIndex)
        {
            pendingScene = null;
            pendingAsync = null;
            foreach (var g in Live.Where(g => g.transform.parent is null && !_kept.Contains(g)).ToList()) DestroyNow(g);
            _toDestroy.RemoveAll(d => d.obj.destroyed);
            SceneManagement.SceneManager.active = buildIndex;
            if (Host.Scenes.TryGetValue(buildIndex, out var build)) build();
            else Debug.LogError("Scene with build index " + buildIndex + " is not in the build");
        }

        // Instantiate: a deep copy of the hierarchy; each component is a new instance of its type with
        // its serializable fields copied, references into the copied hierarchy pointing at the copies.
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject CopyObject(GameObject s)
            {
                var d = new GameObject(s.name) { active = s.active, tag = s.tag };
                if (s.transform is RectTransform rt) d.AddComponent<RectTransform>().rect = rt.rect;
                var dt = d.transform;
                dt.localPosition = s.transform.localPosition; dt.localRotation = s.transform.localRotation; dt.localScale = s.transform.localScale;
                map[s] = d; map[s.transform] = dt;
                foreach (var child in s.transform.children)
                {
                    var dc = CopyObject(child.gameObject).transform;
                    dc.Link(dt);
                }
                foreach (var comp in s.components.Skip(1))
                {
                    var nc = (Component)Activator.CreateInstance(comp.GetType(), true);
                    d.Attach(nc);
                    map[comp] = nc;
                    pairs.Add((comp, nc));
                }
                return d;
            }
            var root = CopyObject(src);
            root.name = src.name + "(Clone)";
            foreach (var (s, d) in pairs)
            {
                CopyFields(s, d, map);
                if (s is Behaviour sb) ((Behaviour)d).enabledSelf = sb.enabled;
            }
            if (!(parent is null))
            {
                root.transform.Link(parent);
                if (worldPositionStays) { root.transform.position = src.transform.position; root.transform.rotation = src.transform.rotation; }
            }
            Refresh(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static bool Stop(Type t) => t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object);

        static void CopyFields(object s, object d, Dictionary<object, object> map)
        {
            // Every instance field of a copied kind is copied, including private fields without
            // SerializeField and readonly fields, while Unity's Instantiate copies only public or
            // SerializeField fields that are neither NonSerialized nor readonly.
            for (var t = s.GetType(); !Stop(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Copied(f.FieldType)) f.SetValue(d, CloneValue(f.GetValue(s), map));
        }

        // The kinds of value Unity serializes; anything else keeps what the new instance's constructor gave it.
        static bool Copied(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray || typeof(Events.UnityEventBase).IsAssignableFrom(t)
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            || ((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t));

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            if (v is Object) return v;
            if (v is Events.UnityEventBase e) return e.CloneRemapped(o => map.TryGetValue(o, out var m) ? (Object)m : o);
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) nl.Add(CloneValue(item, map));
                return nl;
            }
            if (!Copied(v.GetType())) return v;
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
            // The map keeps one copy for each source object, so two fields that shared an instance
            // still share one copy after cloning, while Unity's serializer, without
            // SerializeReference, gives each field its own separate copy.
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal bool done;
        internal object wait;
        internal int frame;
        internal float until;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { public float waitTime; public WaitForSecondsRealtime(float time) { waitTime = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal int scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount => Engine.frame;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // deltaTime is the host's step times timeScale with no cap, while Unity limits
            // deltaTime to Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
        }
    }

    /// <summary>
    /// The host's side of the engine: the scenes in the build, the frames, and a user's pointer.
    /// </summary>
    public static class Host
    {
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        public static float FrameRate = 30;

        public static void LoadScene(int buildIndex) => Engine.SwitchTo(buildIndex);
        public static void Frame() => Engine.Frame(1f / FrameRate);
        public static void Run(float seconds)
        {
            for (int i = Math.Max(1, (int)Math.Round(seconds * FrameRate)); i > 0; i--) Frame();
        }

        public static GameObject Find(string name) => Engine.Live.LastOrDefault(g => g.activeInHierarchy && g.name == name);
        public static IEnumerable<GameObject> ActiveRoots => Engine.Live.Where(g => g.transform.parent is null && g.activeInHierarchy);

        public static void PointerDown(GameObject target) => Send<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));
        public static void PointerUp(GameObject target) => Send<IPointerUpHandler>(target, (h, e) => h.OnPointerUp(e));
        public static void Click(GameObject target) => Send<IPointerClickHandler>(target, (h, e) => h.OnPointerClick(e));

        // As Unity's event system: the nearest object up the hierarchy that handles the event gets it.
        static void Send<T>(GameObject target, Action<T, PointerEventData> call)
        {
            for (var t = target.transform; !(t is null); t = t.parent)
            {
                var handlers = t.gameObject.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition, pointerPress = target };
                foreach (var h in handlers)
                {
                    try { call(h, data); } catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Scenes by build index; the host registers one builder per index (Host.Scenes).
    public static class SceneManager
    {
        internal static int active = -1;
        public static int activeSceneBuildIndex => active;
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.pendingAsync = new AsyncOperation { scene = sceneBuildIndex };
    }
}
