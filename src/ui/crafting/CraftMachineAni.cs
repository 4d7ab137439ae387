/*
 * Groups the two animations of a crafting machine UI. One resizes the recipe catalogue between a
 * minimum and maximum size next to the LED, and the other drives the "IsOn" animator parameter.
 * Both set a shared lock at the start and clear it at the end, and Locked reports it so callers
 * can wait for an animation to end. The show-toggle flag is kept separately and only changes
 * through ToggleShow.
 */
using System;
using System.Collections;
using Crust.Player;
using UnityEngine;
using Utilities;

namespace ui.crafting
{
    public class CraftMachineAni
    {
        private readonly RectTransform _ledTf;
        private readonly RectTransform _catTf;

        private readonly Canvas _catCnv;
        
        private bool _lockAni;
            
        private readonly Transform _tf;
        private bool _showToggle;
        
        private readonly ui.inventory.ani.IBackPackUiAni _catalogueLogic;

        public bool ShowToggle => _showToggle;

        /// <summary>
        /// The catalogue's smallest and largest sizes, passed to the catalogue animation.
        /// </summary>
        private float minCatSize = 156;    
        private float maxCatSize = 645;
        
        private readonly inventory.ani.IBackPackUiAni _aniLogic;

        public CraftMachineAni(Transform tf, Action<bool> onDoneShowing)
        {
            _tf = tf;
            _ledTf = _tf.FindComponentChild<RectTransform>("UiLed");
            _catTf = _tf.FindComponentChild<RectTransform>("RecipeCatalogue");
            _catCnv = _catTf.GetComponent<Canvas>();
            _catCnv.sortingOrder = 5;

            // The catalogue animation clears the lock on completion but does not call
            // onDoneShowing.
            _catalogueLogic = new ani.CraftMachineCatAni(
                _=>  _lockAni = true, _catTf, _ledTf, minCatSize, maxCatSize, _=> _lockAni = false);
            
            _tf.GetComponent<Animator>();
            _aniLogic = new ani.CraftMachineMainAni(_=>  _lockAni = true, _tf.GetComponentInChildren<Animator>(),
                1f, $"IsOn", b =>
                {
                    _lockAni = false;
                    onDoneShowing?.Invoke(b);
                });
        }

        public IEnumerator ShowCatalogue_C(bool b) => _catalogueLogic.Appear_C(b);

        public bool Locked() => _lockAni;

        public IEnumerator ShowHideAni_C(bool b) => _aniLogic.Appear_C(b);

        /// <summary>
        /// Only flips the flag; callers start the matching animation themselves.
        /// </summary>
        public void ToggleShow() => _showToggle = !_showToggle;
    }
}
