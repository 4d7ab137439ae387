/*
 * Shows and hides by setting an Animator bool, then waits a fixed time before it reports that it
 * is done.
 */
using System;
using System.Collections;
using ui.inventory.ani;
using UnityEngine;

namespace ui.crafting.ani
{
    public class CraftMachineMainAni : VisualBackPackAniBase
    {
        private readonly Animator _animator;
        private readonly float _aniTime;
        private readonly string _aniKey;

        /// <summary>
        /// No RectTransform or positions are passed to the base, since this variant only drives the
        /// Animator.
        /// </summary>
        public CraftMachineMainAni(Action<bool> onStartShowing, Animator animator, float aniTime, string aniKey, Action<bool> onDoneShowing) : base(onStartShowing, null, 0, 0, onDoneShowing)
        {
            _animator = animator;
            _aniTime = aniTime;
            _aniKey = aniKey;
        }

        public override IEnumerator Appear_C(bool isShown = true)
        {
            onStartShow?.Invoke(isShown);
            
            _animator.SetBool(_aniKey, isShown);
            // The wait is the given duration, not the Animator's state, so aniTime has to match
            // the length of the clip.
            yield return new WaitForSeconds(_aniTime);
            
            onDoneShowing?.Invoke(isShown);
        }

        protected override void OnDispose()
        {
        }
    }
}
