/*
 * Shows a modal message that types out its header and then its body, and reveals a button three
 * seconds later. Animate locks input and pauses the Runner singleton. Resume undoes both and hides
 * the window, using the lock state noted in Animate to choose how to unlock.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using general;
using TMPro;
using UnityEngine;
using Utility.Lockers;
using Utility.Tools;

namespace Crust.UI
{
    public class AnimatedUiWindow : MonoBehaviour
    {
        [SerializeField] private TMP_Text _header;
        [SerializeField] private TMP_Text _body;
        [SerializeField] private GameObject _btn;

        [SerializeField, TextArea] private string _headerText;
        [SerializeField, TextArea] private string _bodyText;
        
        private CancellationTokenSource _tokenSource;
        private bool _playerLocked;

        private void Awake()
        {
            _header.text = "";
            _body.text = "";
            Animate();
        }

        public void Resume()
        {
            if (_playerLocked)
            {
                Locker.UnlockAll(Locker.Interactions, Locker.Movement);
            }
            else
            {
                Locker.UnlockAll();
            }
            
            Runner.Instance.Unpause();
            gameObject.SetActive(false);
        }

        [ContextMenu("Animate")]
        public void Animate()
        {
            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();
            
            // Recorded before LockAll, because afterwards both locks would always read as locked.
            _playerLocked = Locker.Interactions.Locked && Locker.Movement.Locked;
            
            Locker.LockAll();
            Runner.Instance.Pause();
            // Not awaited, so Animate returns at once while the text keeps typing. A later call
            // cancels the earlier run through its token.
            AnimateAsync();
        }

        private async UniTask AnimateAsync()
        {
            await AniTool.AnimateText(1, _headerText, _header, _tokenSource.Token);
            await AniTool.AnimateText(1, _bodyText, _body, _tokenSource.Token);
            await UniTask.WaitForSeconds(3);
            _btn.SetActive(true);
        }
    }
}
