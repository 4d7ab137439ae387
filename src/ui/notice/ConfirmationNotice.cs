/*
 * Yes/no warning dialog that destroys itself on either button and can record a "don't show again"
 * choice. Awake finds the child controls and binds both buttons to Close. SetUp must come after
 * Awake: it fills the texts and adds the confirm action to Yes. On close, a ticked toggle with a
 * non-empty key adds that key to SaveSystem.warningToggles.
 */
using general.managers.saves;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using UAction = UnityEngine.Events.UnityAction;

namespace ui.notice {
    public class ConfirmationNotice : MonoBehaviour {
        
        private Transform _tf;

        private TMP_Text _header, _mainText;
        private Button   _noBtn, _yesBtn;
        private Toggle   _toggle;
        private string   _toggleKey;

        private System.Action _onConfirm;
        
        private void Awake() {
            _tf = transform;

            _header      = _tf.FindComponentChild<TMP_Text>("Header");
            _mainText    = _tf.FindComponentChild<TMP_Text>("Info Text");
            _noBtn       = _tf.FindComponentChild<Button>("NoBtn");
            _yesBtn      = _tf.FindComponentChild<Button>("YesBtn");
            _toggle      = _tf.FindComponentChild<Toggle>("DontShowAgainToggle");

            // Close is bound here, so on Yes it runs before the onConfirm added later in SetUp.
            // Destroy waits until the end of the frame, so onConfirm still runs.
            _yesBtn.onClick.AddListener(Close);
            _noBtn.onClick.AddListener(Close);
        }

        private void Close() {
            TryWriteToggle();
            Destroy(gameObject);
        }

        private void TryWriteToggle() {
            // Nothing is stored without a key, and the toggle is hidden in that case anyway.
            if(!_toggle.isOn || _toggleKey.IsNullOrEmpty()) return;
            SaveSystem.warningToggles.TryAdd(_toggleKey);
            // Assigning the collection back to itself sends the change through warningToggles'
            // setter.
            SaveSystem.warningToggles = SaveSystem.warningToggles;
        }

        public void SetUp(string mainTxt, UAction onConfirm, string headerTxt = "WARNING", string toggleKey = "") {
            _mainText.text = mainTxt;
            _header.text   = headerTxt;
            _toggleKey     = toggleKey;
            
            _yesBtn.onClick.AddListener(onConfirm);

            // With no key, the "don't show again" option has nothing to be saved under, so it is
            // hidden.
            if (toggleKey.IsNullOrEmpty()) _toggle.gameObject.SetActive(false);

        }
    }
}
