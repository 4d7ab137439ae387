/*
 * Coroutine that slides a panel vertically between two y positions, eased by Util.SineMove. One
 * coroutine serves both directions: isShown true moves from yPosStart to yPosEnd, and false moves
 * back. Each pass tracks its state in shown and inAni and reports start and end through the two
 * callbacks.
 */
using System.Collections;
using UnityEngine;
using Utilities;

namespace ui.inventory.ani {
    public class VisualBackPackAni : VisualBackPackAniBase {
        public VisualBackPackAni(System.Action<bool> onStartShow, RectTransform rtf, float yPosStart, float yPosEnd, System.Action<bool> onShowingDone) : base(onStartShow, rtf, yPosStart, yPosEnd, onShowingDone) { }
        
        
        public override IEnumerator Appear_C(bool isShown = true) {
            // Does nothing if the panel is already in the requested state or another slide is
            // running. The running slide is not cut short.
            if (shown == isShown || inAni) yield break;

            onStartShow?.Invoke(isShown);
            inAni = true;
            var value = 0f;
            const float speed = .05f;

            while(value < 1f) {

                // Clamp01 caps progress at 1, so the loop ends exactly on the target position.
                value = Mathf.Clamp01(value + Util.SineMove(speed, speed * 5, value));

                // Only y is driven, and x becomes 0 every frame. With yPosStart 410 and yPosEnd 0,
                // progress 0.25 places a showing panel at y 307.5.
                rtf.anchoredPosition = Vector2.up * Mathf.Lerp(yPosStart, yPosEnd, isShown ? value : 1f - value);
                yield return null;
            }
            
            inAni = false;
            shown = isShown;
            onDoneShowing?.Invoke(isShown);
        }

        protected override void OnDispose() {}
    }
}
