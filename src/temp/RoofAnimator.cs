/*
 * Shows and hides a roof by sliding it 10 units up and down while fading the alpha of its
 * renderers' colour. Each call cancels the previous animation token and starts a new timed
 * animation. The animation drives LayRoof or RemoveRoof with a progress value t.
 */
using System.Threading;
using UnityEngine;
using Utility.Tools;
using Utility.Tools.Easing;
using Utilities;

namespace temp
{
    public class RoofAnimator : MonoBehaviour
    {
        /// <summary>
        /// The colour is written through a property block, so the materials shared by the renderers
        /// are not changed.
        /// </summary>
        private static readonly int MainColor = Shader.PropertyToID("_Color");

        private Transform _tf;
        private Vector3 _defaultPos;
        /// <summary>
        /// The distance the roof moves while hidden.
        /// </summary>
        private Vector3 _offset = new Vector3(0, 10, 0);

        [SerializeField] private Renderer[] _roofRender;

        private const float ANI_TIME = 0.5f;
        
        private MaterialPropertyBlock _mpb;
        private CancellationTokenSource _cToken;
        private bool _disposed;
        private bool _isAnimated;

        private void Awake()
        {
            _tf = transform;
            _defaultPos = _tf.position;
            _mpb = new MaterialPropertyBlock();
            _cToken = new CancellationTokenSource();
        }

        public void DisableRoof()
        {
            if (_disposed) return;
            if (_isAnimated) return;
            // Cancelling the old token before making a new one stops any animation that is still
            // running on the previous token.
            _cToken?.Cancel();
            _cToken = new CancellationTokenSource();
            
            _isAnimated = true;
            // The busy flag is set here and cleared only by the completion callback, so further
            // calls are ignored until this animation ends.
            AniTool.AnimateAsync(ANI_TIME, RemoveRoof, 
                _cToken.Token, () => _isAnimated = false);
        }
        public void EnableRoof()
        {
            if (_disposed) return;
            if (_isAnimated) return;
            _cToken?.Cancel();
            _cToken = new CancellationTokenSource();
            
            AniTool.AnimateAsync(ANI_TIME, LayRoof, 
                _cToken.Token,  () => _isAnimated = false);
        }

        private void LayRoof(float t)
        {
            // At t = 0 the roof is transparent and 10 units above its rest position. At t = 1 it
            // is opaque and back at rest.
            _mpb.SetColor(MainColor, Color.white.A(t));
            _tf.position = Vector3.Lerp(_defaultPos + _offset, _defaultPos, 
                t.Ease(EasingType.EaseInSine));
            foreach (var r in _roofRender)
                r.SetPropertyBlock(_mpb);
        }

        private void RemoveRoof(float t)
        {
            // The reverse of LayRoof: at t = 1 the roof is fully faded out and raised by the
            // offset.
            _mpb.SetColor(MainColor, Color.white.A(1f - t));
            _tf.position = Vector3.Lerp(_defaultPos, _defaultPos + _offset, 
                t.Ease(EasingType.EaseInSine));
            foreach (var r in _roofRender)
                r.SetPropertyBlock(_mpb);
        }

        private void OnDestroy()
        {
            // Cancelling here stops a pending animation from touching the destroyed object. The
            // disposed flag makes any later calls return early.
            _cToken.Cancel();
            _cToken = null;
            _disposed = true;
        }
    }
}
