// Stand-in for the Unity engine's player loop: lifecycle messages, the frame loop on a simulated
// clock (one frame = 1/30 s), coroutines, Invoke, Destroy at the end of the frame, Instantiate as a
// deep clone, and the scene list. Animators, Animations and NavMeshAgents are ticked once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal static int BuildingAsset;
        internal static GameObject constructing;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float time)> delayedDestroy = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly Scene DontDestroyScene = new Scene(-1, "DontDestroyOnLoad", -1);
        internal static Scene activeScene = new Scene(0, "", -1);
        internal static readonly List<Scene> loadedScenes = new List<Scene>();
        internal static readonly List<(string name, Action build)> sceneBuilders = new List<(string, Action)>();
        static readonly List<(string name, LoadSceneMode mode)> pendingLoads = new List<(string, LoadSceneMode)>();
        static int nextSceneHandle = 1;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(o => !o.destroyed).ToList();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return AllObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>();
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                return AllObjects().Where(g => includeInactive || g.activeInHierarchy)
                    .SelectMany(g => g.components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled))).Cast<Object>();
            return Enumerable.Empty<Object>();
        }

        internal static bool PathEndsWith(Transform t, string path)
        {
            var parts = path.Split('/');
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i]) return false;
                t = t.parent;
            }
            return true;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methodCache[(type, name)] = m;
            return m;
        }

        internal static bool CallMessage(object target, string name, object arg, bool withArg)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                if (withArg && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) arg = Convert.ChangeType(arg, ps[0].ParameterType);
                args = new[] { withArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            }
            object result;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return true;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            return true;
        }

        // ---- lifecycle ----
        internal static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is Behaviour b)
            {
                behaviours.Add(b);
                if (c is MonoBehaviour) CallMessage(c, "Awake", null, false);
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
                if (b.enabled)
                {
                    if (c is MonoBehaviour) CallMessage(c, "OnEnable", null, false);
                    if (!c.started && !pendingStart.Contains(b)) pendingStart.Add(b);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            if (go.isAsset || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                if (!c.awoken) Awaken(c);
                else if (c is Behaviour b && b.enabled)
                {
                    if (c is MonoBehaviour) CallMessage(c, "OnEnable", null, false);
                    if (!c.started && !pendingStart.Contains(b)) pendingStart.Add(b);
                }
                if (!go.activeInHierarchy) return;
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                    if (mb.awoken && mb.enabled) CallMessage(mb, "OnDisable", null, false);
                }
            }
        }

        internal static void MarkDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }
        internal static void DestroyLater(Object obj, float t) => delayedDestroy.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool wasActive = go.activeInHierarchy;
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c, wasActive);
                go.destroyed = true;
                go.transform.parentRef?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) CallMessage(obj, "OnDestroy", null, false);
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool wasActive)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
                if (mb.awoken && wasActive && mb.enabled) CallMessage(mb, "OnDisable", null, false);
                if (mb.awoken) CallMessage(mb, "OnDestroy", null, false);
            }
            c.destroyed = true;
            if (c is Behaviour b) { behaviours.Remove(b); pendingStart.Remove(b); }
        }

        // ---- frame loop ----
        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToList();
                pendingStart.Clear();
                foreach (var b in batch)
                {
                    if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    if (b is MonoBehaviour) CallMessage(b, "Start", null, false);
                    else if (b is Animation an) an.AutoPlay();
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b is MonoBehaviour && !b.destroyed && b.started && b.isActiveAndEnabled) CallMessage(b, message, null, false);
        }

        internal static void RunFrame()
        {
            Time.Advance();
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate is called exactly once per frame, just before Update. Unity instead runs
            // it zero or more times per frame on its own fixed timestep, and separately from the
            // frame rate.
            CallAll("FixedUpdate");
            CallAll("Update");
            RunInvokes();
            foreach (var b in behaviours.ToArray())
            {
                if (b.destroyed) continue;
                if (b is Animator a) a.Tick();
                else if (b is Animation an) an.Tick();
                else if (b is AI.NavMeshAgent agent) agent.Tick();
            }
            StepCoroutines(false);
            RunStarts();
            CallAll("LateUpdate");
            GUIPass.Begin();
            // OnGUI is called once per frame here, inside a single GUI pass. Unity calls it
            // several times per frame, once for each GUI event it processes, such as layout,
            // repaint and input events.
            CallAll("OnGUI");
            GUIPass.End();
            StepCoroutines(true);
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            foreach (var d in delayedDestroy.Where(d => d.time <= Time.time).ToList()) { delayedDestroy.Remove(d); MarkDestroy(d.obj); }
            DestroyQueued();
            if (pendingLoads.Count > 0)
            {
                var loads = pendingLoads.ToList();
                pendingLoads.Clear();
                foreach (var l in loads) LoadSceneNow(l.name, l.mode);
            }
        }

        internal static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        // ---- scenes ----
        internal static int BuildIndexOf(string name) => sceneBuilders.FindIndex(s => s.name == name);
        internal static void QueueLoad(string name, LoadSceneMode mode)
        {
            // A scene name that is not in the build list throws an ArgumentException in this stub.
            // Unity's SceneManager.LoadScene logs an error instead and does not throw.
            if (BuildIndexOf(name) < 0) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            pendingLoads.Add((name, mode));
        }

        internal static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            int index = BuildIndexOf(name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in objects.Where(g => g.transform.parent == null && g.scene.handle != DontDestroyScene.handle).ToList())
                    DestroyNow(go);
                foreach (var s in loadedScenes) SceneManager.RaiseUnloaded(s);
                loadedScenes.Clear();
            }
            var scene = new Scene(nextSceneHandle++, name, index);
            loadedScenes.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene.handle == 0) activeScene = scene;
            var builderActive = activeScene;
            activeScene = scene;
            sceneBuilders[index].build();
            activeScene = builderActive;
            SceneManager.RaiseLoaded(scene, mode);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.waiting = null;
            while (co.stack.Count > 0 && !co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (co.done) break;
                if (!moved) { co.stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = cur;
                co.yieldFrame = Time.frameCount;
                if (cur is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case null: return Time.frameCount > co.yieldFrame;
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-5f;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.done;
                default: return Time.frameCount > co.yieldFrame;
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !coroutines.Contains(co)) continue;
                if (co.owner == null || co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static void StopCoroutine(Coroutine co) { if (co == null) return; co.done = true; coroutines.Remove(co); }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && c.root == routine).ToList()) StopCoroutine(co);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) StopCoroutine(co);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (i.owner == null) { invokes.Remove(i); continue; }
                if (Time.time + 1e-5f < i.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
                if (i.owner.gameObject.activeInHierarchy) CallMessage(i.owner, i.method, null, false);
            }
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcRoot = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var rootClone = CloneHierarchy(srcRoot, map);
                rootClone.name = srcRoot.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map, 0);
                var t = rootClone.transform;
                bool wasActive = rootClone.activeSelfFlag;
                rootClone.activeSelfFlag = false;
                if (!rootClone.isAsset) rootClone.SetScene(SceneManager.GetActiveScene());
                if (parent != null) t.SetParent(parent, worldStays);
                if (pos.HasValue) t.position = pos.Value;
                if (rot.HasValue) t.rotation = rot.Value;
                if (wasActive) rootClone.SetActive(true);
                return (Object)map[original];
            }
            var copy = (Object)CreateRaw(original.GetType());
            CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy }, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer };
            go.tag = src.tag;
            go.activeSelfFlag = src.activeSelfFlag;
            if (src.transform is RectTransform) go.UseRectTransform();
            map[src] = go;
            map[src.transform] = go.transform;
            var t = go.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            if (src.transform is RectTransform srt) ((RectTransform)t).CopyRect(srt);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)CreateRaw(c.GetType());
                nc.Attach(go);
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform)
            {
                var cc = CloneHierarchy(child.gameObject, map);
                cc.transform.parentRef = t;
                t.children.Add(cc.transform);
                cc.activeSelfFlag = child.gameObject.activeSelfFlag;
            }
            return go;
        }

        static object CreateRaw(Type type)
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly || t.Assembly.GetName().Name == "DOTween";

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                if (f.DeclaringType == typeof(Component)) continue;
                var v = f.GetValue(src);
                if (TryCopyValue(v, f.FieldType, map, depth, IsEngineType(f.DeclaringType), out var nv)) f.SetValue(dst, nv);
            }
        }

        static bool TryCopyValue(object v, Type declared, Dictionary<object, object> map, int depth, bool engine, out object result)
        {
            result = v;
            if (v == null) return true;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || v is decimal) return true;
            if (v is Object uo) { result = map.TryGetValue(uo, out var m) ? m : uo; return true; }
            if (depth > 10) return false;
            if (type.IsArray)
            {
                var arr = (Array)v;
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (TryCopyValue(arr.GetValue(i), type.GetElementType(), map, depth + 1, engine, out var e)) na.SetValue(e, i);
                result = na; return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)v;
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                    if (TryCopyValue(item, type.GetGenericArguments()[0], map, depth + 1, engine, out var e)) nl.Add(e);
                result = nl; return true;
            }
            // A user-defined struct is copied field by field here even when it lacks
            // [Serializable]. When Unity instantiates, it leaves such a struct field unserialized,
            // so the clone keeps the field's default value.
            if (type.IsValueType)
            {
                if (IsEngineType(type) || type.Namespace == "System") return true;
                var boxed = RuntimeHelpers.GetUninitializedObject(type);
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(boxed, f.GetValue(v));
                CopyFields(v, boxed, map, depth + 1);
                result = boxed; return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                if (map.TryGetValue(v, out var done)) { result = done; return true; }
                var copy = CreateRaw(type);
                map[v] = copy;
                CopyFields(v, copy, map, depth + 1);
                result = copy; return true;
            }
            return engine;
        }
    }

    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal int yieldFrame;
        internal float resumeAt;
        internal bool done;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }
}
