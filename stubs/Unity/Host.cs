// The host's loop: a class of the stand-in's own, not a Unity API. It does what the Unity player
// does around the scripts: keeps the scene, runs Awake/OnEnable/Start/Update/OnDisable/OnDestroy,
// coroutines, tweens and destroys frame by frame, runs callbacks of background work on the main
// thread, and lets the start and the tests reset the world, run frames and click as a touch would.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace UnityStandIn
{
    public static class Host
    {
        internal static List<Transform> roots = new List<Transform>();
        static readonly ConcurrentQueue<Action> mainQueue = new ConcurrentQueue<Action>();
        static readonly List<(int frame, Action action)> laterMessages = new List<(int, Action)>();
        static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        static readonly List<(float time, UnityEngine.Object obj)> timedDestroys = new List<(float, UnityEngine.Object)>();
        static readonly List<UnityEngine.Object> frameDestroys = new List<UnityEngine.Object>();
        static readonly SemaphoreSlim signal = new SemaphoreSlim(0);
        static int pending;
        /// <summary>Counts resets; background work started in an earlier world is dropped.</summary>
        internal static int World;

        /// <summary>The data folder: persistentDataPath and temporaryCachePath lie under it.</summary>
        public static string DataFolder { get; private set; }
        /// <summary>What Application.internetReachability answers; a test may change it.</summary>
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Every line the scripts logged since the last reset.</summary>
        public static readonly List<string> Logs = new List<string>();
        /// <summary>Every address that Application.OpenURL was given since the last reset.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>False keeps Debug.Log (not errors) off the console; the lines still reach Logs.</summary>
        public static bool Verbose = true;

        static Host()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            DataFolder = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "data");
        }

        /// <summary>Destroys the whole world and starts a new one, as after a restart of the app.</summary>
        public static void Reset(string dataFolder = null)
        {
            foreach (var r in roots.ToList()) DestroyNow(r.gameObject);
            roots = new List<Transform>();
            while (mainQueue.TryDequeue(out _)) { }
            laterMessages.Clear();
            coroutines.Clear();
            timedDestroys.Clear();
            frameDestroys.Clear();
            DG.Tweening.TweenManager.Clear();
            Interlocked.Increment(ref World);
            Interlocked.Exchange(ref pending, 0);
            Logs.Clear();
            OpenedUrls.Clear();
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            if (dataFolder != null) DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Screen.SetResolution(750, 1334, true);
            PlayerPrefs.Reload();
            Resources.Clear();
            AndroidStandIns.Reset();
        }

        // ---------------------------------------------------------------- frames

        /// <summary>Runs one frame of the given length.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var b in LiveBehaviours().ToList())
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Invoke(b, "Start");
                }
            for (int n = mainQueue.Count; n > 0 && mainQueue.TryDequeue(out var action); n--) Run(action);
            foreach (var m in laterMessages.Where(m => m.frame <= Time.frameCount && Volatile.Read(ref pending) == 0).ToList())
            {
                laterMessages.Remove(m);
                Run(m.action);
            }
            // Only Update is sent each frame; LateUpdate and FixedUpdate, which Unity also calls,
            // never run here.
            foreach (var b in LiveBehaviours().ToList())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Invoke(b, "Update");
            foreach (var co in coroutines.ToList()) StepCoroutine(co);
            DG.Tweening.TweenManager.Update(deltaTime);
            foreach (var d in timedDestroys.Where(d => d.time <= Time.time).ToList())
            {
                timedDestroys.Remove(d);
                DestroyNow(d.obj);
            }
            foreach (var d in frameDestroys.ToList()) DestroyNow(d);
            frameDestroys.Clear();
        }

        /// <summary>Runs frames of the given step until that many seconds have passed.</summary>
        public static void Wait(float seconds, float step = 0.05f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step) Frame(Math.Min(step, seconds - t));
        }

        /// <summary>
        /// Runs frames until no HTTP request or posted message is pending. While only requests are
        /// on the way it waits for them without running frames, so that little game time passes.
        /// Returns false when the time-out ran out first.
        /// </summary>
        public static bool RunUntilIdle(float deltaTime = 0.02f, int timeoutMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            int quiet = 0;
            while (DateTime.UtcNow < end)
            {
                if (!mainQueue.IsEmpty || laterMessages.Count > 0 && Volatile.Read(ref pending) == 0)
                {
                    Frame(deltaTime);
                    quiet = 0;
                }
                else if (Volatile.Read(ref pending) > 0)
                {
                    signal.Wait(20);
                }
                else
                {
                    if (quiet++ >= 2) return true;
                    Frame(deltaTime);
                }
            }
            return false;
        }

        public static bool Idle { get { return mainQueue.IsEmpty && laterMessages.Count == 0 && Volatile.Read(ref pending) == 0; } }

        /// <summary>Queues work to run on the main thread during the next frame (thread-safe).</summary>
        internal static void Post(Action action, int world)
        {
            if (world != World) return;
            mainQueue.Enqueue(action);
            signal.Release();
        }

        /// <summary>
        /// Delivers a message on a later frame once no request is pending, as the phone's answers
        /// arrive (a video or a login takes longer than the requests sent before it).
        /// </summary>
        static void PostLater(Action action, int frames = 1)
        {
            laterMessages.Add((Time.frameCount + frames, action));
        }

        /// <summary>Sends a message by name to the object of that name on a later frame.</summary>
        public static void PostMessage(string objectName, string method, object arg)
        {
            PostLater(() =>
            {
                var target = GameObject.Find(objectName);
                if (target == null) Debug.LogError("SendMessage: no object " + objectName);
                else target.SendMessage(method, arg);
            });
        }

        internal static int BeginPending() { Interlocked.Increment(ref pending); return World; }
        internal static void EndPending(int world)
        {
            if (world == World) Interlocked.Decrement(ref pending);
            signal.Release();
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------------------------------------------------------------- scene queries

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (var r in roots.ToList())
            {
                yield return r.gameObject;
                foreach (var d in r.Descendants().ToList()) yield return d.gameObject;
            }
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>());
        }

        internal static T FindObjectOfType<T>() where T : UnityEngine.Object
        {
            foreach (var g in AllObjects().Where(g => g.activeInHierarchy))
                foreach (var c in g.components)
                    if (c is T t && !c.destroyed) return t;
            return null;
        }

        /// <summary>The object at a path from a root ("Canvas/mainPanel/main"), without adding any.</summary>
        public static GameObject FindPath(string path)
        {
            var parts = path.Split('/');
            Transform current = roots.FirstOrDefault(r => r.name == parts[0]);
            for (int i = 1; i < parts.Length && current != null; i++)
                current = current.children.FirstOrDefault(c => c.name == parts[i]);
            return current?.gameObject;
        }

        /// <summary>Everything below the transform, depth-first.</summary>
        public static IEnumerable<Transform> Below(Transform t) { return t.Descendants(); }

        public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        /// <summary>
        /// Clicks a button or toggle as a touch would: a Button only when active in the hierarchy
        /// and enabled; a Toggle flips, honouring its group. Throws with the reason otherwise.
        /// </summary>
        public static void Click(string path)
        {
            var g = FindPath(path);
            if (g == null) throw new InvalidOperationException("no object at " + path);
            if (!g.activeInHierarchy) throw new InvalidOperationException(path + " is not active");
            var button = g.components.OfType<Button>().FirstOrDefault();
            var toggle = g.components.OfType<Toggle>().FirstOrDefault();
            if (button != null)
            {
                // Only enabled is checked here. A Unity Button or Toggle also ignores the press
                // when it is not interactable.
                if (!button.enabled) throw new InvalidOperationException(path + " is not clickable");
                Run(button.onClick.Invoke);
            }
            else if (toggle != null)
            {
                if (!toggle.enabled) throw new InvalidOperationException(path + " is not clickable");
                if (toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff) return;
                Run(() => toggle.isOn = !toggle.isOn);
            }
            else throw new InvalidOperationException(path + " is not a button or toggle");
        }

        /// <summary>Builds a graphic's mesh as the renderer would.</summary>
        public static VertexHelper BuildMesh(Graphic graphic)
        {
            var vh = new VertexHelper();
            typeof(Graphic).GetMethod("OnPopulateMesh", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(graphic, new object[] { vh });
            return vh;
        }

        /// <summary>The clips that are playing, as "object: clip".</summary>
        public static IEnumerable<string> Playing()
        {
            return AllObjects().SelectMany(g => g.components.OfType<AudioSource>())
                .Where(s => s.isPlaying && s.clip != null).Select(s => s.gameObject.name + ": " + s.clip.name);
        }

        // ---------------------------------------------------------------- lifecycle

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methodCache[(type, name)] = m;
                return m;
            }
        }

        static void Invoke(MonoBehaviour b, string name, object arg = null, bool withArg = false)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { withArg ? arg : (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
            // The method's return value is dropped, so a Start or other message written as an
            // IEnumerator never runs its body. Unity starts such a Start as a coroutine.
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) when (e is ArgumentException || e is TargetParameterCountException) { Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name + ": " + e.Message); }
        }

        internal static void SendTo(MonoBehaviour b, string method, object arg)
        {
            Invoke(b, method, arg, arg != null);
        }

        static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b) || c.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Invoke(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Invoke(b, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            if (!(c is MonoBehaviour b) || !b.enabledCalled) return;
            b.enabledCalled = false;
            StopCoroutines(b);
            Invoke(b, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy || !b.awoken || !(b is MonoBehaviour mb)) return;
            if (b.enabled && !b.enabledCalled) { b.enabledCalled = true; Invoke(mb, "OnEnable"); }
            else if (!b.enabled && b.enabledCalled) { b.enabledCalled = false; Invoke(mb, "OnDisable"); }
        }

        internal static void ActivationChanged(GameObject g, bool wasActive)
        {
            bool now = g.activeInHierarchy;
            if (now == wasActive) return;
            Propagate(g, now, true);
        }

        static void Propagate(GameObject g, bool active, bool isRoot = false)
        {
            if ((!g.selfActive && !isRoot) || g.destroyed) return;
            foreach (var c in g.components.ToList())
            {
                if (active && !g.activeInHierarchy) return;
                if (active) Wake(c); else Sleep(c);
            }
            foreach (var child in g.transform.children.ToList()) Propagate(child.gameObject, active);
        }

        internal static void ScheduleDestroy(UnityEngine.Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            if (t > 0) timedDestroys.Add((Time.time + t, obj));
            else frameDestroys.Add(obj);
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // A Transform given here destroys its whole GameObject, whereas Unity refuses to
            // destroy a Transform component and logs an error.
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = g.activeInHierarchy;
                foreach (var c in g.components.ToList())
                {
                    if (active) Sleep(c);
                    if (c is MonoBehaviour b && b.awoken) Invoke(b, "OnDestroy");
                    StopCoroutines(c as MonoBehaviour);
                    c.destroyed = true;
                }
                var t = g.transform;
                (t.parentTransform != null ? t.parentTransform.children : roots).Remove(t);
                g.destroyed = true;
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c)
            {
                if (c.gameObject.activeInHierarchy) Sleep(c);
                if (c is MonoBehaviour b && b.awoken) Invoke(b, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ---------------------------------------------------------------- Instantiate

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            var copy = CloneTree(source, map);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform))) Remap(c, map);
            if (parent != null)
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            else roots.Add(copy.transform);
            foreach (var g in new[] { copy }.Concat(copy.transform.Descendants().Select(d => d.gameObject))) g.inScene = true;
            if (copy.activeInHierarchy) Propagate(copy, true, true);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            // The copy keeps the source's name, while Unity's Instantiate appends "(Clone)" to it.
            var copy = new GameObject(source.name, false) { tag = source.tag };
            copy.selfActive = source.selfActive;
            map[source] = copy;
            var st = source.transform;
            var ct = (RectTransform)copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            if (st is RectTransform sr) { ct.sizeDelta = sr.sizeDelta; ct.pivot = sr.pivot; }
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)c.CloneRaw();
                cc.Attach(copy);
                cc.awoken = cc.started = cc.enabledCalled = false;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in st.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentTransform = ct;
                ct.children.Add(cg.transform);
            }
            return copy;
        }

        static void Remap(Component c, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    // Only fields that hold a single mapped object are redirected to the copy, and
                    // every UnityEvent field becomes a new empty one. Unity's Instantiate also
                    // remaps references inside arrays and lists and keeps an event's persistent
                    // listeners.
                    if (v is UnityEngine.Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
                    else if (v is UnityEngine.Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType()));
                }
        }

        // ---------------------------------------------------------------- coroutines

        sealed class CoroutineState
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitFor;
            public float resumeAt;
            public int yieldFrame;
            public Coroutine handle = new Coroutine();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new CoroutineState { owner = owner };
            co.stack.Push(routine);
            if (Advance(co)) coroutines.Add(co);
            return co.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if (ReferenceEquals(owner, null)) return;
            foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList())
            {
                co.handle.finished = true;
                coroutines.Remove(co);
            }
        }

        static void StepCoroutine(CoroutineState co)
        {
            if (!coroutines.Contains(co)) return;
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); return; }
            bool ready;
            switch (co.waitFor)
            {
                case null: ready = Time.frameCount > co.yieldFrame; break;
                case WaitForSeconds _: ready = Time.time >= co.resumeAt - 1e-5f; break;
                case CustomYieldInstruction cy: ready = !cy.keepWaiting; break;
                case AsyncOperation op: ready = op.isDone; break;
                case Coroutine other: ready = other.finished; break;
                // Any other yielded value is ready at the next step. That step comes later in the
                // same frame when the coroutine yielded before this frame's coroutine pass, such
                // as from Update, whereas Unity waits one frame for values it does not know.
                default: ready = true; break;
            }
            if (ready && !Advance(co)) coroutines.Remove(co);
        }

        /// <summary>Runs the coroutine to its next yield; false when it has ended.</summary>
        static bool Advance(CoroutineState co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; co.stack.Clear(); break; }
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return true;
            }
            co.handle.finished = true;
            return false;
        }
    }
}
