// Stand-in for UnityEngine's rendering, text, animation, audio and particle components and their assets
// (engine not available here): they hold their values and do nothing else; nothing is drawn or played.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;
        bool _instanced;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return _material; } set { _material = value; _instanced = false; } }

        // Like Unity, the first read makes this renderer's own copy of the shared material.
        public Material material
        {
            get
            {
                if (!_instanced)
                {
                    _material = _material == null ? new Material((Shader)null) : new Material(_material) { name = _material.name + " (Instance)" };
                    _instanced = true;
                }
                return _material;
            }
            set { _material = value; _instanced = true; }
        }

        // A unit box (-0.5..0.5) through the transform: a quad or cube mesh scaled by the object. A text's box is its
        // longest line by its lines, a character 0.05 x 0.1 units per font size point (0: 13) at characterSize 1.
        public Bounds bounds
        {
            get
            {
                // The attached MeshFilter's mesh is never read, unlike Unity, whose bounds enclose
                // that mesh's actual vertices.
                var m = transform.localToWorldMatrix;
                var s = Vector3.one;
                var text = GetComponent<TextMesh>();
                if (text != null)
                {
                    string[] lines = text.text.Split('\n');
                    float point = text.characterSize * (text.fontSize == 0 ? 13 : System.Math.Max(0, text.fontSize));
                    s = new Vector3(0.05f * point * System.Linq.Enumerable.Max(lines, l => l.Length), 0.1f * point * lines.Length, 0f);
                }
                var e = new Vector3(
                    0.5f * (System.Math.Abs(m.m00) * s.x + System.Math.Abs(m.m01) * s.y + System.Math.Abs(m.m02) * s.z),
                    0.5f * (System.Math.Abs(m.m10) * s.x + System.Math.Abs(m.m11) * s.y + System.Math.Abs(m.m12) * s.z),
                    0.5f * (System.Math.Abs(m.m20) * s.x + System.Math.Abs(m.m21) * s.y + System.Math.Abs(m.m22) * s.z));
                return new Bounds(m.MultiplyPoint3x4(Vector3.zero), e * 2f);
            }
        }

        internal override void AfterClone() { _instanced = false; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public void SetVertexCount(int count) { System.Array.Resize(ref _positions, count); }
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
        internal override void AfterClone() { base.AfterClone(); _positions = (Vector3[])_positions.Clone(); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        Shader() { }
        // Every name is found (the engine's shaders are not here); the same name gives the same shader.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find gives null for an unknown name, so a null check after it never
            // fires here.
            Shader s;
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; if (shader != null) name = shader.name; }
        public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); name = source.name; }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", Vector2.one); } set { props["_MainTex_Scale"] = value; } }

        /// <summary>
        /// Unity asks the shader, so setting a property it lacks doesn't make this true there; here
        /// _Color and _MainTex always count, as does any name once set.
        /// </summary>
        public bool HasProperty(string propertyName) { return propertyName == "_Color" || propertyName == "_MainTex" || props.ContainsKey(propertyName); }
        public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get(propertyName, new Color(1f, 1f, 1f, 1f)); }
        public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }

        T Get<T>(string key, T fallback) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        internal override void AfterClone() { props = new Dictionary<string, object>(props); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; private set; }
        public override string ToString() { return text; }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// The arrays are handed out as stored, so writing an element changes the mesh; Unity's
        /// getters return a copy, so only assigning the array does.
        /// </summary>
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] vertices { get; set; } = new Vector3[0];
        internal override void AfterClone() { uv = (Vector2[])uv.Clone(); vertices = (Vector3[])vertices.Clone(); }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        bool _own;
        public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; _own = false; } }
        // Like Unity, the first read makes this filter's own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (!_own) { _mesh = _mesh == null ? new Mesh() : (Mesh)_mesh.CloneShallow(); _own = true; }
                return _mesh;
            }
        }
        internal override void AfterClone() { _own = false; }
    }

    public class Font : Object { }

    public enum FontStyle { }
    public enum TextAlignment { }
    public enum TextAnchor { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public int fontSize { get; set; }
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        /// <summary>
        /// Fixed at 1 and read-only here, unlike Unity, where characterSize can be set.
        /// </summary>
        public float characterSize { get; } = 1f;
    }

    public class AnimationState
    {
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float normalizedSpeed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get; set; }
        internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
    }

    // Legacy animation: states are made on demand by name (Play makes one); playing ends at once
    // (there are no clips).
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                // Unity's indexer gives null for a name with no clip; here any name gets a new
                // state.
                var s = states.Find(x => x.name == name);
                if (s == null) states.Add(s = new AnimationState { name = name });
                return s;
            }
        }

        public bool Play() { return true; }
        /// <summary>
        /// Always true here; Unity returns false when no clip has that name.
        /// </summary>
        public bool Play(string animation) { _ = this[animation]; return true; }
        public void CrossFade(string animation) { Play(animation); }
        public void Rewind() { foreach (var s in states) s.time = 0f; }
        public void Stop() { }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
        internal override void AfterClone() { states = states.ConvertAll(s => s.Copy()); }
    }

    public class AudioClip : Object { }

    // Nothing is played: isPlaying stays false; timesPlayed counts the Play calls.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get { return false; } }
        public int timesPlayed { get; private set; }
        public void Play() { timesPlayed++; }
        public void Stop() { }
    }

    public class AudioListener : Behaviour { }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public void Emit() { }
        public void ClearParticles() { }
    }

    public class ParticleRenderer : Renderer
    {
        public int uvAnimationXTile { get; set; } = 1;
        public int uvAnimationYTile { get; set; } = 1;
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here; Unity also calls the new instance's Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(System.Type type) { return (ScriptableObject)System.Activator.CreateInstance(type, true); }
    }
}
