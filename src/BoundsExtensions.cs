/*
 * Projects a world Bounds to the screen-space Rect that encloses it, using the four corners of its
 * horizontal cross-section at the centre height. The box's height is left out, so the Rect covers
 * its footprint only.
 */
using UnityEngine;

public static class BoundsExtensions
{
    public static Rect ToScreenRect(this Bounds bounds, Camera cam)
    {
        Vector3 cen = bounds.center;
        Vector3 ext = bounds.extents;
        Vector2[] extentPoints =
        {
            cam.WorldToScreenPoint(new Vector3(cen.x-ext.x, cen.y, cen.z-ext.z)),
            cam.WorldToScreenPoint(new Vector3(cen.x+ext.x, cen.y, cen.z-ext.z)),
            cam.WorldToScreenPoint(new Vector3(cen.x-ext.x, cen.y, cen.z+ext.z)),
            cam.WorldToScreenPoint(new Vector3(cen.x+ext.x, cen.y, cen.z+ext.z)),
            };


        Vector2 min = extentPoints[0];
        Vector2 max = extentPoints[0];

        foreach (Vector2 v in extentPoints)
        {
            min = Vector2.Min(min, v);
            max = Vector2.Max(max, v);
        }

        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }
}
