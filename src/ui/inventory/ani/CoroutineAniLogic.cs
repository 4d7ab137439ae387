using UnityEngine;

namespace ui.inventory.ani {
    /// <summary>
    /// Runs the panel animation on the shared runner, ending any running one first, so only one
    /// moves the panel at a time; an ended slide leaves the panel counted at the end the next
    /// slide starts from.
    /// </summary>
    public class CoroutineAniLogic : VisualBackPackAni, IAppearHideToggle {
        private System.Collections.IEnumerator _cor;
        public CoroutineAniLogic(System.Action<bool> onStartShow, RectTransform rtf, float yPosStart, float yPosEnd, System.Action<bool> onShowingDone) : base(onStartShow, rtf, yPosStart, yPosEnd, onShowingDone) {}

        public void Appear() {
            if (_cor != null) general.Run.End(_cor);
            if (inAni) { inAni = false; shown = false; }
            general.Run.Start(_cor = Appear_C());
        }

        public void Hide() {
            if (_cor != null) general.Run.End(_cor);
            if (inAni) { inAni = false; shown = true; }
            general.Run.Start(_cor = Appear_C(false));
        }

        public void Toggle() {
            if (_cor != null) general.Run.End(_cor);
            if (inAni) { inAni = false; shown = !shown; }
            general.Run.Start(_cor = Toggle_C());
        }

        protected override void OnDispose() {
            if (_cor != null) general.Run.End(_cor);
            
            base.OnDispose();
        }
    }
}
