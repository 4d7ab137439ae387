/*
 * Opens and closes a panel by animating its height between two values, one step per frame. It also
 * flips an indicator and changes the canvas sort order, so the panel draws above other canvases
 * while it is shown. The start and done callbacks wrap the whole animation.
 */
using System;
using System.Collections;
using ui.inventory.ani;
using UnityEngine;
using Utilities;

namespace ui.crafting.ani
{
    public class CraftMachineCatAni : VisualBackPackAniBase
    {
        private readonly RectTransform _ledTf;
        private readonly Canvas _catCnv;
        private readonly Canvas _catCnvFrame;

        public CraftMachineCatAni(Action<bool> onStartShowing, RectTransform rtf, RectTransform ledTf, float yPosStart, float yPosEnd, Action<bool> onDoneShowing) 
            : base(onStartShowing, rtf, yPosStart, yPosEnd, onDoneShowing)
        {
            _ledTf = ledTf;
            _catCnv = rtf.GetComponent<Canvas>();
            _catCnvFrame = _catCnv.transform.FindComponentChild<Canvas>("GenericFrame_ScrollView");
        }

        public override IEnumerator Appear_C(bool isShown = true)
        {
            onStartShow?.Invoke(isShown);

            var value = 0f;
            // A step of 0.1 per frame makes the animation last 10 frames.
            var speed = 0.1f;

            // A negative Y scale turns the indicator upside down while the panel is shown.
            _ledTf.localScale = new Vector3(1, isShown ? -1 : 1, 1);

            Debug.Log("Cat CNV: " + _catCnv.name);
            if (isShown)
            {
                // The panel and its inner frame canvas get raised sort orders while shown, and
                // both drop back to 5 when the panel hides.
                _catCnv.sortingOrder = 589;
                _catCnvFrame.sortingOrder = 651;
            } else {
                _catCnv.sortingOrder = 5;
                _catCnvFrame.sortingOrder = 5;
            }
            
            while (value < 1)
            {
                value = Mathf.Clamp01(value + speed);

                // The height goes from yPosStart to yPosEnd when showing, and back from yPosEnd to
                // yPosStart when hiding. The width is kept.
                rtf.sizeDelta = 
                    new Vector2(rtf.sizeDelta.x, 
                        Mathf.Lerp(yPosStart, yPosEnd, 
                            isShown ? value : 1f - value));
                yield return null;
            }

            if (!isShown)
            {
                _catCnv.sortingOrder = 5;
            }
            
            onDoneShowing?.Invoke(isShown);
        }

        protected override void OnDispose()
        {
        }
    }
}
