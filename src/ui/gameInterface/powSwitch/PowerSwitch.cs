/*
 * Inspector-placed power switch button. It hands drawing to a DebugPowerSwitch and forwards clicks
 * to an owner handler set through SetHandler, while SetValues pushes in the current amounts and
 * on/off state from outside.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace ui.gameInterface.powSwitch
{
    public class PowerSwitch : MonoBehaviour
    {
        private Transform _tf;

        #region Debug

        [SerializeField]
        private Color debugColor1, debugColor2;

        [SerializeField]
        private Image[] targetImages;

        #endregion

        TMP_Text _powAmtTxt;

        private Button _btn;

        private IPowerSwitchLogic _switchLogic;

        private bool _debugSwitch;


        private Action<bool> _switchMachine;


        private bool _switchState;

        private (int, int) _amts;

        [Range(0, 100)]
        [SerializeField]
        private int _currentValue;

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            // _tf doubles as the initialized flag, so Awake and SetValues can both call Init in
            // either order.
            if (_tf)
                return;

            _tf = transform;

            _switchLogic = new DebugPowerSwitch(_tf, targetImages);

            _powAmtTxt = _tf.FindComponentChild<TMP_Text>("PowerAmountText");

            _btn = GetComponent<Button>();
            _btn.onClick.AddListener(ToggleSwitch);
        }

        private void OnValidate()
        {
            // In play mode, inspector edits to _currentValue redraw the gauge as that value out of
            // 100, switched on.
            if (Application.isPlaying)
                _switchLogic?.SetValues((_currentValue, 100), true);
        }

        [ContextMenu("Toggle Switch")]
        void ToggleSwitch()
        {
            if (_amts.Item1 == 0) return;
            
            _debugSwitch = !_debugSwitch;

            // _switchState changes only through SetValues, so the handler gets the opposite of the
            // last state pushed in, not of earlier clicks.
            _switchMachine?.Invoke(!_switchState);

            _switchLogic.Switch();
        }

        public void SetValues((int, int) amts, bool isOn)
        {
            Init();

            _amts = amts;
            _switchState = isOn;
            _switchLogic.SetValues(amts, isOn);
        }

        [ContextMenu("Print Colors")]
        public void ColorHSV()
        {
            Color.RGBToHSV(debugColor1, out var h1, out var s1, out var v1);

            Color.RGBToHSV(debugColor2, out var h2, out var s2, out var v2);
        }

        public void SetHandler(Action<bool> switchMachine)
        {
            _switchMachine = switchMachine;
            // Appending SwitchAni redraws the gauge with the requested state right after the
            // owner's handler runs.
            _switchMachine += SwitchAni;
        }

        private void SwitchAni(bool isOn)
        {
            _switchLogic.SetValues(_amts, isOn);
        }
    }
}
