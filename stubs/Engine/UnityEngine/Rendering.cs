// Stand-in for the Unity engine (UnityEngine): renderers, sprites, textures, materials, meshes, text meshes and fonts; values are kept, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mMaterial;
        public Material material { get => mMaterial ??= new Material(); set => mMaterial = value; }
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // Built from the transform's position and absolute scale with zero depth, ignoring
                // what is drawn; Unity measures the rendered mesh or sprite.
                return new Bounds(transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), 0));
            }
        }
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; } = true;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; } = Rendering.ReflectionProbeUsage.BlendProbes;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { width = height = 1; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
        public void Apply() { }
        /// <summary>
        /// Copies nothing here; Unity reads pixels from the active render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public class Shader : Object
    {
        internal Shader() { }
        /// <summary>
        /// Gives a new shader for any name; Unity returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        internal Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public bool SetPass(int pass) => true;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1;
        public Color color { get; set; } = Color.white;
    }

    public struct CharacterInfo
    {
        public int size;
        public int advance { get; set; }
        public int glyphHeight { get; set; }
    }

    public class Font : Object
    {
        public Material material { get; set; } = new Material();
        // A placeholder font: every glyph is as tall as the size and half as wide (size 0 means the default 16).
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            int s = size > 0 ? size : 16;
            info = new CharacterInfo { size = s, advance = (s + 1) / 2, glyphHeight = s };
            return true;
        }
    }
}
