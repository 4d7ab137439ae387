/*
 * Pin node with four ring images whose fill follows a 0..1 value, mapped onto the range
 * 0.5..0.877.
 */
using UnityEngine.UI;
using Utilities;

namespace ui.trackers.nodes {
    public abstract class FillerPinPointNodeBase : PinPointNodeBase {
        private Image[] _fillers;
        
        protected void GetFillers() {
            _fillers = new[] {
                rtf.FindComponentChild<Image>("R_Fill_R"),
                rtf.FindComponentChild<Image>("R_Fill_L"),
                rtf.FindComponentChild<Image>("R_Fill_R_1"),
                rtf.FindComponentChild<Image>("R_Fill_L_1"),
            };
        }
        
        protected void OnFillUpd(float fill) {
            // Images are looked up on first use when GetFillers has not run yet.
            if(_fillers == null || _fillers.Length == 0) GetFillers();
            
            foreach (var f in _fillers) {
                try {
                    // Example: fill 0.5 gives 0.6885. A failure on one image is logged and the
                    // other images still update.
                    f.fillAmount = UnityEngine.Mathf.Lerp(.5f, .877f, fill);
                } catch (System.Exception ex) {
                    UnityEngine.Debug.LogError(ex);
                }
            }
        }
    }
}
