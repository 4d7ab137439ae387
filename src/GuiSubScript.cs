/*
 * A screen-space UI element that can follow a world object and act as a button. `Start` caches the
 * parent `GameCanvasScript` and the element's own `RectTransform`. `setSettings` chooses the
 * target and turns following on or off. `LateUpdate` re-projects the target through the canvas
 * camera each frame. `_Action` sends `refTransform` to the canvas's habitat editing according to
 * `buttonType`.
 */
using core.ui;
using UnityEngine;

public class GuiSubScript : MonoBehaviour
{
    public enum bType
    {
        RoundHabitatSettings,
    }
    public bType buttonType;

    public Transform refTransform;
    public bool follow = false;
    Vector2 offset = Vector2.zero;

    GameCanvasScript g_c_s;

    RectTransform rectTransform;
    GameObject selectedObject;
    void Start()
    {
        g_c_s = GetComponentInParent<GameCanvasScript>();
        rectTransform = GetComponent<RectTransform>();
    }
    void LateUpdate()
    {
        followObject();
    }

    #region Utilities
    private void followObject()
    {
        if (!follow || refTransform == null) { return; }
        // The screen point's z (depth) is dropped when it becomes the 2D anchored position.
        rectTransform.anchoredPosition = g_c_s.cam.WorldToScreenPoint(refTransform.position);
    }

    public void setSettings(Transform refT, bool followObject)
    {
        refTransform = refT;
        follow = followObject;
    }

    public void _Action()
    {
        switch (buttonType)
        {
            case bType.RoundHabitatSettings:
            g_c_s.gameCanvasLegacy.HabitatEdit(true,refTransform);
            break;
        }
    }
    #endregion
}
