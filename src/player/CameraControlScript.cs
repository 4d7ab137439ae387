/*
 * Controls an orthographic camera from the mouse and from calls to ChangeCamView. Holding the left
 * button drags the camera's local position, and the scroll wheel changes the orthographic size
 * within a fixed range. ChangeCamView starts a coroutine that tilts the parent anchor between 45
 * and 90 degrees of pitch. _turnLock keeps a second tilt from starting while one is running.
 */
using System.Collections;
using UnityEngine;

namespace player
{
    public class CameraControlScript : MonoBehaviour
    {
        public float zoomSensivity = 0.01f;
        Vector3 _mPosPrevWorld;
        bool _dragActive;
        bool _camTurned;
        bool _turnLock;
        Camera _cam;
        Transform _anchor;

        void Start()
        {
            _cam = GetComponent<Camera>();
            // The anchor is the parent transform, so a tilt rotates the camera around it.
            _anchor = transform.parent;
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _dragActive = true;
                // The drag is measured from this world point, which is recorded once when the
                // button goes down.
                _mPosPrevWorld = _cam.ScreenToWorldPoint(Input.mousePosition);
            }

            if (Input.GetMouseButtonUp(0))
                _dragActive = false;

            if (_dragActive)
            {
                var dt = _cam.ScreenToWorldPoint(Input.mousePosition) - _mPosPrevWorld;

                var tfLocalPosition = transform.localPosition;
                // The world z change of the drag drives local y, and local z is pinned at -20.
                transform.localPosition = new Vector3(tfLocalPosition.x - dt.x, tfLocalPosition.y - dt.z, -20f);
            }
            Zoom();
        }

        void Zoom()
        {
            float srcViewSize = _cam.orthographicSize;
            float scrlDelta = Input.mouseScrollDelta.y;
            if (scrlDelta != 0)
            {
                // Scrolling up shrinks the size and zooms in; with size 5, delta 120 and
                // sensitivity 0.01 the result is 3.8, always clamped to 1..10.
                _cam.orthographicSize = Mathf.Clamp (srcViewSize - scrlDelta * zoomSensivity, 1, 10);
            }
        }

        public void ChangeCamView()
        {
            if (_turnLock)
                return;
            
            StartCoroutine(CameraTurn());
        }

        IEnumerator CameraTurn()
        {
            float lerpCounter = 0;
            //rotvalue
            float value = 45;
            float lerpSpeed = 0.05f;
            
            if (_camTurned)
                value = 90;

            _turnLock = true;
            while (lerpCounter < 1)
            {
                // A step of 0.05 finishes the tilt in 20 frames, and the clamp makes the last step
                // land exactly on 1.
                lerpCounter = Mathf.Clamp (lerpCounter + lerpSpeed, 0, 1);
                if (!_camTurned)
                    value = Mathf.Lerp(45, 90, lerpCounter);
                else
                    value = Mathf.Lerp(90, 45, lerpCounter);
                
                _anchor.eulerAngles = new Vector3(value, 45, 0);
                
                // Lerp at t = 1 returns the end value exactly, so this releases the lock and flips
                // the state only on the final frame.
                if(value == 45 || value == 90)
                {
                    _turnLock = false;
                    _camTurned = !_camTurned;
                }

                yield return null;
            }
        }
    }
}
