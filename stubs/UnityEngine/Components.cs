// Stand-in for Unity's built-in components and assets: renderers, colliders and raycasts, cameras,
// canvases, animation (clips with a length and events that fire by name after their time), and
// placeholder art assets (sprites, textures, materials, fonts, audio); Gizmos, GL and
// UnityEngine.Rendering's SortingGroup draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // ---- assets (blank placeholders) ----
    public partial class Texture : Object { public int width { get; set; } = 1; public int height { get; set; } = 1; }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    /// <summary>A texture whose pixels are kept as plain colours (white until set).</summary>
    public partial class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D() { }
        public Texture2D(int w, int h) { width = w; height = h; }
        public Texture2D(int w, int h, TextureFormat format, bool mipChain) : this(w, h) { this.format = format; mipmapCount = mipChain ? 2 : 1; }
        public static Texture2D whiteTexture => new Texture2D(1, 1);
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public int mipmapCount { get; private set; } = 1;
        Color[] Pixels { get { if (pixels == null || pixels.Length != width * height) pixels = Enumerable.Repeat(Color.white, width * height).ToArray(); return pixels; } }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color[] GetPixels() => (Color[])Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors) { if (colors.Length != width * height) throw new ArgumentException("Array size must be at least width*height"); pixels = (Color[])colors.Clone(); }
        public byte[] GetRawTextureData() => Pixels.SelectMany(c => { Color32 k = c; return new[] { k.r, k.g, k.b, k.a }; }).ToArray();
        public void LoadRawTextureData(byte[] data)
        {
            var p = Pixels;
            for (int i = 0; i < p.Length && i * 4 + 3 < data.Length; i++) p[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }
        public void Apply() { }
    }
    public partial class RenderTexture : Texture
    {
        public RenderTexture(int w, int h, int depth) { width = w; height = h; }
        public static RenderTexture active { get; set; }
        public void Release() { }
        public bool Create() => true;
        public void DiscardContents(bool discardColor, bool discardDepth) { }
    }
    public partial class Sprite : Object
    {
        public Texture2D texture { get; set; } = new Texture2D();
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        public Rect textureRect => rect;
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public Vector2 pivot { get; set; }
        public float pixelsPerUnit { get; set; } = 100;
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { texture = t, rect = r, pivot = pivot };
    }
    public partial class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; public static int PropertyToID(string n) => n.GetHashCode(); }
    public partial class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader s) { shader = s; }
        public Material(Material m) { shader = m?.shader; color = m?.color ?? Color.white; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public void SetFloat(string n, float v) => props[n] = v;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) ? (float)v : 0f;
        public void SetColor(string n, Color v) => props[n] = v;
        public Color GetColor(string n) => props.TryGetValue(n, out var v) ? (Color)v : Color.white;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public void SetInt(string n, int v) => props[n] = v;
        public bool HasProperty(string n) => true;
    }
    public partial class Font : Object { }
    public partial class Mesh : Object { public Bounds bounds { get; set; } }
    public partial class AudioClip : Object { public float length { get; set; } }

    // ---- renderers ----
    public partial class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material material { get; set; } = new Material((Shader)null);
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get; set; } = new Material[0];
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one));
    }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }
    public partial class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get; set; } }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteDrawMode drawMode { get; set; }
    }
    public partial class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int i, Vector3 p) => points[i] = p;
        public Vector3 GetPosition(int i) => points[i];
        public void SetPositions(Vector3[] p) => points = (Vector3[])p.Clone();
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public bool useWorldSpace { get; set; }
    }
    public partial class TrailRenderer : Renderer { public float time { get; set; } public void Clear() { } public bool emitting { get; set; } }
    public partial class TextMesh : Component { public string text { get; set; } = ""; public Color color { get; set; } = Color.white; public int fontSize { get; set; } }

    // ---- physics: colliders are axis-aligned boxes ----
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            if (!bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
            hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
            return true;
        }
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size) + new Vector3(0, 0, size.z == 0 ? 0.001f : 0));
    }
    public partial class SphereCollider : Collider { public float radius { get; set; } = 0.5f; public Vector3 center { get; set; } public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2 * transform.lossyScale.x); }
    public partial class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
        public int direction { get; set; } = 1;
        public override Bounds bounds
        {
            get
            {
                var size = new Vector3(radius * 2, radius * 2, radius * 2);
                size[direction] = Mathf.Max(height, radius * 2);
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size));
            }
        }
    }
    public partial class MeshCollider : Collider { }
    public partial class Collider2D : Component { public bool enabled { get; set; } = true; }
    public partial class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; public Vector2 offset { get; set; } }
    public partial class Rigidbody : Component { public bool isKinematic { get; set; } public Vector3 velocity { get; set; } public bool useGravity { get; set; } }
    public partial class Rigidbody2D : Component { public bool isKinematic { get; set; } public Vector2 velocity { get; set; } }

    public partial struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.GetComponent<Rigidbody>();
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && c.Raycast(ray, out var h, maxDistance)) hits.Add(h);
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hit = all.FirstOrDefault();
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);
    }

    // ---- cameras and canvases ----
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public partial class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;
        public void Render() { }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            float unitsPerPixel = orthographicSize * 2f / pixelHeight;
            return new Vector3(local.x / unitsPerPixel + pixelWidth / 2f, local.y / unitsPerPixel + pixelHeight / 2f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float unitsPerPixel = orthographicSize * 2f / pixelHeight;
            return transform.TransformPoint(new Vector3((s.x - pixelWidth / 2f) * unitsPerPixel, (s.y - pixelHeight / 2f) * unitsPerPixel, s.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), transform.forward);
        public Ray ViewportPointToRay(Vector3 v) => ScreenPointToRay(ViewportToScreenPoint(v));
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
        public Canvas rootCanvas { get { Canvas c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public static void ForceUpdateCanvases() { }
    }
    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public partial class CanvasRenderer : Component { public void SetAlpha(float a) { } public float GetAlpha() => 1f; }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void PlayDelayed(float delay) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip c) { }
    }
    public partial class AudioListener : Behaviour { public static float volume { get; set; } = 1f; }
    public partial class Light : Behaviour { public Color color { get; set; } public float intensity { get; set; } }

    // ---- curves ----
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    [Serializable]
    public partial struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inT, float outT) { this.time = time; this.value = value; inTangent = inT; outTangent = outT; }
    }
    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public int length => keys.Length;
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        public Keyframe this[int i] => keys[i];
        public int AddKey(float time, float value) { keys = keys.Append(new Keyframe(time, value)).OrderBy(k => k.time).ToArray(); return Array.FindIndex(keys, k => k.time == time); }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public static AnimationCurve Constant(float t0, float t1, float v) => new AnimationCurve(new Keyframe(t0, v), new Keyframe(t1, v));
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    float u = (t - a.time) / (b.time - a.time);
                    return Mathf.LerpUnclamped(a.value, b.value, u * u * (3 - 2 * u));
                }
            return keys[keys.Length - 1].value;
        }
    }
    [Serializable]
    public partial class Gradient
    {
        public Color a = Color.white, b = Color.white;
        public Color Evaluate(float t) => Color.Lerp(a, b, t);
    }

    // ---- animation ----
    public sealed partial class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
        public Object objectReferenceParameter;
    }

    /// <summary>A clip: a name, a length and events that fire by name after their time.</summary>
    public partial class AnimationClip : Object
    {
        public float length { get; set; }
        public bool isLooping { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public float frameRate { get; set; } = 30f;
        public void AddEvent(AnimationEvent e) => events = events.Append(e).OrderBy(x => x.time).ToArray();
    }

    /// <summary>Plays one clip at a time on a GameObject, sending its events by name as time passes.</summary>
    internal partial class ClipPlayer
    {
        public AnimationClip clip;
        public float time, speed = 1f;
        int nextEvent;
        public bool playing;
        public void Play(AnimationClip c, float normalizedTime = 0)
        {
            clip = c; time = c.length * normalizedTime; nextEvent = 0; playing = true;
            while (nextEvent < clip.events.Length && clip.events[nextEvent].time < time) nextEvent++;
        }
        public void Advance(GameObject go, float dt)
        {
            if (!playing || clip == null) return;
            time += dt * speed;
            while (playing && clip != null && nextEvent < clip.events.Length && clip.events[nextEvent].time <= time + 1e-5f)
            {
                var e = clip.events[nextEvent++];
                object arg = e.objectReferenceParameter != null ? e.objectReferenceParameter : e.stringParameter != null ? e.stringParameter : e.floatParameter != 0 ? (object)e.floatParameter : e.intParameter;
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    Engine.CallMessage(mb, e.functionName, arg, true);
            }
            if (speed < 0 && time <= 0) { time = 0; playing = false; }
            if (clip != null && speed >= 0 && time >= clip.length)
            {
                if (clip.isLooping || clip.wrapMode == WrapMode.Loop) { time -= Math.Max(clip.length, 1e-3f); nextEvent = 0; }
                else if (clip.wrapMode != WrapMode.ClampForever) playing = false;
            }
        }
    }

    public partial class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
    public partial class AnimatorOverrideController : RuntimeAnimatorController { }

    public partial struct AnimatorStateInfo
    {
        internal string stateName; internal float time, clipLength;
        /// <summary>The state's own speed; states play at their normal speed.</summary>
        public float speed => 1f;
        public bool IsName(string name) => stateName == name || (stateName != null && stateName.EndsWith("." + name));
        public float normalizedTime => clipLength > 0 ? time / clipLength : 1f;
        public float length => clipLength;
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        public int fullPathHash => shortNameHash;
        public bool loop => false;
    }
    public partial struct AnimatorClipInfo { public AnimationClip clip { get; internal set; } public float weight { get; internal set; } }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    /// <summary>
    /// A state machine reduced to its clips: Play(name) and SetTrigger(name) play the clip of that name;
    /// parameters are kept so that the game can read them back.
    /// </summary>
    public partial class Animator : Behaviour
    {
        internal ClipPlayer player = new ClipPlayer();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get => player.speed; set => player.speed = value; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized => true;
        public bool hasBoundPlayables => runtimeAnimatorController != null;
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public static int StringToHash(string name) => name.GetHashCode();

        AnimationClip Clip(string name) => runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == name || Animator.StringToHash(c.name).ToString() == name);
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) { var c = Clip(stateName); if (c != null) player.Play(c, float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime); }
        public void Play(int hash) { var c = runtimeAnimatorController?.animationClips.FirstOrDefault(x => StringToHash(x.name) == hash); if (c != null) player.Play(c); }
        public void Play(int hash, int layer, float normalizedTime = 0) => Play(hash);
        public void CrossFade(string stateName, float t) => Play(stateName);
        public void CrossFade(string stateName, float t, int layer) => Play(stateName);
        public void CrossFadeInFixedTime(string stateName, float t) => Play(stateName);
        public void SetTrigger(string name) { parameters[name] = true; Play(name); }
        public void SetTrigger(int id) { }
        public void ResetTrigger(string name) => parameters.Remove(name);
        public void SetBool(string name, bool v) { parameters[name] = v; if (v) Play(name); }
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int v) => parameters[name] = v;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float v) => parameters[name] = v;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void Rebind() { }
        public void Update(float dt) => player.Advance(gameObject, dt);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { stateName = player.clip?.name, time = player.time, clipLength = player.clip?.length ?? 0 };
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer) => player.clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = player.clip, weight = 1 } };
        public bool IsInTransition(int layer) => false;
        public int layerCount => 1;
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        /// <summary>Controllers here have the one base layer.</summary>
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
        internal void Tick() { if (isActiveAndEnabled) player.Advance(gameObject, Time.deltaTime); }
    }

    public partial class AnimationState
    {
        internal AnimationClip clipRef;
        public AnimationClip clip => clipRef;
        public string name => clipRef.name;
        public float length => clipRef.length;
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
    }

    /// <summary>The legacy Animation component: named clips, one playing at a time.</summary>
    public partial class Animation : Behaviour, IEnumerable
    {
        internal ClipPlayer player = new ClipPlayer();
        internal List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying => player.playing;
        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
        public int GetClipCount() => states.Count;
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public void AddClip(AnimationClip c, string name) { c.name = name; states.RemoveAll(s => s.name == name); states.Add(new AnimationState { clipRef = c }); if (clip == null) clip = c; }
        public void RemoveClip(string name) => states.RemoveAll(s => s.name == name);
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string name)
        {
            var s = this[name];
            if (s == null) { if (clip != null && clip.name == name) { player.Play(clip); return true; } return false; }
            player.Play(s.clip, s.speed < 0 ? 1f : 0f); player.speed = s.speed; return true;
        }
        public bool Play(PlayMode mode) => Play();
        public bool Play(string name, PlayMode mode) => Play(name);
        public void CrossFade(string name) => Play(name);
        public void CrossFade(string name, float fade) => Play(name);
        public AnimationState PlayQueued(string name) { Play(name); return this[name]; }
        public void Stop() => player.playing = false;
        public void Stop(string name) { if (player.clip?.name == name) player.playing = false; }
        public bool IsPlaying(string name) => player.playing && player.clip?.name == name;
        public void Rewind() => player.time = 0;
        public void Sample() { }
        public IEnumerator GetEnumerator() => states.GetEnumerator();
        internal void Tick()
        {
            if (!isActiveAndEnabled) return;
            if (player.playing)
            {
                var st = this[player.clip.name];
                if (st != null) { player.speed = st.speed; st.time = player.time; }
            }
            player.Advance(gameObject, Time.deltaTime);
        }
        internal void AutoPlay() { if (playAutomatically && clip != null && !player.playing) Play(); }
    }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public partial class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        public bool isEmitting => isPlaying;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule();
        public void Play() => isPlaying = true;
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren) => isPlaying = false;
        public void Clear() { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public partial struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => 1f; set { } }
            public bool loop { get => false; set { } }
            public MinMaxCurve startDelay { get => new MinMaxCurve(0); set { } }
            public MinMaxCurve startLifetime { get => new MinMaxCurve(1); set { } }
            public MinMaxGradient startColor { get => new MinMaxGradient(Color.white); set { } }
            public float simulationSpeed { get => 1f; set { } }
        }
        public partial struct EmissionModule { public bool enabled { get => true; set { } } }
        public partial struct MinMaxCurve { public float constant; public MinMaxCurve(float c) { constant = c; } public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c); }
        public partial struct MinMaxGradient { public Color color; public MinMaxGradient(Color c) { color = c; } public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c); }
    }

    public static partial class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
    public static partial class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}

namespace UnityEngine.Rendering
{
    public partial class SortingGroup : Behaviour { }
}
