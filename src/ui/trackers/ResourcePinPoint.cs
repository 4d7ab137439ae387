/*
 * Marker for a resource node. SetNode targets the node, shows its resource icon, wires the button,
 * and subscribes to two feeds. The node's amount updates drive the ring fillers and the count
 * text. The backpack's progress events drive the progress gauge, filtered to this node. OnDestroy
 * undoes both subscriptions, so SetNode must have run first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using world.land.environment;
using TMPro;

namespace ui.trackers {
    public class ResourcePinPoint : UiTransformTracker {
        TMP_Text _amtTxt;
        Image _resIcon;
        private Image[] _fillers;
        private ResourceNodeBase _resNode;
        private Image _progFill;
        private logic.VirtualBackpackBase _backPack;

        protected override void ClassInit() {
            _amtTxt = rtf.FindComponentChild<TMP_Text>("Amt");
            _resIcon = rtf.FindComponentChild<Image>("ResIcon");
            _fillers = new []
            {
                rtf.FindComponentChild<Image>("R_Fill_R"),
                rtf.FindComponentChild<Image>("R_Fill_L"),
                rtf.FindComponentChild<Image>("R_Fill_R_1"),
                rtf.FindComponentChild<Image>("R_Fill_L_1")
            };
            _progFill = rtf.FindComponentChild<Image>("ProgGauge");
        }

        protected override void PostAddChildRoutine() {
        }

        public void SetNode(ResourceNodeBase resNode, UnityAction unityAction, logic.VirtualBackpackBase vbp) {
            _resNode = resNode;
            _backPack = vbp;
            SetTarget(_resNode.transform);
            _resIcon.sprite = general.managers.UiManager.ResIconSheet.GetIcon(_resNode.ResType());
            Show();
            // This assumes a Button exists among the children. BaseInit does not require one.
            btn.onClick.AddListener(unityAction);
            _resNode.OnMineSub(OnMineUpd, true);
            _backPack.events.OnProgSub(OnProgUpd, true);
            // This shows the current amount straight away, without waiting for the first update.
            OnMineUpd(resNode.CurrentAmount);
        }

        private void OnMineUpd(int currAmt) {
            // This is the remaining fraction of the starting amount. With 50 of 100 left, the
            // fillers get Lerp(0.5, 0.877, 0.5) = 0.6885.
            var fill = (float)currAmt / _resNode.StartAmt;
            foreach (var fr in _fillers) {
                fr.fillAmount = Mathf.Lerp(0.5f, 0.877f, fill);
                _amtTxt.text = currAmt.ToString();
            }
        }
        private void OnProgUpd(float progValue, world.land.environment.ResourceNodeBase node) {
            // Only progress on this marker's own node is shown.
            if (node != _resNode) return;
            // Full progress fills the gauge to 0.754. For example, a progress of 0.5 gives 0.377.
            _progFill.fillAmount = Mathf.Lerp(0f, 0.754f, progValue);
        }
        private void OnDestroy() {
            // These calls pass false, undoing the subscriptions that SetNode made with true.
            _resNode.OnMineSub(OnMineUpd, false);
            _backPack.events.OnProgSub(OnProgUpd, false);
        }
    }
}
