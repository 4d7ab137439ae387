/*
 * Endgame screen. Endgame is the entry point: it freezes the game, locks all input, activates the
 * screen, fades a black overlay away over three seconds and picks the picture and heading for the
 * cause. Deaths inside the habitat (no food, dead battery) share one picture, deaths outdoors
 * share another, and survival gets its own picture plus a sound. The buttons load the menu scene
 * or quit.
 */
using System;
using System.Threading;
using Crust.Player;
using Cysharp.Threading.Tasks;
using core;
using general;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utilities;
using Utility.Lockers;
using Utility.Tools;
using Object = UnityEngine.Object;

namespace Crust.UI
{
    public class EndgameUI : MonoBehaviour
    {
        [SerializeField]
        private Button _toMenuBtn;
        [SerializeField]
        private Button _exitBtn;

        [SerializeField]
        private Image _splashScreen;
        [SerializeField]
        private TMP_Text _header;

        [SerializeField]
        private Sprite _insideDeath;
        [SerializeField]
        private Sprite _outsideDeath;
        [SerializeField]
        private Sprite _saved;
        
        [SerializeField]
        private Image _foreshadow;

        [SerializeField]
        private AudioSource _tadaSound;
        
        private void Awake()
        {
            // Endgame may have added them just before activating the screen.
            _toMenuBtn.onClick.RemoveListener(ToMenu);
            // Removing before adding leaves a single listener per button, whichever of Awake and
            // Endgame ran first.
            _exitBtn.onClick.RemoveListener(Application.Quit);
            _toMenuBtn.onClick.AddListener(ToMenu);
            _exitBtn.onClick.AddListener(Application.Quit);
            // Also done in Endgame, so the game is paused and locked however the screen became
            // active.
            Runner.Instance.Pause();
            Locker.LockAll();
        }

        private void ToMenu()
        {
            // Loads by name, so the menu scene must be in the build settings under exactly this
            // name.
            SceneManager.LoadScene("Menu Scene");
        }
        /// <summary>
        /// Repeats the Awake setup; on a screen that starts inactive, Awake runs on the activation
        /// below and drops the listeners added here, so each button holds its listener once.
        /// </summary>
        public void Endgame(DeathCause cause)
        {
            _toMenuBtn.onClick.AddListener(ToMenu);
            _exitBtn.onClick.AddListener(Application.Quit);
            Runner.Instance.Pause();
            Locker.LockAll();
            gameObject.SetActive(true);

            var source = new CancellationTokenSource();
            // Not awaited, so the picture and heading below are set while the overlay is still
            // fading; the last callback switches the overlay off.
            AniTool.AnimateAsync(3f, f =>
            {
                // Alpha is 1 - f, so the black overlay clears as the animation progresses.
                _foreshadow.color = ClrUtil.A(Color.black, 1 - f);
            }, source.Token, () =>
            {
                _foreshadow.enabled = false;
            });
            switch (cause)
            {
                case DeathCause.NoFood:
                {
                    _splashScreen.sprite = _insideDeath;
                    _header.text = "Истощение организма";
                    break;
                }
                case DeathCause.BatteryDied:
                {
                    _splashScreen.sprite = _insideDeath;
                    _header.text = "Отказ системы жизнеобеспечения";
                    break;
                }
                case DeathCause.TooMuchRad:
                case DeathCause.NoOxygen:
                case DeathCause.SuitBatteryDied:
                {
                    _header.text = "Навеки остался под звездами";
                    _splashScreen.sprite = _outsideDeath;
                    break;
                }
                case DeathCause.IsAlive:
                {
                    _splashScreen.sprite = _saved;
                    _header.text = "СПАСЕН!!!";
                    _tadaSound.Play();
                    break;
                }
                // Any other cause throws, after the screen is already active and input is locked.
                default:
                    throw new ArgumentOutOfRangeException(nameof(cause), cause, null);
            }
        }
    }
}
