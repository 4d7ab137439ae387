/*
 * Drives the main menu. The buttons load the main scene (one of them first clears the saved
 * backpack content), quit, or fade the authors panel in and out. On Start, a chain of filler
 * rectangles shrinks one after another. Every handler checks Locker.Ui first, and the authors fade
 * holds that lock, so clicks during the fade are ignored.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using general.managers.saves;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utility.Lockers;
using Utility.Tools;

namespace Crust
{
    public class MainMenuScript : MonoBehaviour
    {
        private const string MAIN_SCENE = "MainScene";

        [SerializeField] private RectTransform[] _fillers;

        [SerializeField] private Button _newGameBtn;
        [SerializeField] private Button _loopBtn;
        [SerializeField] private Button _authorsBtn;
        [SerializeField] private Button _exitBtn;
        
        [SerializeField] private CanvasGroup _authorsScreen;
        private bool _authorsShown;
        private CancellationTokenSource _source;
        
        private void Awake()
        {
            // Releases every lock first. Otherwise a lock still held when the menu loads would
            // make each handler return early.
            Locker.UnlockAll();

            _exitBtn.onClick.AddListener(() =>
            {
                if (Locker.Ui.Locked)
                {
                    return;
                }
                Application.Quit();
            });
            
            _loopBtn.onClick.AddListener(() =>
            {
                if (Locker.Ui.Locked)
                {
                    return;
                }
                SceneManager.LoadScene(MAIN_SCENE);
            });
            
            _newGameBtn.onClick.AddListener(() =>
            {
                if (Locker.Ui.Locked)
                {
                    return;
                }
                // Unlike the loop button, new game clears the saved backpack content before
                // loading the same scene.
                SaveSystem.playerBackpackContent = "";
                SceneManager.LoadScene(MAIN_SCENE);
            });
            
            _authorsBtn.onClick.AddListener(ShowAuthors);
        }

        private void Start()
        {
            _ = StartAnim(this.GetCancellationTokenOnDestroy());
        }
        
        private void ShowAuthors()
        {
            Debug.Log("Show Authors");
            if (Locker.Ui.Locked)
            {
                return;
            }

            // Each press flips the target state and cancels any fade still running on the previous
            // token. This way only the newest fade keeps writing alpha.
            _authorsShown = !_authorsShown;
            _source?.Cancel();
            _source = new CancellationTokenSource();
            
            Locker.Ui.Lock();
            _ = AniTool.AnimateAsync(0.5f, f =>
            {
                // The same progress value fades the panel in when showing (alpha = f) and out when
                // hiding (alpha = 1 - f).
                _authorsScreen.alpha = _authorsShown ? f : 1 - f;
            }, _source.Token, Locker.Ui.Unlock);
        }

        private async UniTask StartAnim(CancellationToken sourceToken)
        {
            await UniTask.WaitForSeconds(1.2f);
            // Fillers are awaited in turn, so they shrink one at a time after a 1.2 second delay.
            // Each takes 10.2 seconds, with height going from 600 toward 0 and width set to 0. The
            // destroy token stops the chain when the menu object goes away.
            for (int i = 0; i < _fillers.Length; i++)
            {
                await AniTool.AnimateAsync(10.2f, f =>
                {
                    Debug.Log($"Fill [{_fillers[i]}] size: {_fillers[i].sizeDelta}");
                    _fillers[i].sizeDelta = Vector2.up * 600 * (1 - f);
                }, sourceToken);
            }
        }
    }
}
