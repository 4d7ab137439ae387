/*
 * Reports a radiation level to the PlayerSceneManager singleton while a Player-tagged collider is
 * inside this object's trigger sphere. Entering sends 1, and each physics step inside sends a
 * level derived from the squared distance to the object's position. Leaving sends 0 and clears the
 * stored player transform. The stay handler relies on _inRadius and _playerTransform, which the
 * enter handler sets.
 */
using Crust.Player;
using UnityEngine;

namespace Crust
{
    [RequireComponent(typeof(SphereCollider))]
    public class IsotopeIrratiation : MonoBehaviour
    {
        private Crust.Player.PlayerSceneManager _playerManager;
        private bool _playerSet;
        private Transform _playerTransform;
        private bool _inRadius;

        private SphereCollider _sphere;
        private float _sphereRadiusSquared;
        private Vector3 _center;

        private void Awake()
        {
            _sphere = GetComponent<SphereCollider>();
            _sphere.isTrigger = true;

            float radius = _sphere.radius;
            // Stored as twice the squared radius, so the code compares distances without a square
            // root. With radius 5 this value is 50.
            _sphereRadiusSquared = radius * radius * 2;

            _playerManager = PlayerSceneManager.Instance;
            _playerSet = true;
            // The reference point is captured once here, so moving the object later does not move
            // it.
            _center = transform.position;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player") || !_playerSet)
            {
                return;
            }

            _playerTransform = other.transform;
            _inRadius = true;
            _playerManager.IsoRad(1);
            Debug.Log("IsoRad = 1");
        }


        private void OnTriggerStay(Collider other)
        {
            if (!other.CompareTag("Player") || !_playerSet || !_inRadius)
            {
                return;
            }

            _playerManager.IsoRad(RadByTransform(_playerTransform));
        }

        /// <summary>
        /// Scales the squared distance against _sphereRadiusSquared, clamps the result to 0..1,
        /// multiplies it by 4.2 and rounds up. With radius 5, a squared distance of 25 gives 1 -
        /// 25/50 = 0.5, then 2.1, then 3. At the centre the level is ceil(4.2) = 5. At a squared
        /// distance of 50 or more it is 0.
        /// </summary>
        private int RadByTransform(Transform playerTransform)
        {
            float dist = Vector3.SqrMagnitude(playerTransform.position - _center);
            float clampedInfluence = Mathf.Clamp01(1 - dist/_sphereRadiusSquared);
            int rad = Mathf.CeilToInt(clampedInfluence * 4.2f);
            Debug.Log($"Rad distance: {dist}, spheresquared{_sphereRadiusSquared}, TempToCenter: {clampedInfluence}, rad ByTransform: {rad}\n" +
                      $"Player pos: {playerTransform.position}, center pos: {_center}");
            return rad;
        }

        private void OnTriggerExit(Collider other)
        {
            if (!other.CompareTag("Player") || !_playerSet)
            {
                return;
            }

            _playerManager.IsoRad(0);
            _inRadius = false;
            _playerTransform = null;
        }

        private void OnDestroy()
        {
            _playerManager = null;
        }
    }
}
