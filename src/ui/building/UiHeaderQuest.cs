/*
 * Creates the header for a quest interaction object. The object type is fixed when the instance is
 * built, and InstantiateConcrete switches on it. It instantiates the matching prefab on the UI
 * canvas and passes it the state it shows: the battery state, the fridge, or the scenario manager.
 * Any other type throws.
 */
using System;
using core.ui;
using Crust.Player;
using general.managers.prefabs;
using ui.building;
using ui.common;
using ui.gameInterface.powSwitch;
using UnityEngine;
using world.data;
using world.land.environment.enums;

namespace ui.building
{
    public class UiHeaderQuest : UiHeaderNodeBase
    {
        /// <summary>
        /// Chosen at construction, so every header this instance builds is of the same kind.
        /// </summary>
        private readonly InterObjectType _interObject;
        public UiHeaderQuest(gameInterface.inventory.PlayerBackpack playerBackPack, Transform uiCanvas, InterObjectType interObject) : base(playerBackPack, uiCanvas)
        {
            _interObject = interObject;
        }

        protected override MonoBehaviour InstantiateConcrete(logic.VirtualBackpackBase receiver, logic.VirtualBackpackBase emitter, InterDataPack interDataPack)
        {
            // The choice depends only on the constructor's type, not on the arguments passed to
            // this method.
            switch (_interObject)
            {
                case InterObjectType.QuestBattery:
                    UiBatteryHeader uiHeaderInstantiate = UnityEngine.Object
                        .Instantiate(PrefabManager.I.UiQuestBatteryHeader, uiCanvas);
                    uiHeaderInstantiate.SetUp(
                        HabitatManager.BatteryState);
                    return uiHeaderInstantiate;
                case InterObjectType.QuestFridge:
                    UiQuestFridgeHeader uiFridgeHeader = UnityEngine.Object
                        .Instantiate(PrefabManager.I.QuestFridgeHeader, uiCanvas);
                    uiFridgeHeader.SetUp(HabitatManager.Fridge);
                    return uiFridgeHeader;
                case InterObjectType.QuestSleep:
                    UiSleepHeader uiSleepHeader = UnityEngine.Object
                        .Instantiate(PrefabManager.I.QuestSleepHeader, uiCanvas);
                    uiSleepHeader.SetUp(ScenarioManager.Instance);
                    return uiSleepHeader;
                default:
                    // Types without a quest header, such as any type other than the three listed,
                    // throw instead of returning null.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
