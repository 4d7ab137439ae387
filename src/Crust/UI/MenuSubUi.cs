/*
 * In-game pause menu and help overlay, both toggled by input actions. The two panels are mutually
 * exclusive: the menu key closes help if it is open, and the help key is ignored while the menu is
 * showing. Opening either panel pauses the runner and locks all input. Closing it unlocks input
 * and resumes the runner, then restores the player locks that were in place before.
 */
using general;
using player;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using input;
using UnityEngine.UI;
using Utility.Lockers;

namespace Crust.UI
{
    public class MenuSubUi: MonoBehaviour
    {
        [SerializeField]
        private GameObject _help;
        [SerializeField]
        private GameObject _menuScreen;
        [SerializeField]
        private Button _toMenu;
        [SerializeField]
        private Button _exit;
        private bool _helpActive;
        private GeneralControls _controls;
        private bool _menuActive;
        private bool _dead;
        private bool _playerLocked;
        public static int MenuLayer;
        private void Awake()
        {
            // Owns its own input action set, enabled here and disabled and disposed in OnDestroy.
            _controls = new GeneralControls();
            _controls.Enable();
            _controls.Menu.HelpToggle.performed += OpenHelp;
            _controls.Menu.MenuToggle.performed += OpenMenu;

            _exit.onClick.AddListener(Application.Quit);
            _toMenu.onClick.AddListener(GoToMenu);
        }

        private void GoToMenu()
        {
            SceneManager.LoadScene("Menu Scene");
        }

        private void OpenMenu(InputAction.CallbackContext obj)
        {
            // With help open, the menu key closes help instead of opening the menu.
            if (_helpActive)
            {
                OpenHelp(obj);
                return;
            }
            _menuActive = !_menuActive;
            LockUnlock(_menuActive);
               
            _menuScreen.SetActive(_menuActive);
        }

        private void IsDead()
        {
            _dead = true;
        }
        private void Update()
        {
        }

        private void OpenHelp(InputAction.CallbackContext obj)
        {
            Debug.Log("Open Jelp");
            if (_menuActive) return;
            _helpActive = !_helpActive;
            LockUnlock(_helpActive);
               
            _help.SetActive(_helpActive);
        }

        private void LockUnlock(bool uiActive)
        {
            if (uiActive)
            {
                // Saved as locked only if both interaction and movement were locked; e.g. if both
                // were locked when the menu opened, closing it locks them again.
                _playerLocked = Locker.Interactions.Locked && Locker.Movement.Locked;
                Locker.LockAll();
                Runner.Instance.Pause();
            }
            else
            {
                // After UnlockAll, the two player locks saved on opening are set again below.
                Locker.UnlockAll();
                Runner.Instance.Unpause();
                if (_playerLocked)
                {
                    Locker.Interactions.Lock();
                    Locker.Movement.Lock();
                }
            }
        }

        private void OnDestroy()
        {
            _controls.Menu.HelpToggle.performed -= OpenHelp;
            _controls.Menu.MenuToggle.performed -= OpenMenu;
            _controls.Disable();
            _controls.Dispose();
        }
    }
}
