// Part of the plain stand-in of the Unity engine: blank asset types (Sprite, Texture, AudioClip) and TextAsset.
using System.Text;

namespace UnityEngine
{
    /// <summary>A blank placeholder that carries only its name.</summary>
    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    /// <summary>A blank placeholder that carries only its name.</summary>
    public class AudioClip : Object
    {
    }

    /// <summary>A non-JSON file under Assets/Resources.</summary>
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text
        {
            get
            {
                int start = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, start, _bytes.Length - start);
            }
        }
    }
}
