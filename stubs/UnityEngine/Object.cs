// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject and Transform, with Unity's null semantics for destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value ?? ""; }
        public int GetInstanceID() => instanceId;

        // A component made with new and never added to a GameObject is no engine object: it equals null, as in Unity.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed || (o is Component c && c.gameObject is null);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && IsNull(this));
        public override int GetHashCode() => instanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) Engine.DestroyLater(obj, t); else Engine.MarkDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored, and assets are destroyed like scene objects, unlike
        /// Unity, which refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // A child object moves its whole root hierarchy into the kept scene, unlike Unity,
            // which warns and leaves non-root objects alone.
            if (go != null) go.transform.root.gameObject.SetScene(Engine.DontDestroyScene);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, position, rotation);
        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null, null);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type, false).ToArray();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjects(typeof(T), true).Cast<T>().ToArray();
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal Scene sceneRef;
        internal bool isAsset;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            isAsset = Engine.BuildingAsset > 0;
            var t = new Transform();
            t.Attach(this);
            components.Add(t);
            if (!isAsset) SetScene(SceneManager.GetActiveScene());
            Engine.Register(this);
            foreach (var type in types) AddComponent(type);
        }
        internal void UseRectTransform()
        {
            if (components[0] is RectTransform) return;
            var old = (Transform)components[0];
            var rt = new RectTransform();
            rt.Attach(this);
            rt.CopyFrom(old);
            components[0] = rt;
        }

        internal void SetScene(Scene s)
        {
            sceneRef = s;
            foreach (Transform child in transform) child.gameObject.SetScene(s);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public Scene scene => sceneRef;
        public string tag { get => tagValue; set { LayerMask.CheckTag(value); tagValue = value; } }
        /// <summary>
        /// Any int is stored here, unlike Unity, where a layer outside 0 to 31 is rejected with an
        /// error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Any string is compared directly, with no LayerMask.CheckTag, unlike Unity, which reports
        /// a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tagValue == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive) Engine.Activate(this);
            else if (wasActive && !nowActive) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            Component c;
            if (type == typeof(RectTransform) || type.IsSubclassOf(typeof(RectTransform))) { UseRectTransform(); return transform; }
            Engine.constructing = this;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
            finally { Engine.constructing = null; }
            c.Attach(this);
            components.Add(c);
            if (c is UI.Graphic || c is Canvas || c is UI.Selectable || c is UI.LayoutGroup) UseRectTransform();
            if (!isAsset && activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        /// <summary>The object itself is always searched; its children only where active, unless includeInactive.</summary>
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in transform)
            {
                if (!includeInactive && !child.gameObject.activeSelf) continue;
                var r = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (r != null) return r;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectChildren(type, includeInactive, list);
            return list.ToArray();
        }
        void CollectChildren(Type type, bool includeInactive, List<Component> list)
        {
            list.AddRange(GetComponents(type));
            foreach (Transform child in transform)
                if (includeInactive || child.gameObject.activeSelf) child.gameObject.CollectChildren(type, includeInactive, list);
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed && Engine.CallMessage(mb, methodName, value, true)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>Finds an active object by name, or by a path such as "UI/Canvas/Button".</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            if (slash < 0 || name.StartsWith("/"))
            {
                var first = slash < 0 ? path : path.Substring(0, slash);
                foreach (var go in Engine.AllObjects())
                    if (go.activeInHierarchy && go.name == first && (slash >= 0 ? go.transform.parent == null : true))
                    {
                        if (slash < 0) return go;
                        var t = go.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                if (slash < 0) return null;
            }
            foreach (var go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                var t = go.transform.Find(path);
                if (go.transform.parent == null && t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            // A relative path may start below the root.
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy && go.name == leaf && Engine.PathEndsWith(go.transform, path)) return go;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { LayerMask.CheckTag(tag); return Engine.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.tagValue == tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { LayerMask.CheckTag(tag); return Engine.AllObjects().Where(g => g.activeInHierarchy && g.tagValue == tag).ToArray(); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public partial class Component : Object
    {
        GameObject owner;
        internal bool awoken, started;
        protected Component() { if (Engine.constructing != null) owner = Engine.constructing; }
        internal void Attach(GameObject go) => owner = go;
        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name ?? base.name; set { if (owner != null) owner.name = value; else base.name = value; } }
        public bool CompareTag(string t) => owner.CompareTag(t);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public Component GetComponentInParent(Type type) => owner.GetComponentInParent(type);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => owner.SendMessage(methodName, value, options);
    }

    public partial class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject != null && !gameObject.isAsset && gameObject.activeInHierarchy && awoken)
                    Engine.CallMessage(this, value ? "OnEnable" : "OnDisable", null, false);
                if (value && gameObject != null && gameObject.activeInHierarchy && !awoken && !gameObject.isAsset) Engine.Awaken(this);
                else if (value && gameObject != null && gameObject.activeInHierarchy && awoken) Engine.QueueStart(this);
            }
        }
        public bool isActiveAndEnabled => enabledFlag && gameObject != null && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.CallMessage(so, "Awake", null, false);
            Engine.CallMessage(so, "OnEnable", null, false);
            return so;
        }
    }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos = Vector3.zero, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        internal void CopyFrom(Transform o)
        {
            localPos = o.localPos; localScl = o.localScl; localRot = o.localRot;
            parentRef = o.parentRef; children.AddRange(o.children);
            foreach (var c in children) c.parentRef = this;
            if (parentRef != null) { int i = parentRef.children.IndexOf(o); if (i >= 0) parentRef.children[i] = this; }
        }

        public Transform parent { get => parentRef; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentRef) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentRef?.children.Remove(this);
            parentRef = p;
            p?.children.Add(this);
            if (p != null) gameObject.SetScene(p.gameObject.scene);
            else if (!gameObject.isAsset && gameObject.scene.handle == 0) gameObject.SetScene(SceneManager.GetActiveScene());
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (!gameObject.isAsset)
            {
                if (!wasActive && nowActive) Engine.Activate(gameObject);
                else if (wasActive && !nowActive) Engine.Deactivate(gameObject);
            }
        }
        public Transform root { get { var t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public void SetAsLastSibling() { if (parentRef == null) return; parentRef.children.Remove(this); parentRef.children.Add(this); }
        public void SetAsFirstSibling() { if (parentRef == null) return; parentRef.children.Remove(this); parentRef.children.Insert(0, this); }
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                if (part == "") continue;
                if (part == "..") { cur = cur.parentRef; if (cur == null) return null; continue; }
                cur = cur.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (cur == null) return null;
            }
            return cur;
        }
        public IEnumerator GetEnumerator() => children.Where(c => !c.gameObject.destroyed).ToList().GetEnumerator();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Quaternion rotation
        {
            get => parentRef == null ? localRot : parentRef.rotation * localRot;
            set => localRot = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value;
        }
        /// <summary>
        /// Scales are multiplied axis by axis and rotation is ignored. Under a rotated parent with
        /// non-uniform scale, this differs from Unity, which takes lossyScale from the world
        /// matrix. TransformPoint and InverseTransformPoint inherit the same difference.
        /// </summary>
        public Vector3 lossyScale => parentRef == null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl);
        public Vector3 position
        {
            get => parentRef == null ? localPos : parentRef.TransformPoint(localPos);
            set => localPos = parentRef == null ? value : parentRef.InverseTransformPoint(value);
        }
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale; var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        }
        public Vector3 InverseTransformVector(Vector3 v) { var s = lossyScale; var r = Quaternion.Inverse(rotation) * v; return new Vector3(r.x / s.x, r.y / s.y, r.z / s.z); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        /// <summary>
        /// The world-space offset (rotation * t) is added to the local position. This matches
        /// Unity's self-space Translate only where every parent has identity rotation and unit
        /// scale. Unity moves the world position instead, so, for example, under a parent scaled by
        /// 2 the object here moves twice as far.
        /// </summary>
        public void Translate(Vector3 t) => localPos += rotation * t;
        public void Rotate(Vector3 axis, float angle) => localRot = localRot * Quaternion.AngleAxis(angle, axis);
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
    }
}
