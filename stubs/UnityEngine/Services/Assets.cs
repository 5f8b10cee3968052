// Stand-in for Unity's asset types (no Unity on .NET): TextAsset holds a resource file's text; sprites,
// textures, audio clips and materials are blank placeholders (the art is missing), except that a
// Texture2D knows the size of a PNG or JPEG image it was loaded from.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; } = "";
    }

    public class AudioClip : Object { }

    public class Sprite : Object
    {
        public Rect rect { get; private set; } = new Rect(0f, 0f, 100f, 100f);

        /// <summary>
        /// Only the name and rect are kept; pivot, pixelsPerUnit and the texture are dropped,
        /// whereas Unity's Sprite keeps all three.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { name = texture != null ? texture.name : "", rect = rect };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, while Unity's Shader.Find returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        internal Material() { }

        public Material(Shader shader) { name = shader != null ? shader.name : ""; }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Texture
    {
        byte[] encoded;

        internal Texture2D() : this(8, 8) { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public bool LoadImage(byte[] data)
        {
            encoded = data;
            int w = 0, h = 0;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = BigEndian(data, 16, 4);
                h = BigEndian(data, 20, 4);
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
                {
                    byte marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = BigEndian(data, i + 5, 2);
                        w = BigEndian(data, i + 7, 2);
                        break;
                    }
                }
            }
            bool ok = w > 0 && h > 0;
            width = ok ? w : 8;
            height = ok ? h : 8;
            return ok;
        }

        /// <summary>
        /// Returns the bytes last given to LoadImage unchanged, even JPEG bytes, where Unity
        /// encodes the texture's pixels as PNG.
        /// </summary>
        public byte[] EncodeToPNG() { return encoded ?? new byte[0]; }

        static int BigEndian(byte[] data, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | data[at + i];
            return v;
        }
    }
}
