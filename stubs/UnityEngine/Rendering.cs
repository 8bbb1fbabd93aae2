// Stand-in for the Unity engine: rendering data (Camera, Renderer, SpriteRenderer, Sprite, textures, Material, Shader, TextAsset); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class Camera : Behaviour {
        public float orthographicSize = 5;

        public static Camera main {
            get {
                foreach (Component c in Host.components)
                    if (c is Camera && ((Camera)c).enabled && c.Live && c.gameObject.tag == "MainCamera") return (Camera)c;
                return null;
            }
        }

        public float pixelWidth { get { return Screen.width; } }
        public float pixelHeight { get { return Screen.height; } }

        float UnitsPerPixel { get { return 2 * orthographicSize / pixelHeight; } }

        /// <summary>
        /// This treats the camera as orthographic and unrotated, with the whole screen as its
        /// viewport; Unity also handles perspective projection, camera rotation and the camera's
        /// viewport rect.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2, p.z - c.z);
        }
    }

    public class Renderer : Component {
        internal bool m_Enabled = true;
        internal Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer {
        static Material spritesDefault;

        public Sprite sprite;
        public Color color = Color.white;

        public SpriteRenderer() {
            if (spritesDefault == null) spritesDefault = new Material(new Shader("Sprites/Default")) { name = "Sprites-Default" };
            m_Material = spritesDefault;
        }

        /// <summary>
        /// Only four of the sprite box's eight corners are transformed, so a rotation out of the XY
        /// plane can give a smaller box than Unity, which encloses all eight.
        /// </summary>
        public override Bounds bounds {
            get {
                if (sprite == null) return base.bounds;
                Bounds s = sprite.bounds, b = new Bounds(transform.TransformPoint(s.min), Vector3.zero);
                Vector3 lo = s.min, hi = s.max;
                b.Encapsulate(transform.TransformPoint(new Vector3(hi.x, lo.y, lo.z)));
                b.Encapsulate(transform.TransformPoint(new Vector3(lo.x, hi.y, lo.z)));
                b.Encapsulate(transform.TransformPoint(new Vector3(hi.x, hi.y, hi.z)));
                return b;
            }
        }
    }

    public sealed class Sprite : Object {
        public Bounds bounds { get; private set; }
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) {
            Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
            Vector3 centre = new Vector3((rect.width / 2 - pivot.x * rect.width) / pixelsPerUnit, (rect.height / 2 - pivot.y * rect.height) / pixelsPerUnit, 0);
            return new Sprite {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "",
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), bounds = new Bounds(centre, size)
            };
        }

        /// <summary>Host helper: a blank sprite of the given size in world units, pivot at its centre.</summary>
        public static Sprite Create(string name, float width, float height) {
            Texture2D tex = new Texture2D(Mathf.RoundToInt(width * 100), Mathf.RoundToInt(height * 100)) { name = name };
            Sprite s = Create(tex, new Rect(0, 0, width * 100, height * 100), new Vector2(0.5f, 0.5f), 100);
            s.name = name;
            return s;
        }
    }

    public class Texture : Object {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture {
        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Shader : Object {
        /// <summary>Host helper: a shader asset with its internal name.</summary>
        public Shader(string name) { this.name = name; }
    }

    public class Material : Object {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader;

        public Material(Shader shader) {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source) {
            shader = source.shader;
            name = source.name;
            textures = new Dictionary<string, Texture>(source.textures);
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        /// <summary>
        /// Unity also offers GetFloat; this stub stores the value with no way to read it back.
        /// </summary>
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
    }

    public class TextAsset : Object {
        string m_Text;

        /// <summary>Host helper: a text asset holding the given text.</summary>
        public TextAsset(string text) { m_Text = text; }

        public string text { get { return m_Text; } }

        public override string ToString() { return m_Text; }
    }
}
