// Part of the plain stand-in of the Unity engine: blank asset types (Sprite, Texture, AudioClip, Material, Font) and TextAsset.
using System.Text;

namespace UnityEngine
{
    /// <summary>A blank placeholder that carries only its name.</summary>
    public class Sprite : Object
    {
        public Rect rect { get { return new Rect(0f, 0f, 1f, 1f); } }
        public Texture2D texture { get { return null; } }
        public float pixelsPerUnit { get { return 100f; } }
        public Vector2 pivot { get { return new Vector2(0.5f, 0.5f); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = (object)texture == null ? "Sprite" : texture.name };
        }
    }

    public class Texture : Object
    {
        public virtual int width { get { return 1; } set { } }
        public virtual int height { get { return 1; } set { } }
    }

    public class Texture2D : Texture
    {
        int _width = 1;
        int _height = 1;

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }

        internal Texture2D() { }

        public override int width { get { return _width; } set { _width = value; } }
        public override int height { get { return _height; } set { _height = value; } }

        public byte[] EncodeToPNG() { return (byte[])Application.BlankPng.Clone(); }
    }

    public class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Material(Material source) { name = (object)source == null ? "" : source.name; }
        internal Material() { }
    }

    public class Font : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>A non-JSON file under Assets/Resources.</summary>
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text
        {
            get
            {
                int start = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, start, _bytes.Length - start);
            }
        }

        public byte[] bytes { get { return _bytes; } }

        public override string ToString() { return text; }
    }
}
