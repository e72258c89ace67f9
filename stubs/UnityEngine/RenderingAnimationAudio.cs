// Stand-in for the Unity engine (UnityEngine): rendering state without drawing (Renderer, Material, Texture2D, TextMesh, MeshFilter/Mesh), Animation with named clips, and AudioSource/AudioClip/AudioListener that keep state and time but make no sound.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        public bool enabled { get; set; } = true;
        /// <summary>
        /// isVisible here only checks enabled, not destroyed and active in the hierarchy, and no
        /// camera is involved, unlike Unity, where it is true only while some camera, scene view
        /// included, would render the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { Material[] m = shared.Length > 0 ? (Material[])shared.Clone() : new Material[1]; m[0] = value; shared = m; }
        }
        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value == null ? new Material[0] : (Material[])value.Clone(); } }
        // Reading material gives this renderer its own copy of the shared material (made once, same name).
        public Material material { get { return Instance(0); } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get { Material[] r = new Material[shared.Length]; for (int i = 0; i < r.Length; i++) r[i] = Instance(i); return r; }
            set { sharedMaterials = value; }
        }
        Material Instance(int i)
        {
            if (i >= shared.Length || shared[i] == null) return null;
            if (!ReferenceEquals(shared[i].owner, this)) shared[i] = new Material(shared[i]) { owner = this };
            return shared[i];
        }
        internal override void CopyFrom(Component source) { Renderer s = (Renderer)source; enabled = s.enabled; shared = (Material[])s.shared.Clone(); }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        internal Renderer owner;
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
        internal Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name; color = source.color; mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset;
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// The format and mipmap arguments are ignored in this stub, so the texture keeps only its
        /// size, unlike Unity, which creates the texture in the given format and with mipmaps when
        /// mipmap is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        internal override void CopyFrom(Component source) { TextMesh s = (TextMesh)source; text = s.text; color = s.color; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Mesh() { }
        internal Mesh(Mesh source) { name = source.name; vertices = (Vector3[])source.vertices.Clone(); uv = (Vector2[])source.uv.Clone(); triangles = (int[])source.triangles.Clone(); }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;
        bool owned;
        public Mesh sharedMesh { get { return shared; } set { shared = value; owned = false; } }
        // Like the engine: reading mesh makes this filter's own mesh (a new one when none is assigned).
        public Mesh mesh
        {
            get { if (!owned || shared == null) { shared = shared == null ? new Mesh() : new Mesh(shared); owned = true; } return shared; }
            set { sharedMesh = value; }
        }
        internal override void CopyFrom(Component source) { shared = ((MeshFilter)source).shared; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; internal set; } = 1f;
        public AnimationClip() { }
    }

    public sealed class AnimationState
    {
        float baseTime, baseClock, rate = 1f;
        internal bool playing;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float speed { get { return rate; } set { baseTime = time; baseClock = Time.time; rate = value; } }
        public float time { get { return playing ? baseTime + (Time.time - baseClock) * rate : baseTime; } set { baseTime = value; baseClock = Time.time; } }
        public bool enabled { get { return IsRunning; } set { if (value) Start(); else playing = false; } }
        internal bool IsRunning { get { return playing && (rate >= 0 ? time < length : time > 0); } }
        internal void Start() { playing = true; time = rate < 0 ? length : 0f; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: the clip is null"); return; }
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip });
            if (this.clip == null) this.clip = clip;
        }

        public bool isPlaying { get { return states.Exists(s => s.IsRunning); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.IsRunning; }
        public bool Play() { return clip != null && Play(states.Find(s => s.clip == clip)?.name ?? clip.name); }
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState s in states) s.playing = false;
            state.Start();
            return true;
        }
        /// <summary>
        /// fadeLength is ignored in this stub, which stops every other state and starts this one at
        /// once through Play, unlike Unity, which blends in the named animation over fadeLength
        /// seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }
        public void Stop() { foreach (AnimationState s in states) { s.playing = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.playing = false; s.time = 0f; } }

        internal override void OnAwake() { if (playAutomatically && clip != null) Play(); }
        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            Animation s = (Animation)source;
            clip = s.clip; playAutomatically = s.playAutomatically;
            foreach (AnimationState st in s.states) states.Add(new AnimationState { name = st.name, clip = st.clip });
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // Playback time runs on the unscaled clock, as the engine's audio does.
    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float startClock, pausedAt;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        float Elapsed { get { return playing ? Time.realtimeSinceStartup - startClock : pausedAt; } }
        public bool isPlaying { get { return playing && clip != null && (loop || Elapsed < clip.length); } }
        public float time
        {
            get { float e = Elapsed; return clip == null || clip.length <= 0 ? 0f : loop ? e % clip.length : Math.Min(e, clip.length); }
            set { pausedAt = value; startClock = Time.realtimeSinceStartup - value; }
        }
        public void Play() { playing = true; startClock = Time.realtimeSinceStartup; }
        public void Stop() { playing = false; pausedAt = 0f; }
        public void Pause() { if (playing) { pausedAt = Elapsed; playing = false; } }
        /// <summary>
        /// The empty body in this stub ignores the clip and volumeScale and changes no playback
        /// state, unlike Unity, which plays the given clip once at the source volume scaled by
        /// volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
        internal override void OnAwake() { if (playOnAwake && clip != null) Play(); }
        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            AudioSource s = (AudioSource)source;
            clip = s.clip; loop = s.loop; volume = s.volume; playOnAwake = s.playOnAwake;
        }
    }
}
