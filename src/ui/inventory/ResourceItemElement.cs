/*
 * Drives one inventory grid cell, which shows a material icon, a count, a frame and a shadow, and
 * runs one click handler. The owning panel fills the cell with SetElement, changes the count with
 * SetAmount, AddAmount or ReduceAmount, and clears it with SetNone. UpdateState compares the
 * cell's amount with a recipe's intake and tints the frame to show whether enough is supplied.
 * Each public entry point that reads a child component runs Init first. That way the references
 * are found even when a call comes before Awake.
 */
using System.Linq;
using ui.gameInterface.inventory;
using TMPro;
using general.managers;
using logic.crafting.data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using world.data;

namespace ui.inventory {
    public class ResourceItemElement : MonoBehaviour {
        private ResMatType _resMat = ResMatType.Generic;
        
        private Image _resItemDisplay;
        private int _amt;
        
        private Transform _tf;
        private TMP_Text _resItemCount;
        private Button _btn;
        private Image _frame;
        private bool _inited;
        /// <summary>
        /// RGBA 0–255 values at alpha 191. _mainColor can be replaced through TrySetFrameColor.
        /// </summary>
        private Color _mainColor = new Color32(0, 222, 255, 191), _missingColor = new Color32(240, 14,15, 191);
        private GameObject _shadow;

        public int Amt => _amt;
        private void Awake() {
            Init();
        }

        private void Init() {
            // The guard lets Awake and each setter call Init freely, so the child lookups run once
            // per cell.
            if(_inited) return;
            
            _tf = transform;
				_resItemDisplay = _tf.FindComponentChild<Image>("ResIcon");
				_resItemCount   = _tf.FindComponentChild<TMP_Text>("ResIconCount");
				_btn            = GetComponent<Button>();
				_frame          = _tf.FindComponentChild<Image>("Frame");
				

				_shadow = _tf.FindTransform("ShadowUnderlay").gameObject;
				_inited = true;
        }
        
        public void SetElement((ResMatType, int) tuple, UnityAction handler) {
            Init();
            Debug.Log($"Set Resource Element: {tuple}");
            _resItemDisplay.enabled = true;
            
            _resMat = tuple.Item1;
            _resItemDisplay.sprite = UiManager.ResIconSheet.GetIcon(_resMat);
            _resItemCount.text = tuple.Item2.ToString();
            
            // The cell's earlier handler is dropped, so a click runs only the latest one.
            _btn.onClick.RemoveAllListeners();
            _btn.onClick.AddListener(handler);
            _amt = tuple.Item2;
            _frame.enabled = true;
            _shadow.SetActive(true);
        }

        /// <summary>
        /// A null colour leaves the frame alone. A given colour also becomes the new _mainColor, so
        /// a later UpdateState that finds enough material restores this colour rather than the
        /// default.
        /// </summary>
        public void TrySetFrameColor(Color? clr) {
            if(clr is not null) _frame.color = _mainColor = (Color) clr;
        }

        /// <summary>
        /// Blank cell: no icon, count, frame, shadow or click handler, with the generic material.
        /// </summary>
        public void SetNone() {
            Init();
            // The button may be absent here, unlike in SetElement, which uses it unchecked.
            if (_btn) _btn.onClick.RemoveAllListeners();
            _amt = 0;
            _resItemCount.text = "";
            _resItemDisplay.enabled = false;
            _resMat = ResMatType.Generic;
            _frame.enabled = false;
            _shadow.SetActive(false);
        }

        /// <summary>
        /// There is no bound here. Reducing 3 from 2 shows "-1", and the text is not tinted the way
        /// SetAmount tints it.
        /// </summary>
        public void AddAmount(int amount) {
            _amt += amount;
            Debug.Log($"Add Amount: {amount}, curr amount: {_amt}");
            
            _resItemCount.text = _amt.ToString();
        }
        
        public void ReduceAmount(int amount) {
            _amt -= amount;
            Debug.Log($"Reduce Amount: {amount}, curr amount: {_amt}");
            
            _resItemCount.text = _amt.ToString();
        }

        public void SetAmount(int amount, bool enough = true) {
            _amt = amount;
            Debug.Log($"Set Amount: {amount}, curr amount: {_amt}");
            // With enough false the count is tinted red through the Col helper; otherwise it is
            // tinted white.
            _resItemCount.text = _amt.ToString().Col((enough ? Color.white: Color.red));
        }

        public void UpdateState(RecipeComponent[] recipeStateIntake) {
            Debug.Log($"[UPD ELEM] Update Element State: intake content: \n{recipeStateIntake.Print("\n")}", this);
            // Only the first intake entry with the cell's material counts; any later duplicates
            // are ignored.
            var value = recipeStateIntake.FirstOrDefault(v => v.matType == _resMat);

            Debug.Log($"[UPD ELEM] target material: \n{value}, element material: {_resMat}", this);
            if (value.Equals(null)) { 
                _frame.color = _missingColor;
                return;
            }

            // Example: for a cell holding 5, an intake amount of 3 gives the missing colour, while
            // 5 or more falls through to _mainColor.
            if (value.amount < _amt) {
              _frame.color = _missingColor;
              return;
            }

			
            _frame.color = _mainColor;
        }
    }
}
