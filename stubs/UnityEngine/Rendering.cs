// Stand-in for Unity's rendering and immediate-mode GUI (UnityEngine): renderers, sprites,
// textures, materials, fonts, cameras and canvases only hold what is set on them; nothing is
// drawn. GUI.Label and GUI.DrawTexture record what was drawn this frame for the host to print.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get; set; }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public enum SpriteDrawMode
    {
        Simple,
        Tiled
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;

        /// <summary>The sprite's area in world space (its size when tiled, else its texture in units).</summary>
        public override Bounds bounds
        {
            get
            {
                Vector2 s = drawMode == SpriteDrawMode.Tiled || sprite == null
                    ? size
                    : new Vector2(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit);
                // Only the object's own local scale and its position are used. Parent scale,
                // rotation and the sprite's pivot are ignored, where Unity's bounds follow the
                // world transform and the pivot.
                Vector3 scale = transform.localScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x * scale.x), Mathf.Abs(s.y * scale.y), 0f));
            }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        private readonly List<Vector3> points = new List<Vector3>();

        public bool loop { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }

        public int positionCount
        {
            get => points.Count;
            set
            {
                while (points.Count < value) points.Add(Vector3.zero);
                if (points.Count > value) points.RemoveRange(value, points.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader?.name;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always gives a new Shader named after the argument, whereas Unity returns null for
        /// a name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Font : Object
    {
    }

    public static class Resources
    {
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            // A new object is made on each call and named by the path, where Unity returns the
            // single built-in asset.
            var made = (T)System.Activator.CreateInstance(typeof(T), true);
            made.name = path;
            return made;
        }
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public enum SpriteMeshType
    {
        FullRect
    }

    public class Texture : Object
    {
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        internal readonly int width;
        internal readonly int height;
        internal readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public static Texture2D whiteTexture { get; } = White();

        private static Texture2D White()
        {
            var t = new Texture2D(4, 4);
            for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = Color.white;
            return t;
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        public void SetPixels(Color[] colors) => System.Array.Copy(colors, pixels, System.Math.Min(colors.Length, pixels.Length));

        public void Apply()
        {
        }
    }

    public sealed class Sprite : Object
    {
        internal Texture2D texture;
        internal Rect rect;
        internal Vector2 pivot;
        internal float pixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude,
            SpriteMeshType meshType, Vector4 border) => Create(texture, rect, pivot, pixelsPerUnit);
    }

    /// <summary>An orthographic camera: orthographicSize world units from the centre to the top edge.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// The size starts at 20 here, where a Unity camera starts at 5.
        /// </summary>
        internal float orthographicSize = 20f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The camera's rotation is ignored in both conversions, unlike Unity.
            float unitsPerPixel = orthographicSize * 2f / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                c.y + (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Screen.height / (orthographicSize * 2f);
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - c.x) * pixelsPerUnit,
                Screen.height / 2f + (position.y - c.y) * pixelsPerUnit, 0f);
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public enum TextAnchor
    {
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.white;
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontStyle = other.fontStyle;
            fontSize = other.fontSize;
            alignment = other.alignment;
            normal.textColor = other.normal.textColor;
        }

        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; } = new GUIStyle();
    }

    public class GUI
    {
        /// <summary>The text labels drawn this frame, in order.</summary>
        public static readonly List<string> Drawn = new List<string>();

        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();

        /// <summary>
        /// Only the text is recorded; the position and style are ignored.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Drawn.Add(text);

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        internal static void BeginFrame()
        {
            Drawn.Clear();
            color = Color.white;
        }
    }
}
