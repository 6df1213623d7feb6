// Stand-in for Unity's built-in components and assets: renderers, colliders and raycasts, cameras,
// canvases, animation (clips with a length and events that fire by name after their time), and
// placeholder art assets (sprites, textures, fonts, audio); Gizmos, GL and
// UnityEngine.Rendering's SortingGroup draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // ---- assets (blank placeholders) ----
    public partial class Texture : Object { public int width { get; set; } = 1; public int height { get; set; } = 1; }
    public enum TextureFormat { RGBA32 = 4 }
    /// <summary>A texture whose pixels are kept as plain colours (white until set).</summary>
    public partial class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D() { }
        public Texture2D(int w, int h) { width = w; height = h; }
        /// <summary>
        /// The chain length is fixed at 2 here, while Unity counts every halving down to 1x1, so a
        /// 256x256 texture with mipChain true has 9.
        /// </summary>
        public Texture2D(int w, int h, TextureFormat format, bool mipChain) : this(w, h) { this.format = format; mipmapCount = mipChain ? 2 : 1; }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public int mipmapCount { get; private set; } = 1;
        Color[] Pixels { get { if (pixels == null || pixels.Length != width * height) pixels = Enumerable.Repeat(Color.white, width * height).ToArray(); return pixels; } }
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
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
        /// <summary>
        /// Pixels are read straight from the array, so Apply has nothing to upload, unlike Unity,
        /// where it sends them to the GPU.
        /// </summary>
        public void Apply() { }
    }
    public partial class RenderTexture : Texture
    {
        public RenderTexture(int w, int h, int depth) { width = w; height = h; }
        public void DiscardContents(bool discardColor, bool discardDepth) { }
    }
    public partial class Sprite : Object
    {
        public Texture2D texture { get; set; } = new Texture2D();
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        public Rect textureRect => rect;
    }
    public partial class Font : Object { }
    public partial class AudioClip : Object { }

    // ---- renderers ----
    public partial class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Bounds here are a box of lossyScale size at the position, whatever the sprite, while
        /// Unity uses the world extent of what is drawn.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one));
    }
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public partial class TrailRenderer : Renderer { public void Clear() { } }
    public partial class TextMesh : Component { public string text { get; set; } = ""; }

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
            hit = new RaycastHit { collider = this, distance = d };
            return true;
        }
    }
    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// Rotation is ignored here, unlike Unity, whose bounds enclose the rotated box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size) + new Vector3(0, 0, size.z == 0 ? 0.001f : 0));
    }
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
    public partial class Rigidbody : Component { public bool isKinematic { get; set; } }

    public partial struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && c.Raycast(ray, out var h, maxDistance)) hits.Add(h);
            // Hits are sorted nearest first here, while Unity's RaycastAll gives them in no set
            // order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hit = all.FirstOrDefault();
            return all.Length > 0;
        }
    }

    // ---- cameras and canvases ----
    public enum CameraClearFlags { SolidColor = 2, Nothing = 4 }
    public partial class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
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
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), transform.forward);
    }

    public partial class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        /// <summary>
        /// The delay is ignored and nothing is heard. isPlaying stays true until Stop, while in
        /// Unity it turns false when a non-looping clip ends.
        /// </summary>
        public void PlayDelayed(float delay) => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // ---- curves ----
    [Serializable]
    public partial struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }
    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    float u = (t - a.time) / (b.time - a.time);
                    // Keys are joined by smoothstep here, with no tangents, while Unity's curves
                    // use each key's in and out tangents.
                    return Mathf.LerpUnclamped(a.value, b.value, u * u * (3 - 2 * u));
                }
            return keys[keys.Length - 1].value;
        }
    }

    // ---- animation ----
    public sealed partial class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>A clip: a name, a length and events that fire by name after their time.</summary>
    public partial class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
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
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    Engine.CallMessage(mb, e.functionName, null, false);
            }
            if (speed < 0 && time <= 0) { time = 0; playing = false; }
            if (clip != null && speed >= 0 && time >= clip.length) playing = false;
        }
    }

    public partial class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public partial struct AnimatorStateInfo
    {
        /// <summary>The state's own speed; states play at their normal speed.</summary>
        public float speed => 1f;
    }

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

        AnimationClip Clip(string name) => runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == name);
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer, float normalizedTime) { var c = Clip(stateName); if (c != null) player.Play(c, float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime); }
        /// <summary>
        /// The fade time is ignored and the clip switches at once, while Unity blends the two
        /// states over t.
        /// </summary>
        public void CrossFade(string stateName, float t, int layer) => Play(stateName);
        /// <summary>
        /// The trigger stays in parameters until ResetTrigger, while Unity clears a trigger once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; Play(name); }
        public void ResetTrigger(string name) => parameters.Remove(name);
        /// <summary>
        /// A true bool also plays the clip of that name, while in Unity a parameter only feeds the
        /// controller's transitions.
        /// </summary>
        public void SetBool(string name, bool v) { parameters[name] = v; if (v) Play(name); }
        /// <summary>
        /// Always a default state, whatever clip is playing, unlike Unity.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo();
        public bool IsInTransition(int layer) => false;
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        /// <summary>Controllers here have the one base layer.</summary>
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        /// <summary>
        /// Weights are stored but never change playback, unlike Unity, where they blend layers.
        /// </summary>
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
    }

    /// <summary>The legacy Animation component: named clips, one playing at a time.</summary>
    public partial class Animation : Behaviour, IEnumerable
    {
        internal ClipPlayer player = new ClipPlayer();
        internal List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying => player.playing;
        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public void AddClip(AnimationClip c, string name) { c.name = name; states.RemoveAll(s => s.name == name); states.Add(new AnimationState { clipRef = c }); if (clip == null) clip = c; }
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string name)
        {
            var s = this[name];
            if (s == null) { if (clip != null && clip.name == name) { player.Play(clip); return true; } return false; }
            player.Play(s.clip, s.speed < 0 ? 1f : 0f); player.speed = s.speed; return true;
        }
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

    public partial class ParticleSystem : Component
    {
        public void Play() { }
        public void Emit(int count) { }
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
