/*
 * Runs a two-door airlock. The _outside flag picks which door stands open, a NavMesh obstacle
 * blocks the closed door, and the light is red outside and green inside. SwitchDoor cancels any
 * running sequence and starts one that locks, closes the open door, raises OnDressUp, waits, opens
 * the other door and unlocks. Init applies the same end state instantly, on Awake or through
 * ForceOutside. Door callbacks turn progress t from AniTool.AnimateAsync into a yaw between 0 and
 * 90 degrees.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;
using Utility.Tools;
using Utilities;


namespace world.Common
{
    public class DoorSwitch : MonoBehaviour
    {
        [SerializeField] private Transform _innerDoor;
        [SerializeField] private Transform _outerDoor;

        [SerializeField] private NavMeshObstacle _outerBlocker;
        [SerializeField] private NavMeshObstacle _innerBlocker;
        [SerializeField] private Light _airlockLight;

        [SerializeField] private Color _green = Color.green;
        [SerializeField] private Color _yellow = Color.yellow;
        [SerializeField] private Color _red = Color.red;
        [SerializeField, Space, FormerlySerializedAs("_outlide")] bool _outside = true;

        private CancellationTokenSource _source;

        public event Action<bool> OnDressUp;
        public event Action<bool> OnLockedState;

        bool _tooMuchRad = false; 

        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            if (_outside)
            {
                CloseInner(1);
                OpenOuter(1);
            }
            else
            {
                CloseOuter(1);
                OpenInner(1);
            }

            _outerBlocker.enabled = !_outside;
            _innerBlocker.enabled = _outside;
            _airlockLight.color = _outside ? _red : _green;
            OnDressUp?.Invoke(_outside);
        }

        /// <summary>
        /// _outside changes before the animation runs, and Animate is started without awaiting, so
        /// the call returns at once.
        /// </summary>
        public void SwitchDoor(bool isOutside)
        {
            _source?.Cancel();
            _source = new CancellationTokenSource();
            _outside = isOutside;
            Animate(isOutside, _source.Token);
        }

        private async UniTask Animate(bool isOutside, CancellationToken sourceToken)
        {
            OnLockedState?.Invoke(true);
            // Not awaited: the 1.5 s blink runs alongside the 0.5 s close, 0.5 s wait and 0.5 s
            // open rather than before them.
            AniTool.AnimateAsync(1.5f, LightBlink, sourceToken);

            // Both obstacles stay on while either door moves, so agents path through neither
            // doorway mid-cycle.
            _innerBlocker.enabled = true;
            _outerBlocker.enabled = true;
            await AniTool.AnimateAsync(0.5f, isOutside ? CloseInner : CloseOuter, sourceToken);

            OnDressUp?.Invoke(isOutside);
            await UniTask.WaitForSeconds(0.5f, cancellationToken: sourceToken);

            await AniTool.AnimateAsync(0.5f, isOutside ? OpenOuter : OpenInner, sourceToken);

            _outerBlocker.enabled = !isOutside;
            _innerBlocker.enabled = isOutside;
            _airlockLight.color = isOutside ? _red : _green;

            OnLockedState?.Invoke(false);
        }

        private void LightBlink(float t)
        {
            // sin(3πt) makes the darken factor 0.5, 1, 0, 1, 0.5 at t = 0, 1/6, 1/2, 5/6, 1.
            _airlockLight.color = _yellow.Darker(Mathf.Sin(3f * t * Mathf.PI) * 0.5f + 0.5f);
        }

        /// <summary>
        /// Close maps t = 0 to yaw 90 and t = 1 to yaw 0, and the Open methods do the reverse, so
        /// Init's t = 1 calls land on the final poses.
        /// </summary>
        private void CloseInner(float t)
        {
            _innerDoor.localRotation = Quaternion.Euler(0, 90 * (1 - t), 0);
        }

        private void CloseOuter(float t)
        {
            _outerDoor.localRotation = Quaternion.Euler(0, 90 * (1 - t), 0);
        }
        private void OpenInner(float t)
        {
            _innerDoor.localRotation = Quaternion.Euler(0, 90 * t, 0);
        }

        private void OpenOuter(float t)
        {
            _outerDoor.localRotation = Quaternion.Euler(0, 90 * t, 0);
        }

        public void ForceOutside(bool outside)
        {
            _outside = outside;
            Init();
        }

        public void DisableDoor(float radiation)
        {
            _tooMuchRad = radiation > 0.625f;
        }
    }
}
