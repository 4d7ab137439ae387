/*
 * Places buildings on ground tiles and advances the construction of small-building blueprints once
 * per Ticker tick. StartBuilding reads a blueprint's saved ConstructionState, then finishes it,
 * resumes it, or takes one ingredient and starts a new item, entering the site into the
 * construction dictionary. Update advances each entry's item progress by elapsed time over the
 * plan's time per item and saves it. Entries without a player, or whose progress left the open
 * range 0 to 1, are removed and told to StartBuild. RestoreBuildings re-places every saved
 * construction of the current map layer through PlaceBuilding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core.scene;
using core.ui;
using general;
using general.managers.prefabs;
using general.managers.saves;
using logic;
using logic.crafting.data;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using Utilities.tools;
using world.building.data;
using world.building.scene;
using world.data;
using world.land;
using world.land.environment.build.data;
using world.power;
using Vector3 = UnityEngine.Vector3;

namespace general.managers {
    public class BuildingManager {
        /// <summary>
        /// Set by the first constructor call only.
        /// </summary>
        public static BuildingManager I;
        public BuildingSize currentSize;

        private int2 _selectedMainCoord;
        public int2 SelectedMainCoord => _selectedMainCoord;

        private int2 _selectedNodeCoords;
        public int2 SelectedNodeCoords => _selectedNodeCoords;

        public BuildingManager() {
            if (I != null) return;
            I = this;
            _buildingPlanStorage = DataPrefabManager.I.buildingPlanStorage;
            Ticker.OnTick += Update;
        }

        #region Construction Site

        /// <summary>
        /// Blueprints under active construction, mapped to their latest construction state.
        /// </summary>
        private readonly Dictionary<BuildingBlueprint, ConstructionState> _constructionStateDict = new();
        /// <summary>
        /// Blueprints flagged during a tick, removed from the dictionary and restarted once the
        /// tick's pass is over.
        /// </summary>
        private readonly List<BuildingBlueprint> _blueprintIterationComplete = new();

        private void Update() {
            // The pass works on a snapshot because ConstructionBuildProcess writes new values into
            // the dictionary, which would break a direct enumeration.
            var pairArray = _constructionStateDict.ToArray();
            for (int i = 0; i < pairArray.Length; i++)
                ConstructionBuildProcess(pairArray, i);

            if (_blueprintIterationComplete.Count > 0) {
                // The key check makes a blueprint flagged twice, or already stopped, get removed
                // and restarted only once.
                for (int i = 0; i < _blueprintIterationComplete.Count; i++) {
                    if (_constructionStateDict.ContainsKey(_blueprintIterationComplete[i])) {
                        _constructionStateDict.Remove(_blueprintIterationComplete[i]);
                        Debug.Log($"Blueprint {_blueprintIterationComplete[i].gameObject.name} iteration complete, removing from dictionary", _blueprintIterationComplete[i]);
                        _blueprintIterationComplete[i].StartBuild();
                    }
                }

                _blueprintIterationComplete.Clear();
            }
        }

        /// <summary>
        /// Advances one construction entry by a frame, or flags it to leave the dictionary when no
        /// player is present or its item is not in progress.
        /// </summary>
        private void ConstructionBuildProcess(KeyValuePair<BuildingBlueprint, ConstructionState>[] kvpArray, int i) {
            KeyValuePair<BuildingBlueprint, ConstructionState> kvp = kvpArray[i];
            if (!kvp.Key.HasPlayer) {
                _blueprintIterationComplete.TryAdd(kvp.Key);
                return;
            }

            float progress = 0;
            ConstructionState curCS = kvp.Value;       
            BuildingPlan plan = kvp.Key.GetPlan();

            float baseProgress = curCS.currentItemProgress;
            
            // Only progress strictly between 0 and 1 advances: at 0.5 with buildTimePerItem 2 and
            // deltaTime 0.02 it becomes 0.51. Progress clamped to 1 on one tick is flagged on the
            // next and reset to 0, and StartBuilding seeds 0.001 so a fresh item passes this test.
            if (baseProgress is > 0 and < 1f) {            
                progress = Mathf.Clamp01(curCS.currentItemProgress + (Time.deltaTime / plan.buildTimePerItem));
                Debug.Log($"Current build Progress: {$"{progress}".Col(Color.HSVToRGB(0.33f * progress, 0.8f, 1))}, base progress: {curCS.currentItemProgress}");
            }
            else {
                _blueprintIterationComplete.TryAdd(kvp.Key);
                progress = 0;
            }

            curCS.currentItemProgress = progress;
            // Listeners get the new progress each tick, including the 0 written when an item ends.
            kvp.Key.events.OnProgressChangeInvoke(progress);
            _constructionStateDict[kvp.Key] = new ConstructionState(curCS, progress);

            // Counts as complete when every one of the plan's components appears among the built-in
            // resource entries, matched with the element equality of the Intersect call.
            if (curCS.builtInResources.Intersect(plan.BuildComponents).Count() == plan.BuildComponents.Length) {
                curCS.isComplete = true;
                curCS.builtInResources = null;
                Debug.Log($"Construction of {plan.nameLocale} complete! Construction State:\n{curCS}");
            }

            // The state is saved every tick, keyed by map layer and the blueprint's coordinate
            // pair.
            SaveSystem.SetConstructionState(WorldManager.I.CurrentMapLayerKey, curCS, kvp.Key.CoordPair());
        }

        #endregion

        #region Plans and selection

        /// <summary>
        /// Keeps only plans whose size equals currentSize and returns the result of Copy for each,
        /// so callers do not hold the stored plan objects.
        /// </summary>
        public BuildingPlan[] GetBuildingPlans() {
            var resultList = new System.Collections.Generic.List<BuildingPlan>();
            for (int i = 0; i < _buildingPlanStorage.BuildingPlans.Length; i++) {
                var plan = _buildingPlanStorage.BuildingPlans[i];
                if (plan.size == currentSize)
                    resultList.Add(plan.Copy());
            }
            return resultList.ToArray();
        }

        /// <summary>
        /// Stores the selection as given, with no check that the tile or node exists.
        /// </summary>
        public void SetSelectedCoord(int2 tileCoords,
            int2 nodeCoords) {
            _selectedMainCoord = tileCoords;
            _selectedNodeCoords = nodeCoords;
        }

        #endregion

        #region Build

        private readonly BuildingPlanStorageScr _buildingPlanStorage;

        /// <summary>
        /// Instantiates the plan's prefab as a child of the target tile at the tile's position and
        /// rotation, then has the ground root record it and hides the build UI when the canvas
        /// exists. restore is passed on unchanged to the ground root.
        /// </summary>
        public void PlaceBuilding(BuildingPlan buildingPlan,
            ConstructionState constructionState, bool restore) {
            var bp = buildingPlan.Copy();

            var mainCoord = constructionState.tileCoord;
            var physCoord = constructionState.nodeCoord;
            
            var targetTile = WorldManager.I.groundRoot.TileDb[mainCoord];
            var tileTransform = targetTile.Tf;
            var building = UnityEngine.Object.Instantiate(bp.prefab,
                tileTransform.position, tileTransform.rotation, tileTransform);

            BuildingBlueprint bpRoot = null;
            // Only small buildings are moved to a node inside the tile and can become blueprints.
            // Larger ones stay at the tile origin and get no blueprint. A finished one gets its
            // coordinates, as StartBuilding hands them on.
            if (bp.size == BuildingSize.Small) {
                building.transform.position = targetTile.GetPhysSquareCoord(physCoord);

                if (!constructionState.isComplete)
                    bpRoot = building.AddComponent<BuildingBlueprint>();
                else
                    building.transform.FindTransform("Behaviours").GetComponents<IBuildingCoords>()
                        .ForEach(b => b.SetCoords(mainCoord, physCoord));
            }
            
            // bpRoot is set only for an unfinished small building; the second test uses Unity's
            // check for a destroyed component.
            if (bpRoot != null && bpRoot)
                bpRoot.Setup(bp, false, constructionState.builtInResources, mainCoord, physCoord, WorldManager.I.CurrentMapLayerKey);

            WorldManager.I.groundRoot.PlaceBuilding(mainCoord, physCoord, constructionState, restore);

            if (GameCanvasScript.instance)
                GameCanvasScript.instance.HideBuildUi();

            Debug.Log("Building Placed");
        }

        /// <summary>
        /// The ground root argument is not read; states come from the save of the current map
        /// layer.
        /// </summary>
        public void RestoreBuildings(GroundRoot obj) {
            Debug.Log("Try to restore Buildings");

            var constructionBuildings = SaveSystem.GetConstructionStates(WorldManager.I.CurrentMapLayerKey);
            Debug.Log($"Placed Constriction Buildings [{constructionBuildings.Length}]");
            constructionBuildings.ForEach(RestoreConstruction);
        }

        #endregion

        #region Supply outer buildings

        /// <summary>
        /// Checks run in a fixed order: no player or no saved state id does nothing; a finished
        /// state swaps the blueprint for the real prefab; progress above 0 resumes tracking;
        /// otherwise one ingredient is taken and a new item starts.
        /// </summary>
        public void StartBuilding(BuildingBlueprint constructionSite,
            Action<float> onBuildProgress) {
            Debug.Log($"Start Building Structure, has Player: {constructionSite.HasPlayer.ColBool()}");

            if (!constructionSite.HasPlayer) return;
                    
            var buildingLocation = constructionSite.CoordPair();
            var constr = SaveSystem.GetConstructionState(constructionSite.mapLayerKey, buildingLocation);

            if (constr.id.IsNullOrEmpty()) return;

            if (constr.isComplete) {
                var tileCoord = constr.tileCoord;
                var nodeCoord = constr.nodeCoord;
                var targetTile = WorldManager.I.groundRoot.TileDb[tileCoord];
                Transform tileTf = targetTile.Tf;

                var bp = constructionSite.GetPlan();
                var building = UnityEngine.Object.Instantiate(bp.prefab,
                    tileTf.position, tileTf.rotation, tileTf);

                if (bp.size == BuildingSize.Small) {
                    building.transform.position = targetTile.GetPhysSquareCoord(nodeCoord);
                }

                // The blueprint is destroyed once the finished prefab exists, so the site never
                // stands empty.
                UnityEngine.Object.Destroy(constructionSite.gameObject);

                var buildingCoords = building.transform.FindTransform("Behaviours").GetComponents<IBuildingCoords>();

                // The finished building's behaviours get the blueprint's coordinate pair, not the
                // saved state's coordinates.
                if (buildingCoords.Length > 0)
                    buildingCoords.ForEach(b => b.SetCoords(buildingLocation.a, buildingLocation.b));

                return;
            }

            if (constr.currentItemProgress > 0) {
                // Resuming puts the saved state back into the dictionary unchanged and reports its
                // progress, without taking a new ingredient.
                _constructionStateDict[constructionSite] = constr;
                onBuildProgress?.Invoke(constr.currentItemProgress);
                return;
            }

            if (constructionSite.TryTakeIngredients(out ResMatType matType)) {
                var newCons = NewBuiltInConstructionState(constructionSite, matType);
                // 0.001 matches the progress stored in the new state, so the first Update tick
                // treats the item as running.
                onBuildProgress?.Invoke(0.001f);
                SaveSystem.SetConstructionState(WorldManager.I.CurrentMapLayerKey, newCons, buildingLocation);
                _constructionStateDict[constructionSite] = newCons;
            }
        }
        
        /// <summary>
        /// Adds one unit of the taken material to the saved built-in resources: Wood 2 plus Wood
        /// gives Wood 3, while Wood 2 plus Stone gives Wood 2 and Stone 1. The matching entry is
        /// replaced in the array read from the save; a new material gets a longer array with the
        /// old entries copied first.
        /// </summary>
        private static ConstructionState NewBuiltInConstructionState(BuildingBlueprint constructionSite,
            ResMatType matType) {
            var cons = SaveSystem.GetConstructionState(constructionSite.mapLayerKey, constructionSite.CoordPair());
            var builtInResources = cons.builtInResources;
            var nrb = cons.builtInResources;
            var arrLen = builtInResources.Length;
            nrb = cons.builtInResources;
            bool achieved = false;

            for (int i = 0; i < arrLen; i++) {
                if (builtInResources[i].matType == matType) {
                    builtInResources[i] = new RecipeComponent(matType, builtInResources[i].amount + 1);
                    achieved = true;
                    nrb = builtInResources;
                    break;
                }
            }

            if (!achieved) {
                nrb = new RecipeComponent[arrLen + 1];
                for (int i = 0; i < arrLen; i++)
                    nrb[i] = builtInResources[i];
                nrb[arrLen] = new RecipeComponent(matType, 1);
            }


            // The new state is never complete and starts at progress 0.001; completion is decided
            // later by ConstructionBuildProcess.
            var newCons = new ConstructionState(cons.id, cons.tileCoord, cons.nodeCoord,
                false, 0.001f, nrb);
            constructionSite.events.OnBuiltInChanged(nrb);
            return newCons;
        }

        /// <summary>
        /// Only stops tick updates; the saved construction state stays as it is and can be resumed
        /// by StartBuilding.
        /// </summary>
        public void ForceStopConstruction(BuildingBlueprint buildingBlueprint) {
            if (_constructionStateDict.ContainsKey(buildingBlueprint))
                _constructionStateDict.Remove(buildingBlueprint);
        }

        #endregion

        /// <summary>
        /// Places the first plan whose id matches the saved state, as a restore; a state with no
        /// matching plan places nothing.
        /// </summary>
        private void RestoreConstruction(ConstructionState cb) {
            Debug.Log($"Construction stats: {cb}");
            for (int i = 0; i < _buildingPlanStorage.BuildingPlans.Length; i++) {
                var bp = _buildingPlanStorage.BuildingPlans[i];

                if (bp.id == cb.id) {
                    PlaceBuilding(bp.Copy(), cb, true);
                    return;
                }
            }
        }
    }
}
