/*
 * Handles mouse clicks on a scene object and routes them to the canvas's legacy menus by
 * `eventType`. A click is ignored when the pointer is over anything the current EventSystem
 * raycasts. Land tiles open the tile popup and clear the habitat button; habitats hide the tile
 * popup and show the habitat button for the enclosing `RoundHabitatScript`.
 */
using core.ui;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectClickEventScript : MonoBehaviour
{
    public enum EType
    {
        LandTile,
        Habitat
    }

    public EType eventType;

    GameCanvasScript _gCS;

    private void Start()
    {
        _gCS = FindObjectOfType<GameCanvasScript>();
    }

    private void Update()
    {
        
    }

    void OnMouseDown()
    {
        if ( IsOverUI() ) { return; }
        
        switch (eventType)
        {
            case EType.LandTile:
            _gCS.gameCanvasLegacy.TilePopupMenu(transform);
            _gCS.gameCanvasLegacy.InstHabBtn(null);
            break;
            case EType.Habitat:
            _gCS.tilePopupShown = false;
            // The clicked object must have a `RoundHabitatScript` on itself or a parent.
            _gCS.gameCanvasLegacy.InstHabBtn(GetComponentInParent<RoundHabitatScript>().transform);
            break;
        }
    }

    public bool IsOverUI()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        // Any hit from any raycaster counts as being over the UI.
        return results.Count > 0;
    }
}
