// Stand-in for the Unity engine's player loop. Not part of Unity's API: whoever plays Unity's part (the
// start program, a test) registers scenes and prefabs here and drives the frames with Step.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timed> timed = new List<Timed>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly List<(string name, AsyncOperation op, int frame)> pendingScenes = new List<(string, AsyncOperation, int)>();
        static float fixedAccumulator;
        static int pendingWork;

        /// <summary>Exceptions thrown by scripts during messages, coroutines and invokes (Unity logs and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Called once per fixed step after FixedUpdate (the physics stand-in hooks it).</summary>
        internal static Action physicsStep;

        /// <summary>Called by Reset (other stand-ins clear their state).</summary>
        internal static Action resetHooks;

        class Timed
        {
            public MonoBehaviour owner;
            public Object target;
            public string method;
            public float at, rate;
            public bool removed;
        }

        // ---- host side -------------------------------------------------------------------------

        /// <summary>Registers what a scene holds: the builder creates its objects when the scene loads.</summary>
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
            SceneManager.AddBuildScene(name);
        }

        /// <summary>Background work (an HTTP request) that the next frame waits for, at most 20 s, so that
        /// frames do not race the network: a reply arrives in the frame after the one that asked.</summary>
        internal static void BeginWork() { System.Threading.Interlocked.Increment(ref pendingWork); }

        internal static void EndWork() { System.Threading.Interlocked.Decrement(ref pendingWork); }

        /// <summary>Queues an action for the next frame, on the thread that runs the frames.</summary>
        public static void RunOnMainThread(Action action) { mainThread.Enqueue(action); }

        /// <summary>Loads a scene at once, as the player does with the first scene.</summary>
        public static void LoadFirstScene(string name) { LoadSceneNow(name); }

        /// <summary>Steps frames of dt seconds until the condition holds or the time runs out.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 10f, float dt = 1f / 60f)
        {
            var wallClock = System.Diagnostics.Stopwatch.StartNew();
            for (float t = 0; ; t += dt)
            {
                if (condition()) return true;
                if (t > seconds && wallClock.Elapsed.TotalSeconds > seconds) return false;
                Step(dt);
                if (!mainThread.IsEmpty || t > 1f) System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>Steps frames of dt seconds for the given time.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < seconds - dt / 2; t += dt) Step(dt);
        }

        /// <summary>Clears the whole engine: objects, scenes, time, input, prefs, resources.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            timed.Clear();
            destroyQueue.Clear();
            while (mainThread.TryDequeue(out _)) { }
            sceneBuilders.Clear();
            Exceptions.Clear();
            pendingScenes.Clear();
            fixedAccumulator = 0;
            SceneManager.ResetState();
            Time.ResetState();
            Input.ResetState();
            PlayerPrefs.DeleteAll();
            Resources.ResetState();
            Application.ResetState();
            resetHooks?.Invoke();
        }

        /// <summary>One frame: starts, fixed updates, updates, coroutines, invokes, late updates,
        /// end of frame, destruction and scene loading, as Unity's player loop orders them.</summary>
        public static void Step(float dt)
        {
            Time.BeginFrame(dt);
            var waited = System.Diagnostics.Stopwatch.StartNew();
            while (System.Threading.Volatile.Read(ref pendingWork) > 0 && waited.Elapsed.TotalSeconds < 20) System.Threading.Thread.Sleep(1);
            while (mainThread.TryDequeue(out var action)) Guard(action);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            int fixedSteps = 0;
            // At most eight fixed steps run per frame in this stub, and the remainder stays in the
            // accumulator for later frames, whereas Unity limits the catch-up through
            // Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime && fixedSteps++ < 8)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                ForEachActive("FixedUpdate");
                if (physicsStep != null) Guard(physicsStep);
                Time.inFixedStep = false;
            }
            ForEachActive("Update");
            RunCoroutines(false);
            RunTimed();
            ForEachActive("LateUpdate");
            // OnGUI is sent once per frame here, while Unity calls it several times per frame,
            // once for each GUI event such as layout and repaint.
            ForEachActive("OnGUI");
            RunCoroutines(true);
            foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            foreach (var load in pendingScenes.ToArray())
            {
                if (load.frame > Time.frameCount) continue;
                pendingScenes.Remove(load);
                LoadSceneNow(load.name);
                if (load.op != null) load.op.Finish();
            }
            Input.EndFrame();
        }

        // ---- objects ---------------------------------------------------------------------------

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (var child in go.transform.children) MakeAsset(child.gameObject);
        }

        /// <summary>Live GameObjects, oldest first.</summary>
        public static GameObject[] Objects() { return objects.Where(o => !o.destroyed).ToArray(); }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed) continue;
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) yield return mb;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy && !c.gameObject.isAsset) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Lifecycle(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Lifecycle(mb, "OnEnable");
        }

        internal static void HierarchyActivationChanged(GameObject go, bool active)
        {
            if (go.isAsset) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (active) Wake(mb);
                else
                {
                    if (mb.enabled && mb.awoken) Lifecycle(mb, "OnDisable");
                    StopAllCoroutines(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && !child.destroyed) HierarchyActivationChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (!(b is MonoBehaviour mb) || mb.destroyed || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
            if (value) Wake(mb);
            else if (mb.awoken) Lifecycle(mb, "OnDisable");
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 4; pass++)
            {
                bool any = false;
                foreach (var mb in Behaviours())
                {
                    if (mb.started || !mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = true;
                    any = true;
                    Lifecycle(mb, "Start");
                }
                if (!any) return;
            }
        }

        static void ForEachActive(string method)
        {
            foreach (var mb in Behaviours())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, method);
        }

        /// <summary>Sends a message by name to every behaviour of every active GameObject.</summary>
        public static void SendToAll(string method, params object[] args)
        {
            foreach (var mb in Behaviours())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, method, args);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0) timed.Add(new Timed { target = obj, at = Time.time + t });
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(false))
                    if (mb.enabled && mb.awoken) Lifecycle(mb, "OnDisable");
                foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                    if (mb.awoken) Lifecycle(mb, "OnDestroy");
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform destroys its whole GameObject in this stub, while Unity
                // refuses it and logs an error telling to destroy the GameObject instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy) Lifecycle(mb, "OnDisable");
                    if (mb.awoken) Lifecycle(mb, "OnDestroy");
                    StopAllCoroutines(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- Instantiate -----------------------------------------------------------------------

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("Instantiate: the original is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var clone = CopyTree(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            if (parent != null) clone.transform.SetParentSilently(parent);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            WakeTree(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            var t = go.transform;
            var rt = (RectTransform)t;
            var srt = (RectTransform)source.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            rt.sizeDelta = srt.sizeDelta;
            rt.pivot = srt.pivot;
            if (parent != null) t.SetParentSilently(parent);
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)c.ShallowCopy();
                copy.Attach(go);
                if (copy is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children.ToArray())
                if (!child.destroyed) CopyTree(child.gameObject, t, map);
            return go;
        }

        static void Remap(Component c, Dictionary<object, object> map)
        {
            // Only fields of the component's own classes that hold an Object, an array of
            // non-primitive elements or a List<> are remapped; references inside nested
            // [Serializable] objects are not, and primitive arrays and nested objects are not
            // renewed, whereas Unity's serialization-based Instantiate remaps nested references
            // and gives the clone its own copies.
            for (var type = c.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(c);
                    if (value == null) continue;
                    if (value is Object o) { if (map.TryGetValue(o, out var m)) f.SetValue(c, m); }
                    else if (value is Array a && !(f.FieldType.GetElementType()?.IsPrimitive ?? true))
                    {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                    else if (value is IList list && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var me) ? me : e);
                        f.SetValue(c, copy);
                    }
                }
        }

        static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
            foreach (var child in go.transform.children.ToArray()) WakeTree(child.gameObject);
        }

        // ---- messages --------------------------------------------------------------------------

        static MethodInfo[] Methods(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out var found)) return found;
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters));
                return methodCache[(type, name)] = list.ToArray();
            }
        }

        static MethodInfo Pick(object target, string name, object[] args)
        {
            var methods = Methods(target.GetType(), name);
            return methods.FirstOrDefault(m => m.GetParameters().Length == args.Length)
                ?? methods.FirstOrDefault(m => m.GetParameters().Length > args.Length && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue))
                ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        /// <summary>Calls a method by name (private ones too) if the object has it; exceptions are logged
        /// as Unity does. Returns whether a method was found.</summary>
        public static bool Send(object target, string method, params object[] args)
        {
            var m = Pick(target, method, args ?? new object[0]);
            if (m == null) return false;
            Invoke(target, m, args ?? new object[0]);
            return true;
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            var callArgs = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) callArgs[i] = i < args.Length ? args[i] : ps[i].DefaultValue;
            try { return m.Invoke(target, callArgs); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (ArgumentException e) { Report(e); }
            return null;
        }

        internal static object Call(object target, string method, object[] args)
        {
            var m = Pick(target, method, args);
            if (m == null) throw new MissingMethodException(target.GetType().Name, method);
            return Invoke(target, m, args);
        }

        static void Lifecycle(MonoBehaviour mb, string method)
        {
            var m = Pick(mb, method, new object[0]);
            if (m == null) return;
            var result = Invoke(mb, m, new object[0]);
            if (result is IEnumerator routine && !mb.destroyed) StartCoroutine(mb, routine, method);
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- coroutines and invokes ------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on " + owner.name + ": the object is inactive.");
                return null;
            }
            var co = new Coroutine(owner, routine, name);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { Finish(co); return; }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(co); return; }
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.Wait(y);
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if ((co.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (co.Ready()) Advance(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == owner && (co == routine || co.root == routine || (routine is string s && co.methodName == s))) Finish(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.ToArray()) if (co.owner == owner) Finish(co);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float rate)
        {
            timed.Add(new Timed { owner = owner, method = method, at = Time.time + time, rate = rate });
        }

        static void RunTimed()
        {
            foreach (var t in timed.ToArray())
            {
                if (t.removed || Time.time < t.at) continue;
                if (t.target != null || ReferenceEquals(t.owner, null))
                {
                    t.removed = true;
                    if (!ReferenceEquals(t.target, null) && !t.target.destroyed) DestroyNow(t.target);
                    continue;
                }
                if (t.owner.destroyed) { t.removed = true; continue; }
                if (t.rate >= 0) t.at += Math.Max(t.rate, 0.0001f); else t.removed = true;
                // A method that does not exist makes Call throw MissingMethodException, which is
                // reported as an exception and added to Exceptions, while Unity only logs an error
                // that the invoked method could not be called.
                try { Call(t.owner, t.method, new object[0]); }
                catch (Exception e) { Report(e); }
            }
            timed.RemoveAll(t => t.removed);
        }

        // ---- scenes ----------------------------------------------------------------------------

        /// <summary>LoadScene loads at the end of this frame; LoadSceneAsync takes one frame more.</summary>
        internal static void RequestScene(string name, AsyncOperation op)
        {
            pendingScenes.Add((name, op, Time.frameCount + (op == null ? 0 : 1)));
        }

        static void LoadSceneNow(string name)
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.persistent) DestroyNow(go);
            SceneManager.SetActive(name);
            if (sceneBuilders.TryGetValue(name, out var build)) Guard(build);
            var scene = SceneManager.GetActiveScene();
            SceneManager.RaiseSceneLoaded(scene);
            SendToAll("OnLevelWasLoaded", scene.buildIndex);
        }
    }
}
