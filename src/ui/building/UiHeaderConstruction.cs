/*
 * Opens the construction header for a building site. It first opens transactions between the
 * receiving and emitting backpacks, then creates the header prefab on the UI canvas. The header's
 * show-start callback force-stops the site's construction whenever it receives false, and
 * SetConstructionUi then binds the header to the site.
 */
using core.ui;
using general.managers.prefabs;
using ui.building;
using ui.common;
using UnityEngine;
using world.building.scene;

namespace ui.building
{
    public class UiHeaderConstruction : UiHeaderNodeBase
    {
        public UiHeaderConstruction(gameInterface.inventory.PlayerBackpack playerBackPack, Transform uiCanvas) : base(playerBackPack, uiCanvas) { }
        protected override MonoBehaviour InstantiateConcrete(
            logic.VirtualBackpackBase receiver, logic.VirtualBackpackBase emitter, world.data.InterDataPack interDataPack)
        {
            playerBackPack.OpenTransactions(receiver, emitter, true);
            var uiHeaderInst = Object.Instantiate(PrefabManager.I.buildConstructionHeader, uiCanvas);
            // The cast throws if the interaction object is not a BuildingBlueprint.
            var interObject = (BuildingBlueprint)interDataPack.interObj;
            uiHeaderInst.SetHeader(b =>
            {
                // Only a false value stops construction; true leaves the site alone.
                if(!b)
                    general.managers.BuildingManager.I.ForceStopConstruction(interObject);
            });
            uiHeaderInst.SetConstructionUi(interObject);
            
            return uiHeaderInst;
        }
    }
}
