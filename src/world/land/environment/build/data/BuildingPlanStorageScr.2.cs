using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Utilities;
using Utilities.tools.web;

namespace world.land.environment.build.data
{
    [CreateAssetMenu(fileName = "Building_Plan_Storage", menuName = "ScriptableObjects/Storage/Building Plan",
        order = 2)]
    public class BuildingPlanStorageScr : ScriptableObject
    {
        [SerializeField] 
        private BuildingPlan[] buildingPlans;
        public BuildingPlan[] BuildingPlans => buildingPlans;

        [ContextMenu("Generate random IDs")]
        public void GenerateIds() => RandIdGen.Do(SetIdsToBuildingPlans, buildingPlans.Length);

        [ContextMenu("REPLACE random IDs")]
        public void GenerateIdsReplace() => RandIdGen.Do(SetReplaceIdsToBuildingPlans, buildingPlans.Length);
        
        /// <summary>
        /// Fills only plans with an empty id and keeps the ids already set.
        /// </summary>
        private void SetIdsToBuildingPlans(string[] ids)
        {
            for (var i = 0; i < Mathf.Min(ids.Length, buildingPlans.Length); i++)
            {
                var plan = buildingPlans[i];
                if (plan.id.IsNullOrEmpty())
                    plan.id = ids[i];

                buildingPlans[i] = plan;
            }
        }

        /// <summary>
        /// Overwrites every id, so any saved references to the old ids stop matching.
        /// </summary>
        private void SetReplaceIdsToBuildingPlans(string[] ids)
        {
            for (var i = 0; i < ids.Length; i++)
            {
                var plan = buildingPlans[i];
                plan.id = ids[i];

                buildingPlans[i] = plan;
            }
        }
    }
}
