/*
 * Drag and pinch-zoom for a UI panel standing in for the scene, with a camera that follows the
 * panel. Start sizes the panel to the on-screen extent of the scene colliders. Drag and zoom calls
 * from input arrive between Start/End pairs. Each LateUpdate springs overshoot back, carries
 * momentum once the drag ends, and nudges the camera toward the scene's centre. The dragging and
 * zooming flags, the shared velocity and the bounds refreshed by AdjustBounds tie these paths
 * together.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraMover : MonoBehaviour
{
    public Camera cam;

    [SerializeField]
    private CanvasScaler canvas;

    [SerializeField]
    private RectTransform viewRect;

    [SerializeField]
    private Transform gameObjectsBounds;

    [SerializeField]
    private RectTransform panelForRect;

    /// <summary>
    /// Used as the lower clamp bound on orthographic size, while minZoom is the upper bound.
    /// </summary>
    public float maxZoom = 100f;

    public float minZoom = 250f;

    /// <summary>
    /// Fraction of scroll velocity kept per second. At 0.135, a 60 fps frame keeps about 0.967 of
    /// it.
    /// </summary>
    public float decelerationRate = 135f / 1000f;

    /// <summary>
    /// SmoothDamp time in seconds when the panel springs back from past an edge.
    /// </summary>
    public float elasticity = 0.1f;

    public float overStretch = 0.5f;

    public float zoomOverStretch = 0.6f;

    private Bounds bounds;
    /// <summary>
    /// Camera-to-scene-centre distance. MoveCam samples its view ray at this depth.
    /// </summary>
    private float distance;
    /// <summary>
    /// Camera step carried between frames, damped after each move.
    /// </summary>
    private Vector2 camVelocity;
    /// <summary>
    /// Panel velocity in anchored units per second.
    /// </summary>
    private Vector2 velocity;
    private bool dragging, zooming;
    private Vector2 prevPos;

    private Bounds viewBounds;
    private Bounds contentBounds;

    private Vector2 pointerStartCursor;
    private Vector2 contentStartPos;

    /// <summary>
    /// Reused buffer so GetBounds allocates nothing per frame.
    /// </summary>
    private Vector3[] corners = new Vector3[4];

    private void Start()
    {
        // Starts from the first collider's box, so the world origin is not taken in.
        var colliders = gameObjectsBounds.GetComponentsInChildren<Collider>();
        bounds = colliders.Length > 0 ? colliders[0].bounds : new Bounds();
        foreach (var c in colliders)
        {
            bounds.Encapsulate(c.bounds);
        }

        AdjustPanelPos();

        distance = Vector3.Distance(cam.transform.position, bounds.center);
    }

    private void AdjustPanelPos()
    {
        var r = bounds.ToScreenRect(cam);
        // Converts screen pixels to canvas reference units. With a 1080-wide reference on a
        // 2160-wide screen, a 400-pixel rect becomes 200 units.
        var scale = new Vector2(canvas.referenceResolution.x / Screen.width, canvas.referenceResolution.y / Screen.height);
        var s = r.size;
        s.Scale(scale);
        panelForRect.sizeDelta = s;
    }

    /// <summary>
    /// Requires StartTranslate first: delta is measured from the drag start and applied from
    /// contentStartPos at double strength.
    /// </summary>
    public void Translate(Vector2 delta)
    {
        AdjustBounds();

        Vector2 offset;
        Vector2 position = contentStartPos + (delta * 2f);
        Vector2 currentPosition = panelForRect.anchoredPosition;
        // CalculateOffset shifts the content bounds by this amount to test where the panel would
        // land.
        var recOffset = position - currentPosition;

        // Offset to get content into place in the view.
        offset = CalculateOffset(recOffset);
        // Calculate the position after the offset has been applied.
        position += offset;

        if (offset.x != 0)
            position.x -= RubberDelta(offset.x, viewBounds.size.x, overStretch);
        if (offset.y != 0)
            position.y -= RubberDelta(offset.y, viewBounds.size.y, overStretch);

        panelForRect.anchoredPosition = position;
        AdjustBounds();
    }

    private float RubberDelta(float overStretching, float viewSize, float overStretch)
    {
        // Grows with overshoot but never reaches viewSize, and keeps the overshoot's sign.
        return (float)(1d - (1d / ((Mathf.Abs(overStretching) * overStretch / viewSize) + 1d))) * viewSize * Mathf.Sign(overStretching);
    }

    public void StartTranslate()
    {
        dragging = true;
        contentStartPos = panelForRect.anchoredPosition;
        velocity = Vector2.zero;
    }

    public void EndTranslate()
    {
        dragging = false;
    }

    public void StartZoom()
    {
        zooming = true;
    }

    public void EndZoom()
    {
        zooming = false;
    }

    public void Zoom(float delta)
    {
        // Zoom is relative: 240 with delta 0.1 gives 264.
        var size = cam.orthographicSize * (1f + delta);
        var clampedSize = Mathf.Clamp(size, maxZoom, minZoom);
        // Non-zero only when size lies outside [maxZoom, minZoom].
        var overStretching = clampedSize - size;

        if(Mathf.Abs(overStretching) > 0.1f)
            size = clampedSize - RubberDelta(overStretching, clampedSize, zoomOverStretch);
        cam.orthographicSize = size;
        AdjustPanelPos();
    }

    public void MoveCam(bool x = true, bool y = true)
    {
        var targetPos = bounds.center;
        var canvasPos = panelForRect.position;
        var centerRay = cam.ScreenPointToRay(canvasPos);
        var centerPoint = centerRay.GetPoint(distance);

        var diff = targetPos - centerPoint;
        diff = cam.transform.InverseTransformDirection(diff);
        diff.z = 0;
        if (!x)
            diff.x = 0;
        if (!y)
            diff.y = 0;

        // Velocity accumulates a tenth of the remaining offset each frame. It is kept rather than
        // cleared when the offset is already tiny.
        camVelocity += new Vector2(diff.x, diff.y) / 10f;
        if (diff.magnitude < 0.1f)
            return;

        if (camVelocity.magnitude < 0.05f)
        {
            camVelocity = Vector2.zero;
            return;
        }

        cam.transform.localPosition += new Vector3(camVelocity.x, camVelocity.y);

        // Keeps 6% of the step, so motion dies within a few frames unless the offset persists.
        camVelocity *= 0.06f;
    }

    private void LateUpdate()
    {
        UpdateScrollRect();
    }

    private void UpdateScrollRect()
    {
        AdjustBounds();

        // A zero delta gives how far the content currently sits inside the view's edges.
        Vector2 offset = CalculateOffset(Vector2.zero);
        float deltaTime = Time.unscaledDeltaTime;

        if (!zooming)
        {
            if (cam.orthographicSize < maxZoom || cam.orthographicSize > minZoom)
            {
                var orth = Mathf.Clamp(cam.orthographicSize, maxZoom, minZoom);
                // Eases 10% of the way per frame, so 270 with a 250 limit becomes 268.
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, orth, 0.1f);
                AdjustPanelPos();
            }
        }

        if (!dragging)
        {
            if (offset != Vector2.zero || velocity != Vector2.zero)
            {
                // Raising the per-second rate to deltaTime gives the same decay per second at any
                // frame rate.
                float decelerationRate = Mathf.Pow(this.decelerationRate, deltaTime);

                var posX = panelForRect.anchoredPosition.x;
                var posY = panelForRect.anchoredPosition.y;
                if (offset.x != 0)
                {
                    posX = Mathf.SmoothDamp(
                        posX, posX + offset.x, ref velocity.x, elasticity, float.PositiveInfinity, deltaTime);
                    // Speeds under one unit per second are zeroed so motion stops instead of
                    // creeping.
                    if (Mathf.Abs(velocity.x) < 1f)
                    {
                        velocity.x = 0;
                    }
                }
                else
                {
                    velocity.x *= decelerationRate;
                    if (Mathf.Abs(velocity.x) < 1f)
                    {
                        velocity.x = 0;
                    }

                    posX += velocity.x * deltaTime;
                }

                if (offset.y != 0)
                {
                    posY = Mathf.SmoothDamp(
                     posY, posY + offset.y, ref velocity.y, elasticity, float.PositiveInfinity, deltaTime);
                    if (Mathf.Abs(velocity.y) < 1f)
                    {
                        velocity.y = 0;
                    }
                }
                else
                {
                    velocity.y *= decelerationRate;
                    if (Mathf.Abs(velocity.y) < 1f)
                    {
                        velocity.y = 0;
                    }

                    posY += velocity.y * deltaTime;
                }

                panelForRect.anchoredPosition = new Vector2(posX, posY);
                AdjustBounds();
            }
        }

        if (dragging)
        {
            // While dragging, velocity is estimated from movement since last frame and smoothed.
            // On release this becomes the starting momentum.
            Vector2 newVelocity = (panelForRect.anchoredPosition - prevPos) / deltaTime;
            velocity = Vector2.Lerp(velocity, newVelocity, deltaTime * 10f);
        }

        MoveCam();

        // Stored last so the next frame's estimate spans exactly one frame.
        prevPos = panelForRect.anchoredPosition;
    }

    private Bounds GetBounds()
    {
        // The panel's corners are mapped into viewRect's local space, and the enclosing box is
        // built from their min and max.
        panelForRect.GetWorldCorners(corners);
        var viewWorldToLocalMatrix = viewRect.worldToLocalMatrix;
        var vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        var vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        for (int j = 0; j < 4; ++j)
        {
            var v = viewWorldToLocalMatrix.MultiplyPoint3x4(corners[j]);
            vMin = Vector3.Min(v, vMin);
            vMax = Vector3.Max(v, vMax);
        }
        var bounds = new Bounds(vMin, Vector3.zero);
        bounds.Encapsulate(vMax);
        return bounds;
    }

    private void AdjustBounds()
    {
        viewBounds = new Bounds(viewRect.rect.center, viewRect.rect.size);
        contentBounds = GetBounds();
        Vector3 contentSize = contentBounds.size;
        Vector3 contentPos = contentBounds.center;
        var pivot = panelForRect.pivot;

        // Content smaller than the view is widened to the view's size on that axis. Its centre
        // shifts by pivot, so CalculateOffset pins it by pivot. Take pivot x 0, 600-wide content
        // and an 800-wide view: the centre moves right by 100, the box starts at the content's
        // left edge, and the content is held flush left.
        var excess = viewBounds.size - contentBounds.size;
        if (excess.x > 0)
        {
            contentPos.x -= excess.x * (pivot.x - 0.5f);
            contentSize.x = viewBounds.size.x;
        }
        if (excess.y > 0)
        {
            contentPos.y -= excess.y * (pivot.y - 0.5f);
            contentSize.y = viewBounds.size.y;
        }

        contentBounds.center = contentPos;
        contentBounds.size = contentSize;
    }

    private Vector2 CalculateOffset(Vector2 delta)
    {
        Vector2 offset = Vector2.zero;

        Vector2 min = contentBounds.min;
        Vector2 max = contentBounds.max;

        min.x += delta.x;
        min.y += delta.y;
        max.x += delta.x;
        max.y += delta.y;

        // Because AdjustBounds makes content at least as large as the view, at most one branch per
        // axis can apply. A content min of -380 against a view min of -400 gives -20.
        if (min.x > viewBounds.min.x)
            offset.x = viewBounds.min.x - min.x;
        else if (max.x < viewBounds.max.x)
            offset.x = viewBounds.max.x - max.x;

        if (max.y < viewBounds.max.y)
            offset.y = viewBounds.max.y - max.y;
        else if (min.y > viewBounds.min.y)
            offset.y = viewBounds.min.y - min.y;

        return offset;
    }

    public void ResetVelocity()
    {
        AdjustPanelPos();
        velocity = Vector2.zero;
        camVelocity = Vector2.zero;
        // Re-measures so MoveCam aims at the current camera depth.
        distance = Vector3.Distance(cam.transform.position, bounds.center);
    }
}
