/*
 * Slides a message panel in from 600 units below its laid-out position, sets the header and text,
 * and only then arms the Next button's handler. Each Show or Hide cancels the previous animation
 * through a fresh token source, so the latest call wins. If the panel is already shown, Show waits
 * the same 0.25 s instead of animating, and then arms the handler.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility.Tools;

namespace Crust.Player
{
    public class ScenarioFrame : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _mainText;

        [SerializeField]
        private TMP_Text _header;

        [SerializeField]
        private Button _nextBtn;

        private bool _displayed;
        private CancellationTokenSource _source;
        private RectTransform _rtf;
        private Vector2 _endPos;
        private Vector2 _sPos;
        private System.Action _handler;

        private void Awake()
        {
            _rtf = GetComponent<RectTransform>();
            _endPos = _rtf.anchoredPosition;
            // The laid-out position is taken as the shown one; the hidden position is 600 units
            // lower, and the panel starts there.
            _sPos = _endPos - Vector2.up * 600;
            _rtf.anchoredPosition = _sPos;
            _nextBtn.onClick.AddListener(NextHandler);
        }

        private void NextHandler()
        {
            Debug.Log($"Next message, handler: {_handler}");
            _handler?.Invoke();
        }

        public void Show(string headerText, string message, System.Action handler)
        {
            _source?.Cancel();
            _source = new CancellationTokenSource();
            // The previous message's handler is dropped, so Next does nothing until this one is in.
            _handler = null;

            // Not awaited; a later Show or Hide cancels this token, and in the already-shown
            // branch the cancelled wait ends before this handler is assigned.
            ShowAsync(headerText, message, handler, _source.Token);
        }

        public void Hide()
        {
            // Hide does nothing until a Show has finished sliding in.
            if (!_displayed)
            {
                return;
            }
            _source?.Cancel();
            _source = new CancellationTokenSource();
            AniTool.AnimateAsync(0.25f, f => _rtf.anchoredPosition = Vector2.Lerp(_endPos, _sPos, f), _source.Token, () => { _displayed = false; });
        }

        private async UniTask ShowAsync(string headerText, string message, System.Action handler,
            CancellationToken sourceToken)
        {
            _header.text = headerText;
            _mainText.text = message;
            if (!_displayed)
            {
                await AniTool.AnimateAsync(0.25f, f => _rtf.anchoredPosition = Vector2.Lerp(_sPos, _endPos, f), sourceToken, () => { _displayed = true; });
            }
            else
            {
                await UniTask.WaitForSeconds(0.25f, false, cancellationToken: sourceToken);
            }

            // Assigned last, so a Next click during the slide cannot fire the new handler early.
            _handler = handler;
        }
    }
}
