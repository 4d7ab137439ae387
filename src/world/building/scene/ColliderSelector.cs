/*
 * Raises onPointerUp when a click hits this object through the layer mask and the only UI element
 * under the pointer carries an OnScreenStick. It hooks the shared PlayerController.Controls Click
 * action in Awake and unhooks it in OnDestroy. SetPointerUp adds further listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.OnScreen;
using input;
using player;
using Debug = UnityEngine.Debug;

namespace world.building.scene
{
    public class ColliderSelector : MonoBehaviour
    {
        [SerializeField] public LayerMask layerMask;
        [SerializeField] public UnityEvent onPointerUp;

        GeneralControls _controls;
        Camera _cam;
        Transform _tf;

        void Awake()
        {
            _tf = transform;
            _controls = PlayerController.Controls;
            _controls.player.Click.performed += OnClick;
            _cam = Camera.main;
        }

        void OnClick(InputAction.CallbackContext obj)
        {            
            // Both rays use Input.mousePosition with a 10000-unit range; the first hit must be
            // this object's own transform, so a closer object in the mask cancels the click.
            if (Physics.Raycast(_cam.ScreenPointToRay(Input.mousePosition), out var result, 10000, layerMask))
            {
                if (result.transform != _tf)
                {// Early out
                    return;
                }

                List<RaycastResult> results = new List<RaycastResult>();
                PointerEventData eventPointer = new PointerEventData(EventSystem.current);
                eventPointer.position = Input.mousePosition;
                EventSystem.current.RaycastAll(eventPointer, results);
                // Exactly one UI hit is required: no UI at all, or any other element on top,
                // blocks the click, and only a lone OnScreenStick hit lets it through.
                if (results.Count == 1)
                {
                    if (results[0].gameObject.GetComponent<OnScreenStick>()) {
                        Debug.Log("Tile click pass");
                        onPointerUp?.Invoke();
                    }
                }
            }
        }

        void OnDestroy()
        {
            _controls.player.Click.performed -= OnClick;
            onPointerUp = null;
        }

        public void SetPointerUp(UnityAction handler)
        {
            onPointerUp.AddListener(handler);
        }
    }
}
