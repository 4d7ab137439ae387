/*
 * Base for UI elements that react to clicks and hover. Awake calls the virtual Init, which finds
 * any Button, Toggle or Slider on the object and sends its click or value change to
 * OnClickHandler. Pointer enter and exit go to their handlers. Subclasses override Init, call the
 * base, and append to the handler fields.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ui.common.button
{
    public abstract class SmartUiElement : MonoBehaviour, 
        IPointerEnterHandler, IPointerExitHandler {
        /// <summary>
        /// Starts null and is checked at call time, so handlers added after Init still run.
        /// </summary>
        protected Action OnClickHandler;

        /// <summary>
        /// Starts as a no-op, so subclasses can append with += without a null check.
        /// </summary>
        protected Action<PointerEventData> OnEnterHandler = eventData => {};
        protected Action<PointerEventData> OnExitHandler = eventData => {};

        protected Transform Tf;
        
        protected Button Btn;
        protected Toggle Tgl;
        protected Slider Sld;

        private void Awake() {
            Init();
        }

        protected virtual void Init() {
            Tf = transform;
            
            Btn = GetComponent<Button>();
            Btn?.onClick.AddListener(() => OnClickHandler?.Invoke());
            
            Tgl = GetComponent<Toggle>();
            // A Toggle or Slider value change counts as a click; the new value is discarded.
            Tgl?.onValueChanged.AddListener(a => OnClickHandler?.Invoke());
            
            Sld = GetComponent<Slider>();
            Sld?.onValueChanged.AddListener(a => OnClickHandler?.Invoke());
        }

        public void OnPointerEnter(PointerEventData eventData) => OnEnterHandler?.Invoke(eventData);
        public void OnPointerExit(PointerEventData eventData) => OnExitHandler?.Invoke(eventData);
    }
}
