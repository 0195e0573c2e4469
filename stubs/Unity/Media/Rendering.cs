// Stand-in for Unity's rendering types (UnityEngine): cameras, renderers, materials, textures, sprites and effects hold state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public float depth;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth).ToArray();

        public int pixelWidth => (int)(Screen.width * rect.width);

        public int pixelHeight => (int)(Screen.height * rect.height);

        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        // Camera space: x right, y up, z forward, in view units where the screen spans [-1,1] vertically at z = 1 (or the ortho size).
        private float HalfHeight(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = orthographic ? 1f : local.z;
            float hh = HalfHeight(z == 0f ? 1e-6f : z), hw = hh * aspect;
            return new Vector3(0.5f + local.x / (2f * hw), 0.5f + local.y / (2f * hh), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(orthographic ? 1f : position.z), hw = hh * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x - rect.x * Screen.width) / pixelWidth, (position.y - rect.y * Screen.height) / pixelHeight, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(o, transform.forward);
            }
            // Perspective rays start at the camera position here; Unity starts them on the near
            // clip plane.
            Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }

    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[0];
        private bool m_Instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>
        /// True whenever the renderer is enabled and active in the hierarchy; Unity's isVisible is
        /// true only while some camera sees the renderer.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;

        public int sortingOrder;
        public string sortingLayerName = "Default";

        /// <summary>
        /// A box at the transform position, sized by its lossy scale; Unity gives the world-space
        /// bounds of the drawn geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // Like Unity, reading material(s) gives this renderer its own copies on first use.
        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set
            {
                SetFirst(value);
                m_Instanced = false;
            }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        private void SetFirst(Material m)
        {
            if (m_Materials.Length == 0) m_Materials = new Material[1];
            m_Materials[0] = m;
        }

        private void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            if (m_Materials.Length == 0) m_Materials = new[] { new Material((Shader)null) };
            for (int i = 0; i < m_Materials.Length; i++)
            {
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen;
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];
        public float startWidth = 1f;
        public float endWidth = 1f;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public float startWidth = 1f;
        public float endWidth = 1f;

        public void Clear()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            // Gives the shared mesh itself, making a new empty one only when none is set; Unity's
            // mesh getter hands back a per-object copy of the shared mesh.
            get { return sharedMesh ?? (sharedMesh = new Mesh()); }
            set { sharedMesh = value; }
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public struct BoneWeight
    {
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader, created on first request and reused afterwards; Unity returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        private HashSet<string> m_Keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        private Material()
        {
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        private T Get<T>(string name, T fallback) => m_Properties.TryGetValue(name, out object v) && v is T t ? t : fallback;

        /// <summary>
        /// True only once the property has been set on this material; Unity checks the properties
        /// the shader declares.
        /// </summary>
        public bool HasProperty(string name) => m_Properties.ContainsKey(name);

        public void SetColor(string name, Color value) => m_Properties[name] = value;

        /// <summary>
        /// Unset properties give fixed fallbacks here (white, 0, or null for textures); Unity reads
        /// the shader's default values.
        /// </summary>
        public Color GetColor(string name) => Get(name, Color.white);

        public void SetFloat(string name, float value) => m_Properties[name] = value;

        public float GetFloat(string name) => Get(name, 0f);

        public void SetInt(string name, int value) => m_Properties[name] = (float)value;

        public int GetInt(string name) => (int)Get(name, 0f);

        public void SetTexture(string name, Texture value) => m_Properties[name] = value;

        public Texture GetTexture(string name) => Get<Texture>(name, null);

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);

        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;
        public TextureWrapMode wrapMode;

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    // A blank texture: pixels are kept so that Get/SetPixel and EncodeToPNG round-trip, but nothing is decoded or drawn.
    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private byte[] m_Encoded;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
        }

        private Texture2D() : this(2, 2)
        {
        }

        public TextureFormat format { get; private set; }

        private Color[] Pixels => m_Pixels ?? (m_Pixels = Enumerable.Repeat(Color.white, Math.Max(0, m_Width * m_Height)).ToArray());

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are ignored here; Unity clamps or repeats them by
            // the wrap mode.
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color;
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
        {
        }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = null;
            return true;
        }

        // The image is not decoded: the bytes are kept (EncodeToPNG gives them back) and a PNG header gives the size.
        public bool LoadImage(byte[] data)
        {
            // Any non-empty data counts as loaded: data with "PNG" in bytes 1 to 3 takes its size
            // from the big-endian width and height at bytes 16 to 23, and anything else gives 8x8.
            // Unity decodes PNG and JPG data and returns false when it cannot.
            if (data == null || data.Length == 0) return false;
            m_Encoded = data;
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
            }
            else
            {
                Resize(8, 8);
            }
            return true;
        }

        /// <summary>
        /// Gives back the bytes last passed to LoadImage, or an empty array; SetPixel changes are
        /// not encoded, whereas Unity encodes the current pixels.
        /// </summary>
        public byte[] EncodeToPNG() => m_Encoded != null ? (byte[])m_Encoded.Clone() : new byte[0];
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }

        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect = new Rect(0f, 0f, 2f, 2f);
        private Vector2 m_Pivot = new Vector2(1f, 1f);
        private float m_PixelsPerUnit = 100f;

        // A blank placeholder: 2x2 pixels, pivot in the middle, like the blank Texture2D.
        private Sprite()
        {
        }

        public Texture2D texture => m_Texture ?? (m_Texture = new Texture2D(Math.Max(1, (int)m_Rect.width), Math.Max(1, (int)m_Rect.height)) { name = name });

        public Rect rect => m_Rect;

        public Vector2 pivot => m_Pivot;

        public float pixelsPerUnit => m_PixelsPerUnit;

        public Bounds bounds => new Bounds(new Vector3((0.5f * m_Rect.width - m_Pivot.x) / m_PixelsPerUnit, (0.5f * m_Rect.height - m_Pivot.y) / m_PixelsPerUnit, 0f),
            new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : "",
            };
        }
    }

    public class Gradient
    {
        public GradientMode mode;
    }

    public enum GradientMode { Blend, Fixed }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public enum LightType { Spot, Directional, Point, Area }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float range = 10f;
    }

    public class ReflectionProbe : Behaviour
    {
        public int RenderProbe() => 0;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    // Particles are not simulated: the system is playing from Play until its duration has passed (or Stop), looping ones until Stop.
    public class ParticleSystem : Component
    {
        private bool m_Playing;
        private float m_Started;
        private readonly MainModule m_Main = new MainModule();
        private readonly EmissionModule m_Emission = new EmissionModule();

        public MainModule main => m_Main;

        public EmissionModule emission => m_Emission;

        public bool isPlaying => m_Playing && (m_Main.loop || Time.time - m_Started < m_Main.duration);

        public bool isStopped => !isPlaying;

        public void Play(bool withChildren = true)
        {
            m_Playing = true;
            m_Started = Time.time;
            if (withChildren) ForChildren(p => p.Play(false));
        }

        public void Stop(bool withChildren = true)
        {
            m_Playing = false;
            if (withChildren) ForChildren(p => p.Stop(false));
        }

        /// <summary>
        /// Pause is a full stop here, so a later Play restarts the duration timer; Unity freezes
        /// the particles and Play resumes them.
        /// </summary>
        public void Pause(bool withChildren = true) => Stop(withChildren);

        public void Clear(bool withChildren = true)
        {
        }

        private void ForChildren(Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
            {
                if (p != this) action(p);
            }
        }

        [Serializable]
        public class MainModule
        {
            public float duration = 5f;
            public bool loop = true;
        }

        [Serializable]
        public class EmissionModule
        {
            public bool enabled = true;
            public MinMaxCurve rate = 10f;

            public MinMaxCurve rateOverTime
            {
                get { return rate; }
                set { rate = value; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public float curveMultiplier;
            public AnimationCurve curve;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
                curveMultiplier = 0f;
                curve = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                constant = 0f;
                curveMultiplier = multiplier;
                this.curve = curve;
            }

            public float Evaluate(float time) => curve != null ? curveMultiplier * curve.Evaluate(time) : constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }

    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
}
