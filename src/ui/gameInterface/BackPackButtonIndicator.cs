/*
 * Shows how full a backpack is on a toggle button: the button's color slides between two hues and
 * up to four grid images light up as the fill grows. The shared base finds the Toggle in Awake,
 * then PostInit collects the grid images and draws an empty state. SetBackPack binds a backpack,
 * draws its current fill, subscribes FillDisplay to fill changes and wires the toggle to open the
 * backpack; OnDestroy drops that fill subscription.
 */
using System;
using logic;
using TMPro;
using ui.gameInterface.inventory;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using UnityEngine.Events;
using Utilities;
using Utilities.tools;
using CanvasGroup = UnityEngine.CanvasGroup;
using Component = UnityEngine.Component;

namespace ui.gameInterface
{
    /// <summary>
    /// Отвечает за отображение индикатора
    /// заполненности рюкзака
    /// </summary>
    public class BackPackButtonIndicator : ButtonWithOuterToggle
    {
        #region Show Action

        [SerializeField]
        private bool debug;

        [Range(0, 1)]
        [SerializeField]
        private float debugFill = 0f;

        #endregion
        
        /// <summary>
        /// Hues for empty and full fill; FillDisplay lerps between them by the fill fraction, while
        /// saturation and value stay fixed by the field below.
        /// </summary>
        [Space(20)]
        [SerializeField]
        float emptyHue = .36f, fullHue;

        float _cSaturation = .67f, _cValue = .88f;

        private Transform _indiGrid;

        private Transform _tf;

        private VirtualBackpackBase _vbp;

        Image[] _indGridImages = new Image[4];

        /// <summary>
        /// Expects fill in 0..1 and the grid images found by PostInit. Image i lights when
        /// round(fill*4-1) &gt;= i, so 0.5 lights images 0 and 1. The first image also lights for
        /// any positive fill: 0.1 gives round(-0.6) = -1, yet image 0 shows. All four light once
        /// fill is about 1.
        /// </summary>
        private void FillDisplay(float fill)
        {
            Debug.Log("Back Pack filled " + Ext.Col("FillDisplay", ClrUtil.Method));
            
            // Display
            btn.image.color = Color.HSVToRGB(
                Mathf.Lerp(emptyHue, fullHue, fill), 
                _cSaturation, 
                _cValue
                );

            // Индикатор
            foreach (var image in _indGridImages)
                image.enabled = false;

            for (int i = 0; i < _indGridImages.Length; i++)
            {
                _indGridImages[i].enabled = 
                    Mathf.RoundToInt(fill*4-1) >= i ||
                    (i==0 && fill>0)||
                    fill.Approx(1);
            }
        }
        
        public void SetBackPack(
            VirtualBackpackBase vbp,
            PlayerBackpack backpack
            , Action<bool> onBackPackToggle, Action<bool> hideOther)
        {
            Debug.Log("Back Pack filled " + Ext.Col(nameof(SetBackPack), ClrUtil.Method) + 
                      ", onClick: " + backpack.IsNull() + ", btn: "+btn.IsNull());
            
            _vbp = vbp;

            FillDisplay(_vbp.CurrentFill());

            // Subscribes FillDisplay for later fill changes; OnDestroy passes false with the same
            // method to undo it.
            _vbp.events.OnFillSub(FillDisplay, true);

            btn.onValueChanged.AddListener(backpack.Appear);
            btn.onValueChanged.AddListener(b=>{
                onBackPackToggle?.Invoke(b);
            });

            // When the backpack reports shown or hidden, the toggle is set without notifying, so
            // its listeners, including backpack.Appear, don't fire again; hideOther then gets the
            // same flag.
            backpack.OnShown += new Action<bool>(btn.SetIsOnWithoutNotify) + hideOther;
        }

        private void OnDestroy()
        {
            _vbp?.events.OnFillSub(FillDisplay, false);
        }

        protected override void PostInit()
        {
            for (int i = 0; i < _indGridImages.Length; i++)
            {
                // Grid images are children named F_1 to F_4, one for each slot of the four-element
                // array.
                _indGridImages[i] = tf.FindComponentChild<Image>($"F_{i + 1}");
            }

            btn.onValueChanged.AddListener(b =>
            {
                Debug.Log(b.ColBool() + " CLICK!!!");
            });


            FillDisplay(0);
        }
    }




    /// <summary>
    /// Базовый класс для кнопок, которые откртывают
    /// окна (UI).
    /// </summary>
    public abstract class ButtonWithOuterToggle : MonoBehaviour
    {
        [SerializeField]
        protected CanvasGroup toggleCg;
        
        protected Toggle btn;

        protected bool _inited;

        protected Transform tf;

        /// <summary>
        /// Init runs before PostInit so subclasses can already use btn and tf there.
        /// </summary>
        private void Awake()
        {
            Init();
            PostInit();
        }

        private void Init()
        {
            if (_inited)
                return;
            
            _inited = true;

            tf = transform;

            btn = GetComponentInChildren<Toggle>();
        }

        protected abstract void PostInit();

        public virtual void ForceUntoggle()
        {
        }

        protected Action<bool> OnShownReaction(Action<bool> onToggle)
        {
            return onToggle;
        }
    }
}
