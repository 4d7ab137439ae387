/*
 * Creates one Runner from a Resources prefab and forwards tick subscriptions and coroutines to it
 * through static calls. The static constructor hooks sceneLoaded, so the first scene load calls
 * Init unless Init was already called directly. AddTick, RemoveTick and Start use the runner with
 * no check, so they need Init to have run first. Simple and SimpleOnFinish drive a value from 0 up
 * to 1 over successive frames on that runner.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace general {
    public static class Run {
        private static bool _inited;
        private static Runner _runner;
        private static int _hndlCnt;

        public static bool inited => _inited;

        #region Init
        static Run() {
            Debug.Log($"Run run, inited: {_inited}");
            if (!_inited) SceneManager.sceneLoaded += StartRunner;
        }

        private static void StartRunner(Scene arg0, LoadSceneMode arg1) {
            Debug.Log("Start Runner");
            Init();
        }

        public static void Init() {
            // Removing the scene hook and setting the flag make any later call, including another
            // scene load, return at once.
            if (!_inited) SceneManager.sceneLoaded -= StartRunner;
            else return;

            _inited = true;

            Runner prefab = Resources.Load<Runner>("ResPrefabs/ResPrGen/Runner");
            Debug.Log($"Runner: {prefab}");
            // The Runner's own Awake marks it to persist across scenes, so this one instance
            // serves every later scene.
            _runner = UnityEngine.Object.Instantiate(prefab);
        }
        #endregion

        #region Core
        public static void AddTick(Action handler) {
            _runner.OnTick += handler;
        }

        public static void RemoveTick(Action handler) {
            _runner.OnTick -= handler;
        }
        #endregion

        #region CORS
        public static Coroutine Start(IEnumerator routine) {
            return _runner.StartCoroutine(routine);
        }

        public static void End(IEnumerator routine) {
            // Unity's object truth test is false for a destroyed runner as well as for null, so
            // stopping is skipped in both cases.
            if (_runner)
                _runner.StopCoroutine(routine);
        }

        public static void Simple(Action<float> handler, float speed) {
            Start(Simple_C(handler, speed));
        }

        public static void SimpleOnFinish(Action<float> handler, float speed, Action onFinish) {
            Start(Simple_C(handler, speed, onFinish));
        }

        /// <summary>
        /// The value rises by speed once per frame and is clamped, so the handler always sees
        /// exactly 1 last; speed 0.3 gives 0.3, 0.6, 0.9 and 1 over four frames before onFinish.
        /// Speed must be positive for the loop to end.
        /// </summary>
        private static IEnumerator Simple_C(Action<float> handler, float speed, Action onFinish = null) {
            float value = 0;
            while (value < 1.0f) {
                value = Mathf.Clamp01(value + speed);
                handler(value);
                yield return null;
            }

            onFinish?.Invoke();
        }

        #endregion
    }
}
