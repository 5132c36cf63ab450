/*
 * Turns mouse, touch and editor-simulated input on the world view into camera pan, zoom and node
 * selection. Each frame, Update detects a gesture start, which is either a press or a release
 * while other pointers stay down. It raycasts to skip presses over UI and to pick a Node. While
 * the pointer is held it pans once movement passes a dpi-based threshold, and pinch-zooms with two
 * pointers. A quick tap on a node calls GameManager.OnNodeClicked, and a hold past half a second
 * or a right click sends the node to the sidebar.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class WorldInput : MonoBehaviour
{
    private CameraController _cameraController;
    private Vector2 _startPos;
    private Vector2 _prevMousePos;
    private Vector2 _prevAveragePos;
    private bool _pointerDown;
    private bool _panZoomActive;
    private float _mouseDownTime;
    private Node _targetNode;
    private float _startCameraSize;
    private float _startTouchDistance;
    /// <summary>
    /// Squared pixel distance a pointer must move before a press becomes a pan; kept squared to
    /// compare with sqrMagnitude.
    /// </summary>
    private float _sqrDragThreshold;
    private int _uiLayer;
    private Vector2 _screenCenter;
    void Awake()
    {
        // The threshold is 0.2 inch in pixels, squared: at 160 dpi that is 32 px, giving 1024.
        // When dpi reads 0 it falls back to 100, a 10 px move.
        if (Screen.dpi != 0)
        {
            _sqrDragThreshold = Screen.dpi * 0.2f;
            _sqrDragThreshold *= _sqrDragThreshold;
        }
        else
        {
            _sqrDragThreshold = 100;
        }
        _uiLayer = LayerMask.NameToLayer("UI");
        // Integer halves of the screen size, used as the fixed second pointer in editor
        // simulation; a 1081 px width gives 540.
        _screenCenter = new Vector2(Screen.width / 2, Screen.height / 2);
    }
    void Start()
    {
        _cameraController = GameManager.Instance.CameraController;
    }
    /// <summary>
    /// Clears gesture state so that re-enabling does not resume a drag or fire a click left over
    /// from before.
    /// </summary>
    void OnDisable()
    {
        _pointerDown = false;
        _panZoomActive = false;
        _targetNode = null;
    }
    void Update()
    {
        {
            Vector2 inputPos = Input.mousePosition;
            int touchCount = Input.touchCount;
            bool editorCenterMouse = false;
            // In the editor, holding LeftAlt simulates touch: one pointer sits at the screen
            // center, and a second joins at the mouse while the left button is held, giving pinch
            // zoom with a mouse.
            if (Application.isEditor && Input.GetKey(KeyCode.LeftAlt))
            {
                editorCenterMouse = true;
                touchCount = 1;
                if (Input.GetMouseButton(0))
                    touchCount++;
            }
            if (Input.mouseScrollDelta.y != 0)
            {
                if (Input.mousePosition.x > 0 && Input.mousePosition.x < Screen.width 
                    && Input.mousePosition.y > 0 && Input.mousePosition.y < Screen.height)
                {
                    // Each scroll step scales the target size by 5%: delta 1 gives 0.95 (zoom in)
                    // and delta -1 gives 1.05. It applies only while the mouse is inside the
                    // window.
                    _cameraController.TargetSize = _cameraController.TargetSize * (1 - (0.05f * Input.mouseScrollDelta.y));
                }
            }

            bool releaseDown = Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || (Application.isEditor && Input.GetKeyUp(KeyCode.LeftAlt));
            bool pressDown = Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || (Application.isEditor && Input.GetKeyDown(KeyCode.LeftAlt));
            bool buttonDown = Input.GetMouseButton(0) || Input.GetMouseButton(1) || (Application.isEditor && Input.GetKey(KeyCode.LeftAlt));
            bool touchUpL = false;
            bool touchDownL = false;
            bool touchOtherL = false;
            // Moved, Stationary and Canceled touches all count as still down (touchOtherL).
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Ended)
                {
                    touchUpL = true;
                }
                else if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    touchDownL = true;
                }
                else
                {
                    touchOtherL = true;
                }
            }
            bool endTouch = false;
            // A release while another pointer remains down restarts the gesture from the new
            // average position, so lifting one of two fingers does not make the pan jump.
            if ((releaseDown || touchUpL) && (buttonDown || touchOtherL))
            {
                endTouch = true;
            }
            if (pressDown || touchDownL || endTouch)
            {
                inputPos = GetAveragePosition();
                bool uiBlockingInput = false;
                // The UI raycast runs only for single-pointer starts; any UI hit blocks the
                // gesture and drops the target.
                if (touchCount < 2)
                {
                    //generic pointer event
                    PointerEventData pointerEvent = new PointerEventData(EventSystem.current);
                    //set position to raycast input position
                    pointerEvent.position = inputPos;
                    // create a list of results for the hitlist
                    List<RaycastResult> hitList = new List<RaycastResult>();
                    // send a raycast event to all possible hit objects with a UI pointer hit event
                    EventSystem.current.RaycastAll(pointerEvent, hitList);
                    //check to see if any hits are on the UI layer
                    for (int i = 0; i < hitList.Count; i++)
                    {
                        if (hitList[i].gameObject.layer == _uiLayer)
                        {
                            uiBlockingInput = true;
                            _targetNode = null;
                            break;
                        }
                        else if (_targetNode == null)
                        {
                            _targetNode = hitList[i].gameObject.GetComponent<Node>();
                        }
                    }
                }

                if (!uiBlockingInput)
                {
                    _pointerDown = true;
                    _startPos = inputPos;
                    _prevMousePos = Input.mousePosition;
                    _prevAveragePos = inputPos;
                    _mouseDownTime = Time.time;
                    // With two pointers, the current size and pointer gap are stored as the
                    // baseline for pinch zoom.
                    if (touchCount >= 2)
                    {
                        _startCameraSize = _cameraController.TargetSize;

                        if (editorCenterMouse)
                        {
                            _startTouchDistance = (((Vector2)Input.mousePosition) - _screenCenter).magnitude;
                        }
                        else
                        {
                            _startTouchDistance = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
                        }
                    }
                }
            }

            if (_pointerDown)
            {
                // A right click on a node hands it to the sidebar at once and ends the gesture. A
                // right press also counts as a gesture start above, which picks the target under
                // it first.
                if (Input.GetMouseButtonDown(1))
                {
                    if (_targetNode != null)
                    {
                        GameManager.Instance.Sidebar.TargetNode = _targetNode;
                        _pointerDown = false;
                        _panZoomActive = false;
                        _targetNode = null;
                    }
                }
                else if ((Input.GetMouseButton(0) || touchCount > 0) && (_panZoomActive || Time.time - _mouseDownTime < 0.5f))
                {
                    inputPos = GetAveragePosition();
                    if (!_panZoomActive)
                    {
                        Vector2 delta = inputPos - _startPos;
                        // Panning starts only once the pointer has moved past the squared
                        // threshold from its start position.
                        if (delta.sqrMagnitude >= _sqrDragThreshold)
                        {
                            _panZoomActive = true;
                        }
                    }
                    if (_panZoomActive)
                    {
                        // The world delta is previous minus current, so the camera moves opposite
                        // the pointer and the world follows the finger.
                        Vector2 posDelta = _cameraController.Camera.ScreenToWorldPoint(_prevAveragePos) - _cameraController.Camera.ScreenToWorldPoint(inputPos);
                        _cameraController.MoveTarget(posDelta);
                        if (touchCount >= 2)
                        {
                            Vector2 p1;
                            Vector2 p2;
                            if (editorCenterMouse)
                            {
                                p1 = Input.mousePosition;
                                p2 = _screenCenter;
                            }
                            else
                            {
                                p1 = Input.GetTouch(0).position;
                                p2 = Input.GetTouch(1).position;
                            }
                            float distance = (p1 - p2).magnitude;
                            // Size scales by the ratio of starting gap to current gap: 200 px
                            // growing to 400 px halves the size, zooming in.
                            _cameraController.SetSize(_startCameraSize * (_startTouchDistance / distance));
                        }
                        _prevMousePos = Input.mousePosition;
                        _prevAveragePos = inputPos;
                    }
                }
                else
                {
                    // Ends the gesture; a node action fires only for a single real pointer that
                    // never panned.
                    if (touchCount < 2 && !editorCenterMouse && !_panZoomActive && _targetNode!=null)
                    {
                        // More than 0.5 s since the press counts as a long press, which fires even
                        // while the pointer is still held; a quicker release is a click.
                        if(Time.time - _mouseDownTime > 0.5f)
                        {
                            GameManager.Instance.Sidebar.TargetNode = _targetNode;
                        }
                        else
                        {
                            GameManager.Instance.OnNodeClicked(_targetNode);
                        }
                    }
                    _pointerDown = false;
                    _panZoomActive = false;
                    _targetNode = null;
                }
            }
        }
    }
    /// <summary>
    /// Returns the mean of all touch positions; in editor LeftAlt mode, the screen center or its
    /// midpoint with the mouse; otherwise the mouse position.
    /// </summary>
    Vector2 GetAveragePosition()
    {
        Vector2 p = Input.mousePosition;
        if (Input.touchCount > 0)
        {
            p = Vector2.zero;
            for (int i = 0; i < Input.touchCount; i++)
            {
                p += Input.GetTouch(i).position;
            }
            p /= Input.touchCount;
        }
        else if (Application.isEditor && Input.GetKey(KeyCode.LeftAlt))
        {
            p = _screenCenter;
            if (Input.GetMouseButton(0))
                p = (p + ((Vector2)Input.mousePosition)) / 2;
        }
        return p;
    }
}
