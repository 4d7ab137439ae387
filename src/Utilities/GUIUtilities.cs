/*
 * Sizes and places a screen-space UI rectangle so that it covers where a world-space box appears
 * through a camera. All eight box corners are projected to screen pixels. Their smallest and
 * largest x and y give the box's on-screen extent. That extent, scaled and clamped, becomes the
 * rectangle's size, and the projected box center becomes its position. Nothing is stored between
 * calls, so it has to be called again whenever the camera or the bounds move.
 */
namespace Utilities
{
    // make image seamlessly fit in given Bounds
    // requires camera
    using UnityEngine;

    public static class GUIUtilities
    {
        /// make screen ui sprite chase a position
        /// <para>like making a nametag or chase ai agents (need to check which ones are active)</para>
        public static void imageBoundsResize(Camera cam, Bounds ptBounds, RectTransform rTransf, float minSize = 100f, float maxSize = 1000f, float scaleShift = 1f)
        {
            // some initial checks
            if (cam == null || rTransf == null)
            {
                // With no camera or no target rectangle the method returns early and changes
                // nothing.
                return;
            }

            // make screencast points
            Vector3[] worldBoundsScreenShits = new Vector3[8];
            // Each corner is the center plus or minus the extents on every axis. All eight are
            // needed because under perspective any corner can end up as the outermost point on
            // screen.
            worldBoundsScreenShits[0] = cam.WorldToScreenPoint(new Vector3(ptBounds.center.x + ptBounds.extents.x, ptBounds.center.y + ptBounds.extents.y, ptBounds.center.z + ptBounds.extents.z));
            worldBoundsScreenShits[1] = cam.WorldToScreenPoint(new Vector3(ptBounds.center.x + ptBounds.extents.x, ptBounds.center.y + ptBounds.extents.y, ptBounds.center.z - ptBounds.extents.z));
            worldBoundsScreenShits[2] = cam.WorldToScreenPoint(new Vector3(ptBounds.center.x + ptBounds.extents.x, ptBounds.center.y - ptBounds.extents.y, ptBounds.center.z + ptBounds.extents.z));
            worldBoundsScreenShits[3] = cam.WorldToScreenPoint(new Vector3(ptBounds.center.x + ptBounds.extents.x, ptBounds.center.y - ptBounds.extents.y, ptBounds.center.z - ptBounds.extents.z));
            worldBoundsScreenShits[4] = cam.WorldToScreenPoint(new Vector3(ptBounds.center.x - ptBounds.extents.x, ptBounds.center.y + ptBounds.extents.y, ptBounds.center.z + ptBounds.extents.z));
            worldBoundsScreenShits[5] = cam.WorldToScreenPoint(new Vector3(ptBounds.center.x - ptBounds.extents.x, ptBounds.center.y + ptBounds.extents.y, ptBounds.center.z - ptBounds.extents.z));
            worldBoundsScreenShits[6] = cam.WorldToScreenPoint(new Vector3(ptBounds.center.x - ptBounds.extents.x, ptBounds.center.y - ptBounds.extents.y, ptBounds.center.z + ptBounds.extents.z));
            worldBoundsScreenShits[7] = cam.WorldToScreenPoint(new Vector3(ptBounds.center.x - ptBounds.extents.x, ptBounds.center.y - ptBounds.extents.y, ptBounds.center.z - ptBounds.extents.z));

            // x and y value of ui
            float xLeftNew = Mathf.Min(worldBoundsScreenShits[0].x, worldBoundsScreenShits[1].x, worldBoundsScreenShits[2].x, worldBoundsScreenShits[3].x, worldBoundsScreenShits[4].x, worldBoundsScreenShits[5].x, worldBoundsScreenShits[6].x, worldBoundsScreenShits[7].x);
            float yDownNew = Mathf.Min(worldBoundsScreenShits[0].y, worldBoundsScreenShits[1].y, worldBoundsScreenShits[2].y, worldBoundsScreenShits[3].y, worldBoundsScreenShits[4].y, worldBoundsScreenShits[5].y, worldBoundsScreenShits[6].y, worldBoundsScreenShits[7].y);
            float xRightNew = Mathf.Max(worldBoundsScreenShits[0].x, worldBoundsScreenShits[1].x, worldBoundsScreenShits[2].x, worldBoundsScreenShits[3].x, worldBoundsScreenShits[4].x, worldBoundsScreenShits[5].x, worldBoundsScreenShits[6].x, worldBoundsScreenShits[7].x);
            float yUpNew = Mathf.Max(worldBoundsScreenShits[0].y, worldBoundsScreenShits[1].y, worldBoundsScreenShits[2].y, worldBoundsScreenShits[3].y, worldBoundsScreenShits[4].y, worldBoundsScreenShits[5].y, worldBoundsScreenShits[6].y, worldBoundsScreenShits[7].y);
            // x and y scales
            float xScaleNew = Mathf.Clamp(Mathf.Abs(xRightNew - xLeftNew) * scaleShift, minSize, maxSize);
            // Width and height are clamped separately, and the height floor is only a third of
            // minSize. For example, with the default arguments a 60 by 30 pixel projection becomes
            // 100 by about 33.3.
            float yScaleNew = Mathf.Clamp(Mathf.Abs(yUpNew - yDownNew) * scaleShift, minSize / 3, maxSize);
            // apply the proccessed shit
            rTransf.sizeDelta = new Vector2(xScaleNew, yScaleNew);
            // The projected depth is dropped when converting to Vector2, and the pixel coordinates
            // are assigned unchanged. The rectangle therefore tracks the center only when its
            // anchored position is measured in screen pixels from the bottom-left.
            rTransf.anchoredPosition = cam.WorldToScreenPoint(ptBounds.center);
        }
    }
}
