/*
 * Screen-edge marker for a point of interest. Each frame it clamps the target's screen position
 * into a margin box, turns the arrow toward where the target lies, and, if enabled, fades itself
 * out while the target is comfortably on screen. The fade goes through reactive values: the hide
 * logic writes _tgtAlpha and reads _watcher, and _mapAlpha copies changes of _watcher into the
 * canvas alpha.
 */
using UnityEngine;
using core.smoother;
using core.x.prop;
using Utilities;
using general.managers;

namespace ui.trackers {
    public class PoiPinPoint : UiTransformTracker {
        
        private float ScreenW = Screen.width;
        private AVar<float> _watcher = new AVar<float>(0);
        [SerializeField] private Vector3 worldOffset;
        [SerializeField] private Vector2 screenOffset;
        [SerializeField] private Vector2 boxSize;
        private RectTransform _arrow;
        [SerializeField] private bool hideIfObjOnScreen;
        private AVar<float> _tgtAlpha = new AVar<float>(0);
        [SerializeField] float debugA;
        private SmootherF _smoother;
        private ASink<float> _mapAlpha;


        protected override void ClassInit() {
            _cg.Enable(true);
            // The marker only displays. It neither blocks nor receives clicks.
            _cg.blocksRaycasts = _cg.interactable = false;

            _arrow = rtf.FindComponentChild<RectTransform>("Pointer_Arrow");
            _smoother = new SmootherF(_tgtAlpha, _watcher, 1);
            _mapAlpha = _watcher.MapAction(v => { _cg.alpha = v; });
        }

        protected override void PostAddChildRoutine() {
        }

        protected override Vector2 TrackTarget() => KnobCenterTrack();
        
        private Vector2 KnobCenterTrack() {
            // Without a target, the marker is placed at (-5, -5).
            if (target == null) return Vector3.one * -5f;
            
            var t = target.position;
            var myPos = (Vector2) cam.WorldToScreenPoint(t) + screenOffset;

            // Removing the offset again gives the raw projected point.
            var awayFromBorders = myPos - screenOffset;

            var borderPos = new Vector2(
                Mathf.Clamp(myPos.x, boxSize.x, UiManager.ScreenW - boxSize.x),
                Mathf.Clamp(myPos.y, boxSize.y, UiManager.ScreenH - boxSize.y)
            );

            // The vector is zero while the target lies inside the margin box. Otherwise it points
            // from the clamped position toward the target.
            Vector2 vec = awayFromBorders - borderPos;
            float a = Vector2.SignedAngle(new Vector2(-vec.x, vec.y), Vector2.right) + debugA;
            _arrow.localEulerAngles = new Vector3(0,0,a);

            var r = a * (Mathf.PI / 180);
            // The margin shrinks to half the box along the axis the arrow does not point at. With
            // a box of (100, 60), an angle of 0 gives margins of 50 and 60, and an angle of 90
            // gives 100 and 30.
            var clampX = boxSize.x * Mathf.Lerp(0.5f, 1f, Mathf.Abs(Mathf.Sin(r)));
            var clampY = boxSize.y * Mathf.Lerp(0.5f, 1f, Mathf.Abs(Mathf.Cos(r)));
            borderPos =  new Vector2(
                Mathf.Clamp(myPos.x, clampX, UiManager.ScreenW - clampX),
                Mathf.Clamp(myPos.y, clampY, UiManager.ScreenH - clampY)
            );

            if (hideIfObjOnScreen) {
                // A new fade target is only set once the current alpha has fully settled at 1 or
                // 0, so a fade is never reversed halfway.
                if (_watcher.Get().Approx( 1f) && ObjectOnScreen(borderPos))
                    _tgtAlpha.Set(0);

                if (_watcher.Get().Approx( 0) && !ObjectOnScreen(borderPos))
                    _tgtAlpha.Set(1);
            }

            return borderPos;
        }

        private bool ObjectOnScreen(Vector2 screenPos) {
            return 
                (screenPos.x > boxSize.x * 2 && screenPos.x < UiManager.ScreenW - boxSize.x * 2) &&
                (screenPos.y > boxSize.y * 2 && screenPos.y < UiManager.ScreenH - boxSize.y * 2);
        }

        void OnDestroy() {
            // This releases the reactive values and mappings created in ClassInit.
            _watcher.Destroy();
            _watcher = null;
            _smoother?.Destroy();
            _tgtAlpha?.Destroy();
            _mapAlpha?.Destroy();
        }

        public void DestroyPointer() {
        }
    }
}
