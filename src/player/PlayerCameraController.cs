/*
 * Turns a camera anchor around the vertical axis between four fixed yaw angles, one 90-degree step
 * at a time. Each step runs as a coroutine that eases the angle from the current yaw to the next
 * one. It then snaps the anchor to the exact angle and reports the new angle and index through the
 * callback given at construction. _isRotating makes requests that arrive mid-turn do nothing.
 */
using System;
using System.Collections;
using UnityEngine;
using Utilities;

namespace player
{
    public class PlayerCameraController
    {
        /// <summary>
        /// This is the yaw of the current index, e.g. index 0 gives 315.
        /// </summary>
        public int orientation => orientations[currOriId];
        public int[] orientations = {315, 225, 135, 45};
        private bool _isRotating;
        private int currOriId;
        private Transform _camAnchTf;
        readonly Action<float, int> _updOrientHandler;

        public PlayerCameraController(Transform camAnchTf, Action<float, int> updOrientation)
        {
            _camAnchTf = camAnchTf;
            _updOrientHandler = updOrientation;
        }

        /// <summary>
        /// Wraps from the last index to 0, so right turns cycle 315, 225, 135, 45 and back.
        /// </summary>
        private int NextOriId()
        {
            int id = currOriId + 1;
            if (id < orientations.Length)
                return id;
            return 0;
        }

        private int PrevOriId()
        {
            int id = currOriId - 1;
            if (id >= 0)
                return id;
            return orientations.Length - 1;
        }

        /// <summary>
        /// The target index is computed when this is called, from the index as it stands then.
        /// </summary>
        public IEnumerator RotateLeft_C() => RotateSequence(nextId: PrevOriId());

        public IEnumerator RotateRight_C() => RotateSequence(nextId: NextOriId());

        private IEnumerator RotateSequence(int nextId)
        {
            if (_isRotating)
                yield break;
            
            _isRotating = true;
            
            float value = 0f;
            float speed = 0.025f;
            int startAng = orientations[currOriId];
            int endAng = orientations[nextId];

            // These two checks take the short way across the 0/360 seam. From 315 to 45 the end
            // becomes 405, and from 45 to 315 the start becomes 405, so each turn spans 90
            // degrees.
            if (startAng - endAng > 91)
                endAng += 360;
            if (endAng - startAng > 91)
                startAng += 360;
            
            while (value < 1)
            {
                var a = Util.SineMove(speed,speed*5f, value);
                value = Mathf.Clamp01(value + a);
                _camAnchTf.localEulerAngles = Vector3.up * Mathf.Lerp(a: startAng, b: endAng, t: value);
                yield return null;
            }
            
            // The index changes only after the animation ends, so a request made during a turn
            // would still target a neighbour of the old index.
            currOriId = nextId;
            _camAnchTf.localEulerAngles = Vector3.up*orientation;
            _updOrientHandler(orientation, nextId);
            _isRotating = false;
        }
    }
}
