/*
 * Pin node with a circular progress gauge that subclasses fill, ignoring updates that
 * UpdateProgressPass rejects.
 */
using logic;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using world.land.environment;

namespace ui.trackers.nodes {
    public abstract class FillProgPinPointBase : FillerPinPointNodeBase {
        
        private Image _progFill;

        protected abstract bool UpdateProgressPass(InterObject resourceNodeBase);

        protected void OnProgUpd(float progValue, InterObject updatedNode) {
            if(!UpdateProgressPass(updatedNode)) return;

            (_progFill ??= rtf.FindComponentChild<Image>("ProgGauge")).fillAmount = Mathf.Lerp(0, .754f, progValue);
        }
    }
}
