/*
 * Draws a power gauge. A fill mask is sized by the amount ratio, and the target images and the
 * gradient amount text are recolored to one hue that rises with that ratio. An off image shows
 * while switched off. SetValues redraws at once; Switch also subscribes to Ticker for a quarter
 * second and redraws with the stored values on each tick until that window ends.
 */
using core.scene;
using Cysharp.Threading.Tasks;
using TMPro;
using ui.gameInterface.tools;
using Utilities;
using Utilities.tools;
using Utility.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace ui.gameInterface.powSwitch
{
    public class DebugPowerSwitch : IPowerSwitchLogic
    {
        private bool _switchState;

        private (int, int) _amts;

        #region Debug

        private readonly Image fill;

        private Transform _tf;

        #endregion

        private ImageHueSetter _imgHueSet;

        private float _deltaT = 0.25f;

        private float _endTime;

        private readonly TMP_Text _powAmtTxt;

        private (float, float) _txtTopSv;
        private (float, float) _txtBotSv;

        public DebugPowerSwitch(Transform tf, Image[] targetImages)
        {
            _tf = tf;
            fill = _tf.FindComponentChild<Image>("FillMask");

            _imgHueSet = new ImageHueSetter(targetImages);

            _powAmtTxt = _tf.FindComponentChild<TMP_Text>("PowerAmountText");

            _offImg = Ext.FindTransform(_tf, "OffImg1").gameObject;

            GetTxtColors();
        }

        /// <summary>
        /// Keeps the saturation and value of the text gradient's top and bottom colors so
        /// DisplayView can change only their hue.
        /// </summary>
        private void GetTxtColors()
        {
            var c = _powAmtTxt.colorGradient;
            float s, v;
            Color.RGBToHSV(c.topLeft, out _, out s, out v);

            Color.RGBToHSV(c.bottomLeft, out _, out var s1, out var v1);


            _txtTopSv = (s, v);
            _txtBotSv = (s1, v1);
        }

        public void Switch()
        {
            _endTime = Time.time + _deltaT;

            Ticker.OnTick += UpdFill;
        }

        public void SetValues((int, int) amts, bool currState, string customText = "")
        {
            _switchState = currState;
            _amts = amts;


            // Without custom text it reads current/max while on and 0/max while off; (30, 100) off
            // gives 0/100, though the fill below still uses 30.
            _powAmtTxt.text = customText.IsNullOrEmpty() ? $"{(currState ? amts.Item1 : 0)}/{amts.Item2}" : customText;

            _offImg.SetActive(!currState);

            DisplayView(amts, currState, 1);
        }

        private void UpdFill()
        {
            UpdateFill(_amts, _switchState);
        }

        public void UpdateFill((int, int) amts, bool state)
        {
            // t climbs from 0 at Switch to 1 at _endTime; 0.1 s into the 0.25 s window gives 1 -
            // 0.15/0.25 = 0.4.
            float t = 1 - Mathf.Clamp01((_endTime - Time.time) / _deltaT);
            DisplayView(amts, state, t);

            if (Time.time > _endTime)
                Ticker.OnTick -= UpdFill;
        }

        readonly GameObject _offImg;

        private void DisplayView((int, int) amts, bool state, float value)
        {
            // Float ratio of current to max; the hue lerps from 0.033 to 0.275, so half fill gives
            // about 0.154.
            float val = (float)amts.Item1 / amts.Item2;
            fill.fillAmount = val;
            var finalHue = Mathf.Lerp(0.033f, 0.275f, val);

            _imgHueSet.SetImageHue(finalHue);

            var t = Color.HSVToRGB(finalHue, _txtTopSv.Item1, _txtTopSv.Item2);
            var b = Color.HSVToRGB(finalHue, _txtBotSv.Item1, _txtBotSv.Item2);

            var newGradient = new VertexGradient(t, t, b, b);

            _powAmtTxt.colorGradient = newGradient;
        }
    }
}
