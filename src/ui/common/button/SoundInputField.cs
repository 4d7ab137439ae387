/*
 * Plays a system sound for each event of the TMP input field on the same object: submit, value
 * change, end of edit and deselect.
 */
using sound;
using TMPro;
using UnityEngine;

namespace ui.common.button
{
    [RequireComponent(typeof(TMP_InputField))]
    public class SoundInputField : MonoBehaviour
    {
        [SerializeField] private SysSoundKey onSubmit;
        [SerializeField] private SysSoundKey onValueChanged;
        [SerializeField] private SysSoundKey onEndEdit;
        [SerializeField] private SysSoundKey onDeselect;

        private TMP_InputField _field;
            
        private void Awake() {
            _field = GetComponent<TMP_InputField>();
            _field.onSubmit.AddListener(_ => { SoundManager.PlaySound(onSubmit); });
            // The value-changed event fires on each edit to the text, so this sound plays per
            // change.
            _field.onValueChanged.AddListener(_ => { SoundManager.PlaySound(onValueChanged); });
            _field.onEndEdit.AddListener(_ => { SoundManager.PlaySound(onEndEdit); });
            _field.onDeselect.AddListener(_ => { SoundManager.PlaySound(onDeselect); });
        }

    }
}
