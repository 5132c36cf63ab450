// Part of the plain stand-in of the Unity engine: UnityEngine.EventSystems (EventSystem raycasts and pointer clicks on UI).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        /// <summary>Screen pixels.</summary>
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; internal set; }
    }

    /// <summary>
    /// Finds what lies under a screen point and turns left clicks on UI into Button clicks. One is
    /// made by Engine.Start.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        internal static EventSystem _current;
        Button _pressed;

        public static EventSystem current { get { return _current; } }

        void Awake()
        {
            if ((object)_current == null || !_current) _current = this;
        }

        void OnDestroy()
        {
            if ((object)_current == this) _current = null;
        }

        /// <summary>
        /// UI hits first: every active object with a RectTransform that holds an enabled Graphic or
        /// Selectable and whose world rect contains the point, the later in the hierarchy first. Then
        /// world hits: every active object with an enabled SpriteRenderer whose 1x1 cell around its
        /// position contains the point, higher sorting layer and sortingOrder first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector3 world = Camera.ScreenToWorld(Camera.main, new Vector3(eventData.position.x, eventData.position.y, 0f));
            List<KeyValuePair<GameObject, long>> ui = new List<KeyValuePair<GameObject, long>>();
            List<KeyValuePair<GameObject, long>> sprites = new List<KeyValuePair<GameObject, long>>();
            int index = 0;
            foreach (GameObject go in Engine.SceneObjects())
            {
                index++;
                if (go._transform is RectTransform rt && IsUiTarget(go))
                {
                    Vector3 local = rt.InverseTransformPoint(world);
                    Rect r = rt.rect;
                    if (local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax)
                        ui.Add(new KeyValuePair<GameObject, long>(go, index));
                }
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                if (sr != null && sr.enabled)
                {
                    Vector3 p = go._transform.position;
                    if (System.Math.Abs(world.x - p.x) <= 0.5f && System.Math.Abs(world.y - p.y) <= 0.5f)
                        sprites.Add(new KeyValuePair<GameObject, long>(go, ((long)sr.sortingLayerID << 48) + ((long)sr.sortingOrder << 24) + index));
                }
            }
            ui.Sort((a, b) => b.Value.CompareTo(a.Value));
            sprites.Sort((a, b) => b.Value.CompareTo(a.Value));
            foreach (KeyValuePair<GameObject, long> hit in ui) raycastResults.Add(new RaycastResult { gameObject = hit.Key });
            foreach (KeyValuePair<GameObject, long> hit in sprites) raycastResults.Add(new RaycastResult { gameObject = hit.Key });
        }

        static bool IsUiTarget(GameObject go)
        {
            foreach (Component c in go._components)
            {
                if (c is Graphic g && g.enabled) return true;
                if (c is Selectable s && s.enabled) return true;
            }
            return false;
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0)) _pressed = ButtonUnderPointer();
            if (Input.GetMouseButtonUp(0))
            {
                Button pressed = _pressed;
                _pressed = null;
                if (pressed != null && ButtonUnderPointer() == pressed && pressed.enabled) pressed.Press();
            }
        }

        /// <summary>The Button on the top UI object under the pointer, or on its nearest parent that has one.</summary>
        Button ButtonUnderPointer()
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, hits);
            foreach (RaycastResult r in hits)
            {
                if (!(r.gameObject._transform is RectTransform)) continue;
                for (Transform t = r.gameObject._transform; (object)t != null; t = t._parent)
                {
                    Button b = t._gameObject.GetComponent<Button>();
                    if (b != null) return b;
                }
                return null;
            }
            return null;
        }
    }
}
