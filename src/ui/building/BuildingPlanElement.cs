/*
 * Wraps one catalogue entry for a building plan. The constructor fills the prefab with the plan's
 * intake view, icon, localized name and total build time. A click on the entry, or the callback
 * from the intake view, runs SpawnBuilding, which places the plan at the coordinates currently
 * selected in BuildingManager.
 */
using System.Linq;
using general.managers;
using logic.crafting.data;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using Utilities;
using Utilities.ui;
using world.building.data;
using world.land.environment.build.data;

namespace ui.building
{
    public class BuildingPlanElement
    {
        private readonly GameObject _root;
        private readonly Transform _tf;
        
        private readonly RectTransform _intakeGrid;
            
        private readonly ui.crafting.recipes.view.baseClass.IRecipeViewBase _intakeView;

        private readonly BuildingPlan _buildingPlan;
        
        public BuildingPlanElement(GameObject root, BuildingPlan buildingPlan)
        {
            _root = root;
            _tf = root.transform;
            // The listener holds a delegate to this instance, so this wrapper stays reachable as
            // long as the button does.
            _tf.GetComponent<Button>().onClick.AddListener(SpawnBuilding);

            _intakeGrid = _tf.FindComponentChild<RectTransform>("Intake_Items_Segment");
            // The factory gets SpawnBuilding as its callback, so the intake view can also start
            // placement.
            _intakeView = new ui.crafting.recipes.view.factory.RecipeViewIntakeFactory()
                .Create(buildingPlan.AsRecipe(), SpawnBuilding);
            
            Debug.Log("Current intake: " + _intakeView.IsNull());
            _intakeView.GetView(_intakeGrid);
            
            _tf.FindComponentChild<Image>("Build Icon").sprite = buildingPlan.icon;
            _tf.FindComponentChild<LocalizeStringEvent>("NameText").StringReference = buildingPlan.nameLocale;
            TMPro.TMP_Text timeTxt = _tf.FindComponentChild<TMPro.TMP_Text>("TimeText");
            // Total time is the per-item time times the sum of the component amounts; for example,
            // amounts 3 and 2 with 4 per item give 20, formatted by AsMinSecColon.
            int itemCount = buildingPlan.BuildComponents.Sum(component => component.amount);
            timeTxt.text = StringTimeFormat.AsMinSecColon(buildingPlan.buildTimePerItem * itemCount);
            // SpawnBuilding reads this field, and it only runs after a click, once the constructor
            // has finished.
            _buildingPlan = buildingPlan;
        }
        
        private void SpawnBuilding() 
        {
            Debug.Log(
                $"Spawn Building, tile Coords: {BuildingManager.I.SelectedMainCoord}, node coords: {BuildingManager.I.SelectedNodeCoords}\n" +
                $"      Building Plan: \n{_buildingPlan}");
            // New placements start with zero progress and no built-in components, at the main and
            // node coordinates selected when the click happens.
            var spawnLocProps = new ConstructionState(_buildingPlan.id,
                BuildingManager.I.SelectedMainCoord, BuildingManager.I.SelectedNodeCoords, false
                , 0f, new RecipeComponent[] { });
            
            BuildingManager.I.PlaceBuilding(_buildingPlan, spawnLocProps, false);
        }
    }
}
