/*
 * Base for backpack UI animations. It holds the panel's RectTransform, start and end y positions
 * and show callbacks, and leaves the actual coroutine to Appear_C in subclasses.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ui.inventory.ani
{
    public abstract class VisualBackPackAniBase : IBackPackUiAni, IDisposable
    {
        protected bool inAni;

        protected bool shown;

        protected Action<bool> onStartShow;
        protected Action<bool> onDoneShowing;

        protected RectTransform rtf;

        protected float yPosStart;
        protected float yPosEnd;

        protected Action<bool> onStartShowing;


        public abstract IEnumerator Appear_C(bool isShown = true);

        public VisualBackPackAniBase(
             Action<bool> onStartShow,
             RectTransform rtf,
             float yPosStart,
             float yPosEnd,
             Action<bool> onDoneShowing)
        {
            this.onStartShow = onStartShow;
            this.rtf = rtf;

            this.yPosStart = yPosStart;
            this.yPosEnd = yPosEnd;

            this.onDoneShowing = onDoneShowing;
        }

        public IEnumerator Toggle_C()
        {
            // Builds the enumerator for the opposite of shown; the caller has to run it, for
            // example as a coroutine.
            return Appear_C(!shown);
        }

        /// <summary>
        /// Clears the callbacks, then lets OnDispose do subclass cleanup; by default OnDispose also
        /// clears onStartShowing.
        /// </summary>
        public void Dispose()
        {
            onStartShow = null;
            onDoneShowing = null;
            OnDispose();
        }

        protected virtual void OnDispose()
        {
            onStartShow = null;
            onDoneShowing = null;
            onStartShowing = null;
        }
    }
}
