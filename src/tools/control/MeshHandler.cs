/*
 * Runs a callback when this object's collider is clicked, unless some UI element other than the
 * ones listed in ignore sits under the pointer.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace tools.control
{
public class MeshHandler : MonoBehaviour
{
    public UnityAction action;

    public GameObject[] ignore;

    private void OnMouseDown()
    {
        if (IsUnderUi()) return;
        action?.Invoke();
    }

    public bool IsUnderUi()
    {
        var pointerData = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition
        };

        var results = new System.Collections.Generic.List<RaycastResult>();

        // Every UI raycaster under the current event system is hit-tested at the mouse position.
        EventSystem.current.RaycastAll(pointerData, results);

        // Only the ignored objects themselves are dropped, not their children. Any other hit still
        // counts as covering UI.
        results = results.Where(res => !ignore.Contains(res.gameObject)).ToList();

        return results.Count > 0;
    }
}
}
