// Part of the plain stand-in of the Unity engine: UnityEngine.EventSystems (EventSystem raycasts and pointer clicks on UI).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
        readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem) { _eventSystem = eventSystem; }

        public bool used { get; private set; }
        public void Use() { used = true; }
        public GameObject selectedObject { get { return (object)_eventSystem == null ? null : _eventSystem.currentSelectedGameObject; } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left, Right, Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Screen pixels.</summary>
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
        public int index;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        public bool isValid { get { return (object)gameObject != null; } }
    }

    /// <summary>
    /// Finds what lies under a screen point and turns left clicks on UI into Button clicks and
    /// IPointer*Handler calls. One is made by Engine.Start.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        internal static EventSystem _current;
        GameObject _selected;
        GameObject _pressTarget;

        public static EventSystem current { get { return _current; } set { _current = value; } }

        public GameObject currentSelectedGameObject { get { return _selected; } }
        public void SetSelectedGameObject(GameObject selected) { _selected = selected; }

        protected override void Awake()
        {
            if ((object)_current == null || !_current) _current = this;
        }

        protected override void OnDestroy()
        {
            if ((object)_current == this) _current = null;
        }

        /// <summary>
        /// UI hits first: every active object with a RectTransform that holds an enabled Graphic with
        /// raycastTarget (or a Selectable) and whose world rect contains the point, front first (the
        /// higher Canvas sortingOrder, then the later in the hierarchy). Then world hits: every active
        /// object with an enabled SpriteRenderer whose 1x1 cell around its position contains the
        /// point, higher sorting layer and sortingOrder first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector3 world = Cam().ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
            List<KeyValuePair<RaycastResult, long>> ui = new List<KeyValuePair<RaycastResult, long>>();
            List<KeyValuePair<RaycastResult, long>> sprites = new List<KeyValuePair<RaycastResult, long>>();
            int index = 0;
            foreach (GameObject go in Engine.SceneObjects(false))
            {
                index++;
                if (go._transform is RectTransform rt && IsUiTarget(go) && BlocksRaycasts(go))
                {
                    Vector3 local = rt.InverseTransformPoint(world);
                    Rect r = rt.rect;
                    if (local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax)
                    {
                        int order = CanvasOrder(go);
                        ui.Add(new KeyValuePair<RaycastResult, long>(new RaycastResult { gameObject = go, worldPosition = world, screenPosition = eventData.position, sortingOrder = order }, ((long)order << 32) + index));
                    }
                }
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                if (sr != null && sr.enabled)
                {
                    Vector3 p = go._transform.position;
                    if (System.Math.Abs(world.x - p.x) <= 0.5f && System.Math.Abs(world.y - p.y) <= 0.5f)
                    {
                        long key = ((long)(SortingLayer.GetLayerValueFromID(sr.sortingLayerID)) << 48) + ((long)sr.sortingOrder << 24) + index;
                        sprites.Add(new KeyValuePair<RaycastResult, long>(new RaycastResult { gameObject = go, worldPosition = world, screenPosition = eventData.position, sortingLayer = sr.sortingLayerID, sortingOrder = sr.sortingOrder, distance = 1f }, key));
                    }
                }
            }
            ui.Sort((a, b) => b.Value.CompareTo(a.Value));
            sprites.Sort((a, b) => b.Value.CompareTo(a.Value));
            int i = 0;
            foreach (KeyValuePair<RaycastResult, long> hit in ui) { RaycastResult r = hit.Key; r.index = i++; raycastResults.Add(r); }
            foreach (KeyValuePair<RaycastResult, long> hit in sprites) { RaycastResult r = hit.Key; r.index = i++; raycastResults.Add(r); }
        }

        static Camera Cam()
        {
            Camera c = Camera.main;
            if (c != null) return c;
            return DefaultCamera;
        }

        static Camera _defaultCamera;
        static Camera DefaultCamera
        {
            get
            {
                if ((object)_defaultCamera == null)
                {
                    GameObject go = new GameObject("DefaultCamera", false, false);
                    _defaultCamera = (Camera)go.AddComponentInternal(typeof(Camera), false);
                    go._transform.localPosition = new Vector3(0f, 0f, -10f);
                }
                return _defaultCamera;
            }
        }

        static bool IsUiTarget(GameObject go)
        {
            foreach (Component c in go._components)
            {
                if (c is Graphic g && g.enabled && g.raycastTarget) return true;
                if (c is Selectable s && s.enabled) return true;
            }
            return false;
        }

        static bool BlocksRaycasts(GameObject go)
        {
            for (Transform t = go._transform; (object)t != null; t = t._parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.blocksRaycasts) return false;
            return true;
        }

        static int CanvasOrder(GameObject go)
        {
            for (Transform t = go._transform; (object)t != null; t = t._parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) return c.sortingOrder;
            }
            return 0;
        }

        public bool IsPointerOverGameObject()
        {
            PointerEventData data = new PointerEventData(this) { position = Input.mousePosition };
            List<RaycastResult> hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            foreach (RaycastResult r in hits) if (r.gameObject._transform is RectTransform) return true;
            return false;
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                PointerEventData data = Pointer();
                GameObject hit = TopUiHit(data);
                _pressTarget = hit == null ? null : FindHandler(hit, true);
                if (_pressTarget != null)
                {
                    foreach (IPointerDownHandler h in _pressTarget.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                }
            }
            if (Input.GetMouseButtonUp(0))
            {
                GameObject pressed = _pressTarget;
                _pressTarget = null;
                if (pressed == null) return;
                PointerEventData data = Pointer();
                foreach (IPointerUpHandler h in pressed.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                GameObject hit = TopUiHit(data);
                if (hit == null || FindHandler(hit, true) != pressed) return;
                data.pointerPress = pressed;
                foreach (IPointerClickHandler h in pressed.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
                Button button = pressed.GetComponent<Button>();
                if (button != null && button.enabled) button.Press();
            }
        }

        PointerEventData Pointer()
        {
            return new PointerEventData(this) { position = Input.mousePosition, button = PointerEventData.InputButton.Left, clickCount = 1 };
        }

        GameObject TopUiHit(PointerEventData data)
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            foreach (RaycastResult r in hits) if (r.gameObject._transform is RectTransform) return r.gameObject;
            return null;
        }

        /// <summary>The object itself or the nearest parent with a Button or a pointer handler.</summary>
        static GameObject FindHandler(GameObject hit, bool click)
        {
            for (Transform t = hit._transform; (object)t != null; t = t._parent)
            {
                GameObject go = t._gameObject;
                if (go.GetComponent<Button>() != null || go.GetComponent<IPointerClickHandler>() != null
                    || go.GetComponent<IPointerDownHandler>() != null || go.GetComponent<IPointerUpHandler>() != null)
                    return go;
            }
            return null;
        }
    }
}
