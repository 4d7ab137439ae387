/*
 * Defines building plans as serializable data, extensions that turn a plan into a crafting recipe
 * with some components already paid, and a ScriptableObject asset holding the plans.
 * BuildComponents hands out a new array of new component values on each read, so callers cannot
 * change the stored components through it. The asset's two context-menu commands pass a callback
 * and the plan count to RandIdGen.Do. One callback fills only empty ids and the other overwrites
 * every id.
 */
using System;
using System.Linq;
using Utilities;
using logic.crafting.data;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Localization;
using Utilities.tools.web;
using Debug = UnityEngine.Debug;
using Color = System.Drawing.Color;

namespace world.land.environment.build.data
{
    [Serializable]
    public struct BuildingPlan
    {
        public string name;
        public LocalizedString nameLocale;
        public Sprite icon;
        public string subName;
        public BuildingSize size;
        public string researchNeeded;
        /// <summary>
        /// Keeps values stored under the old field name buildTime when existing assets load.
        /// </summary>
        [FormerlySerializedAs("buildTime")] 
        public int buildTimePerItem;
        [SerializeField] 
        private RecipeComponent[] buildComponents;

        public string id;
        [Header("Prefab")]
        public GameObject prefab;

        /// <summary>
        /// Per-item time multiplied by the summed amounts of all components; for example 3 per item
        /// with components of 4 and 6 gives 3 * 10 = 30.
        /// </summary>
        public int BuildTimeTotal => buildTimePerItem * buildComponents.Sum(component => component.amount);
        public RecipeComponent[] BuildComponents
        {
            get
            {
                var len = buildComponents.Length;
                var output = new RecipeComponent[len];
                for (var i = 0; i < len; i++)
                {
                    var c = buildComponents[i];
                    output[i] = new RecipeComponent(c.matType, c.amount);
                }

                return output;
            }
        }

        public BuildingPlan(string name, LocalizedString nameLocale, 
                            Sprite icon, string subName, 
                            BuildingSize size, string researchNeeded,
                            int buildTimePerItem, RecipeComponent[] buildComponents, string id,
                            GameObject prefab)
        {
            this.name = name;
            this.nameLocale = nameLocale;
            this.icon = icon;
            this.subName = subName;
            this.size = size;
            this.researchNeeded = researchNeeded;
            this.buildTimePerItem = buildTimePerItem;
            this.buildComponents = buildComponents;

            this.id = id;

            this.prefab = prefab;
        }

        /// <summary>
        /// Prints the struct's type name, from ValueType.ToString, followed by the localized name
        /// reference.
        /// </summary>
        public override string ToString() => $"{base.ToString()}" +
                                             $"\n NameLocale: {nameLocale}";
    }

    public static class BuildingPlanExt
    {
        /// <summary>
        /// Starts from copies of the plan's components and subtracts every matching
        /// except-component, clamping at zero. For example, a plan needing 10 wood with
        /// except-components of 4 wood and 8 wood yields 0 wood, since 10 - 4 = 6 and then 6 - 8 is
        /// clamped to 0. Unmatched components keep their full amount, and the order follows the
        /// plan.
        /// </summary>
        public static CraftingRecipe AsRecipe(this BuildingPlan plan, params RecipeComponent[] exceptComponents)
        {
            var intake = new RecipeComponent[plan.BuildComponents.Length];
            for (var index = 0; index < intake.Length; index++)
            {
                intake[index] = new RecipeComponent(plan.BuildComponents[index].matType, plan.BuildComponents[index].amount);
                Debug.Log($"[{"START BUILD".Col(Color.Orange)}] Subtracted component [{index}]: {intake[index]}");
            }

            var i = 0;
            for (var index = 0; index < intake.Length; index++)
            {
                i = 0;
                while (i < exceptComponents.Length)
                {
                    if (intake[index].matType == exceptComponents[i].matType)
                    {
                        var amountBefore = intake[index].amount;
                        intake[index] = 
                            new RecipeComponent(intake[index].matType, Mathf.Max(0, intake[index].amount - exceptComponents[i].amount));
                        Debug.Log($"[{"START BUILD".Col(Color.Orange)}] Subtracted component amount: {amountBefore}, except component amount: {exceptComponents[i].amount}, end amount: {intake[index]}");
                    }

                    i++;
                }
            }

            // One array serves as both intake and result, so the recipe yields exactly what it
            // consumes after subtraction. Its production time is the per-item time, not
            // BuildTimeTotal.
            return new CraftingRecipe { intake = intake, result = intake, productionTime = plan.buildTimePerItem};
        }
        /// <summary>
        /// BuildComponents already returns a fresh array, so the copy does not share component
        /// storage with the original; icon, prefab and locale references are shared.
        /// </summary>
        public static BuildingPlan Copy(this BuildingPlan plan) => new BuildingPlan(plan.name, plan.nameLocale, plan.icon, plan.subName,
            plan.size, plan.researchNeeded, plan.buildTimePerItem, plan.BuildComponents, plan.id,plan.prefab);
    }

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
        
        private void SetIdsToBuildingPlans(string[] ids)
        {
            // Bounded by the shorter of the two arrays, and plans that already have an id keep it.
            for (var i = 0; i < Mathf.Min(ids.Length, buildingPlans.Length); i++)
            {
                var plan = buildingPlans[i];
                if (plan.id.IsNullOrEmpty())
                    plan.id = ids[i];

                // BuildingPlan is a struct, so the edited copy must be written back into the array
                // for the change to stick.
                buildingPlans[i] = plan;
            }
        }

        private void SetReplaceIdsToBuildingPlans(string[] ids)
        {
            // Overwrites ids by position, one per entry in ids.
            for (var i = 0; i < ids.Length; i++)
            {
                var plan = buildingPlans[i];
                plan.id = ids[i];

                buildingPlans[i] = plan;
            }
        }
    }
}
