// Stand-in for Unity's art, sound and rendering objects (not the engine): Sprite, Material, AudioClip, TextAsset, Renderer, SpriteRenderer, SpriteMask, ParticleSystem, Animation, Canvas, CanvasGroup — blank placeholders that keep what is set on them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A blank sprite: a name and a 100x100 rect unless set.</summary>
    public partial class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { m_Name = name; }
        public Rect rect { get; set; } = new Rect(0, 0, 100, 100);
        public float pixelsPerUnit { get; set; } = 100f;
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Returns a new shader for any name and never null; Unity returns null when no shader of
        /// that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Material(Material source) { m_Name = source.m_Name; shader = source.shader; foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetFloat(string n, float value) => m_Values[n] = value;
        public float GetFloat(string n) => m_Values.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetInt(string n, int value) => m_Values[n] = (float)value;
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetColor(string n, Color value) => m_Values[n] = value;
        public Color GetColor(string n) => m_Values.TryGetValue(n, out var v) && v is Color c ? c : Color.white;
        /// <summary>
        /// True only for names set on this material through the setters; Unity answers from the
        /// properties the shader declares.
        /// </summary>
        public bool HasProperty(string n) => m_Values.ContainsKey(n);
    }

    public partial class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { m_Name = name; }
        public float length { get; set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip(name) { samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public partial class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        /// <summary>
        /// Built by encoding the text as UTF-8 here; Unity returns the asset file's raw bytes,
        /// which differ for a file that is not UTF-8 text.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public override string ToString() => text;
    }

    public partial class Renderer : Behaviour
    {
        Material[] m_Materials = { new Material { name = "Default" } };
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new[] { new Material { name = "Default" } }; return m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        /// <summary>
        /// material and sharedMaterial are the same object here. In Unity, reading material gives
        /// the renderer its own copy of the shared material, so changes made through it do not
        /// reach other renderers.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => m_Materials.ToArray(); set => m_Materials = value?.ToArray() ?? new Material[0]; }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// True whenever the renderer is enabled and its object active; in Unity it means some
        /// camera currently sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }

    public partial class SpriteRenderer : Renderer
    {
        Vector2 m_Size = Vector2.one;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>The drawn size; set it in a prefab for sliced sprites (1x1 unless set).</summary>
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public partial class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Plays for duration seconds of game time (emitting), then its particles live startLifetime more.</summary>
    public partial class ParticleSystem : Component
    {
        float m_PlayedAt = float.NegativeInfinity, m_StoppedAt = float.NegativeInfinity;
        public float duration { get; set; } = 1f;
        public float startLifetime { get; set; } = 1f;
        public bool loop { get; set; }
        bool Played => m_PlayedAt > float.NegativeInfinity;
        float EmitEnd => loop ? float.PositiveInfinity : m_PlayedAt + duration;
        float End => System.Math.Min(EmitEnd, m_StoppedAt > m_PlayedAt ? m_StoppedAt : float.PositiveInfinity);
        public bool isEmitting => Played && Time.time < End;
        public bool isStopped => !Played || Time.time >= End + startLifetime;
        public bool isPlaying => Played && !isStopped;
        public bool isPaused => false;
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            m_PlayedAt = Time.time; m_StoppedAt = float.NegativeInfinity;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            if (isEmitting) m_StoppedAt = Time.time;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
        }
        public void Clear() { m_PlayedAt = m_StoppedAt = float.NegativeInfinity; }
    }

    public partial class AnimationState
    {
        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get; set; } = 1f;
        public float weight { get; set; }
        internal float m_StartedAt;
    }

    /// <summary>Unity's legacy Animation: named states (set "clips = [A, B]" in a prefab); a played state runs for its length in game time.</summary>
    public partial class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        readonly Queue<string> m_Queue = new Queue<string>();
        AnimationState m_Playing;

        public string[] clips
        {
            get => m_States.Select(s => s.name).ToArray();
            set { m_States.Clear(); foreach (var n in value ?? new string[0]) State(n); }
        }
        public AnimationState this[string n] => m_States.FirstOrDefault(s => s.name == n);
        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();

        AnimationState State(string n)
        {
            var s = this[n];
            if (s == null) m_States.Add(s = new AnimationState { name = n });
            return s;
        }

        void Advance()
        {
            while (m_Playing != null)
            {
                float end = m_Playing.m_StartedAt + m_Playing.length / System.Math.Max(m_Playing.speed, 1e-5f);
                if (Time.time < end) return;
                m_Playing.enabled = false;
                m_Playing = null;
                if (m_Queue.Count > 0) Start(m_Queue.Dequeue(), end);
            }
        }

        void Start(string n, float at)
        {
            var s = State(n);
            s.enabled = true; s.time = 0; s.m_StartedAt = at;
            m_Playing = s;
        }

        public bool isPlaying { get { Advance(); return m_Playing != null; } }
        public bool IsPlaying(string n) { Advance(); return m_Playing != null && m_Playing.name == n; }
        public bool Play() => m_States.Count > 0 && Play(m_States[0].name);
        /// <summary>
        /// A name with no state is added as a new state and true is returned; Unity returns false
        /// when there is no clip of that name.
        /// </summary>
        public bool Play(string n) { m_Queue.Clear(); Start(n, Time.time); return true; }
        public AnimationState PlayQueued(string n)
        {
            Advance();
            if (m_Playing == null) Start(n, Time.time); else m_Queue.Enqueue(n);
            return State(n);
        }
        public void Stop() { m_Queue.Clear(); if (m_Playing != null) m_Playing.enabled = false; m_Playing = null; }
        public void Stop(string n) { if (m_Playing != null && m_Playing.name == n) { m_Playing.enabled = false; m_Playing = null; } }
        /// <summary>
        /// Does nothing here; Unity's Sample applies the current animation state to the object at
        /// once.
        /// </summary>
        public void Sample() { }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public partial class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
