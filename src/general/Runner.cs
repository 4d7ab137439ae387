/*
 * Persistent MonoBehaviour singleton that rebroadcasts Unity's frame callbacks as events. Awake
 * keeps the first instance across scene loads and destroys any later copy. FixedUpdate raises
 * OnTick and then OnFixedUpdate, Update raises OnUpdate and then, unless paused, OnUpdatePausable.
 */
using System;
using UnityEngine;

namespace general {
    public class Runner : MonoBehaviour {
        private static Runner _instance;
        public static Runner Instance => _instance;

        /// <summary>
        /// Pausing silences only OnUpdatePausable; ticks, fixed, plain and late updates keep
        /// firing.
        /// </summary>
        private bool _paused;

        public event Action OnUpdate;
        public event Action OnUpdatePausable;
        public event Action OnLateUpdate;
        public event Action OnFixedUpdate;
        public event Action OnTick = () => { };

        #region Init

        private void Awake() {
            if (!_instance) {
                DontDestroyOnLoad(gameObject);
                _instance = this;
            }
            else Destroy(gameObject);
        }

        #endregion

        #region Update Methods

        private void FixedUpdate() {
            OnTick?.Invoke();
            OnFixedUpdate?.Invoke();
        }

        private void Update() {
            OnUpdate?.Invoke();

            if (!_paused)
                OnUpdatePausable?.Invoke();
        }

        private void LateUpdate() {
            OnLateUpdate?.Invoke();
        }

        #endregion

        #region Pause Methods

        public void Pause() {
            _paused = true;
        }

        public void Unpause() {
            _paused = false;
        }

        #endregion
    }
}
