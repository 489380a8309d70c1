/*
 * Turns mouse and touch input into camera zoom and pan calls on the CameraMover, gated by flags on
 * the InputManager on the same object. Each frame runs scroll-wheel zoom first. Two touches then
 * start or continue a pinch zoom. Otherwise a left or middle mouse press starts a pan. Pan offsets
 * are measured from the anchor stored in firstTouchPos at the press, not frame to frame. Leaving a
 * pinch or releasing a button closes the gesture with EndZoom or EndTranslate. Start must run
 * before Update, since the two components are fetched there.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UIElements;

[RequireComponent(typeof(InputManager))]
[RequireComponent(typeof(CameraMover))]
public class CameraInputManager : MonoBehaviour
{
    /// <summary>
    /// Scales pinch distance change directly and wheel delta ten times over.
    /// </summary>
    public float zoomSpeed = 0.3f;

    public float panSpeed = 0.002f;

    private InputManager _input;
    private CameraMover _mover;

    private void Start()
    {
        _input = GetComponent<InputManager>();
        _mover = GetComponent<CameraMover>();
    }

    float minX = 100;
    float maxX = 300;

    /// <summary>
    /// Holds the two-finger midpoint during a pinch, and the mouse position at the press during a
    /// pan, which HandleOuterPan subtracts from.
    /// </summary>
    private Vector2 firstTouchPos;
    bool isPinching = false;
    private void Update()
    {
        // Clears only the panning flag and skips everything else this frame, scroll zoom included.
        if (!_input.touchEnable)
        {
            _input.nowPanning = false;
            return;
        }

        HandleScrollZoom();

        if (_input.zoomEnabled && Input.touchCount == 2)
        {

            _input.nowPanning = false;
            // The pinch starts once per gesture. If any touch is over UI, a drag is active, or
            // pointer 0 or -1 is over UI, the frame returns without starting, and the check
            // repeats on the next frame.
            if (!isPinching) {
                foreach (Touch touch in Input.touches)
                {
                    if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    {
                        return;
                    }
                }
                if (_input.nowDragging || EventSystem.current.IsPointerOverGameObject(0) || EventSystem.current.IsPointerOverGameObject(-1)) return;
                _mover.StartZoom();
                isPinching = true;
                Touch tou1 = Input.GetTouch(0);
                Touch tou2 = Input.GetTouch(1);

                // Touches at (100,200) and (300,400) store a midpoint of (200,300).
                firstTouchPos = (tou1.position + tou2.position) / 2;
            }
            HandleTouchPinch();
            
        }
        else
        {
            // Runs once when the touch count drops below two, so EndZoom pairs with the earlier
            // StartZoom.
            if (isPinching)
            {
                isPinching = false;
                _mover.EndZoom();
            }
            if (Input.GetMouseButtonDown((int)MouseButton.LeftMouse) && !_input.nowDragging)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                    {
                        return;
                    }
                }
                if (EventSystem.current.IsPointerOverGameObject(0) || EventSystem.current.IsPointerOverGameObject(-1)) return;
                _input.nowPanning = true;
                firstTouchPos = Input.mousePosition;
                _mover.StartTranslate();
            }
        }
        // Unlike the left button, the middle button starts a pan without checking for UI under the
        // pointer or an active drag.
        if (Input.GetMouseButtonDown((int)MouseButton.MiddleMouse))
        {
            _input.nowPanning = true;
            firstTouchPos = Input.mousePosition;
            _mover.StartTranslate();
        }

        if (_input.nowPanning)
        {
            // Releasing either button ends the pan and returns before HandleOuterPan, so the
            // release frame applies no offset.
            if (Input.GetMouseButtonUp((int)MouseButton.LeftMouse))
            {
                _input.nowPanning = false;
                _mover.EndTranslate();
                return;
            }

            if (Input.GetMouseButtonUp((int)MouseButton.MiddleMouse))
            {
                _input.nowPanning = false;
                _mover.EndTranslate();
                return;
            }

            HandleOuterPan();
        }

    }
    private void HandleTouchPinch()
    {

        Touch tou1 = Input.GetTouch(0);
        Touch tou2 = Input.GetTouch(1);
        // Previous finger positions are rebuilt from deltaPosition. If the gap grows from 200 to
        // 250, diff is -50 and Zoom receives -15 at the default speed. That is the same sign as
        // scrolling up, where a wheel y of 1 gives Zoom(-3).
        Vector2 prev1 = tou1.position - tou1.deltaPosition;
        Vector2 prev2 = tou2.position - tou2.deltaPosition;
        float oldDis = (prev1 - prev2).magnitude;
        float nowDis = (tou1.position - tou2.position).magnitude;
        float diff = oldDis - nowDis;
        _mover.Zoom(diff * zoomSpeed);
    }
    private void HandleScrollZoom()
    {
        // Ignores wheel deltas below 0.01 so idle frames send no zoom.
        if (System.Math.Abs(Input.mouseScrollDelta.y) < 0.01f) return;
        _mover.Zoom(-Input.mouseScrollDelta.y * zoomSpeed * 10);
    }

    private void HandleOuterPan()
    {

        // Pressing at (100,100) and holding at (130,90) passes (30,-10), the total offset since
        // the press.
        Vector2 diffPos = (Vector2)Input.mousePosition - firstTouchPos;
        _mover.Translate(diffPos);
    }
}
