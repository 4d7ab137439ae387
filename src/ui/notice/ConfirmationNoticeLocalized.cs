/*
 * Works the same way as ConfirmationNotice, except the texts are localization entry keys passed to
 * LocalizeStringEvent rather than literal strings. Awake finds the controls and binds Yes and No
 * to Close. SetUp, called afterwards, sets the entries and adds the confirm action to Yes. On
 * close, a ticked toggle with a non-empty key adds that key to SaveSystem.warningToggles.
 */
using general.managers.saves;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using Utilities;
using UAction = UnityEngine.Events.UnityAction;

namespace ui.notice {
    public class ConfirmationNoticeLocalized : MonoBehaviour {
        
        private Transform _tf;

        private LocalizeStringEvent _header, _mainText;
        private Button   _noBtn, _yesBtn;
        private Toggle   _toggle;
        private string   _toggleKey;

        private System.Action _onConfirm;
        
        private void Awake() {
            _tf = transform;

            _header      = _tf.FindComponentChild<LocalizeStringEvent>("Header");
            _mainText    = _tf.FindComponentChild<LocalizeStringEvent>("Info Text");
            _noBtn       = _tf.FindComponentChild<Button>("NoBtn");
            _yesBtn      = _tf.FindComponentChild<Button>("YesBtn");
            _toggle      = _tf.FindComponentChild<Toggle>("DontShowAgainToggle");

            // Close is bound before SetUp adds onConfirm, so it runs first on Yes. The object is
            // only destroyed at the end of the frame.
            _yesBtn.onClick.AddListener(Close);
            _noBtn.onClick.AddListener(Close);
        }

        private void Close() {
            TryWriteToggle();
            Destroy(gameObject);
        }

        private void TryWriteToggle() {
            // Only a ticked toggle together with a key writes anything.
            if(!_toggle.isOn || _toggleKey.IsNullOrEmpty()) return;
            SaveSystem.warningToggles.TryAdd(_toggleKey);
            // The self-assignment sends the change through warningToggles' setter.
            SaveSystem.warningToggles = SaveSystem.warningToggles;
        }

        /// <summary>
        /// mainTxt and headerTxt are entry keys. The default header is the "t_warning" entry, not
        /// display text.
        /// </summary>
        public void SetUp(string mainTxt, UAction onConfirm, string headerTxt = "t_warning", string toggleKey = "") {
            _mainText.SetEntry(mainTxt);
            _header.SetEntry(headerTxt);
            _toggleKey     = toggleKey;
            
            _yesBtn.onClick.AddListener(onConfirm);

            if (toggleKey.IsNullOrEmpty()) _toggle.gameObject.SetActive(false);

        }
    }
}
