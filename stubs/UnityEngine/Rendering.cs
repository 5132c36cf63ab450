// Part of the plain stand-in of the Unity engine: renderers, Camera, Animator, AudioSource (nothing is drawn or played).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        static readonly List<string> _sortingLayerNames = new List<string> { "Default" };

        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_SortingLayerID;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        /// <summary>Sorting layers are numbered in the order their names are first used ("Default" 0).</summary>
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }

        public string sortingLayerName
        {
            get { return m_SortingLayerID >= 0 && m_SortingLayerID < _sortingLayerNames.Count ? _sortingLayerNames[m_SortingLayerID] : ""; }
            set
            {
                if (!_sortingLayerNames.Contains(value)) _sortingLayerNames.Add(value);
                m_SortingLayerID = _sortingLayerNames.IndexOf(value);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>An orthographic 2D camera over the fixed 1920x1080 screen; its transform position is the view centre.</summary>
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;

        static Camera _main;

        /// <summary>The first active, enabled Camera in the scene (kept while it stays so).</summary>
        public static Camera main
        {
            get
            {
                if (_main != null && _main.isActiveAndEnabled) return _main;
                _main = null;
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled)
                    {
                        _main = c;
                        break;
                    }
                }
                return _main;
            }
        }

        /// <summary>Half the view height in world units.</summary>
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        /// <summary>Screen pixels to world; z of the result is the camera's z plus position.z.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ScreenToWorld(this, position); }

        internal static Vector3 ScreenToWorld(Camera camera, Vector3 position)
        {
            Vector3 c = Centre(camera);
            float u = UnitsPerPixel(camera);
            return new Vector3(c.x + (position.x - Screen.width / 2f) * u, c.y + (position.y - Screen.height / 2f) * u, c.z + position.z);
        }

        internal static Vector3 WorldToScreen(Camera camera, Vector3 position)
        {
            Vector3 c = Centre(camera);
            float u = UnitsPerPixel(camera);
            return new Vector3((position.x - c.x) / u + Screen.width / 2f, (position.y - c.y) / u + Screen.height / 2f, position.z - c.z);
        }

        // Without a camera: a view of size 5 around the origin.
        static Vector3 Centre(Camera camera) { return (object)camera == null ? new Vector3(0f, 0f, -10f) : camera.transform.position; }
        static float UnitsPerPixel(Camera camera) { return 2f * ((object)camera == null ? 5f : camera.m_OrthographicSize) / Screen.height; }
    }

    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
        public void SetTrigger(string name) { }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] internal bool m_PlayOnAwake = true;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
