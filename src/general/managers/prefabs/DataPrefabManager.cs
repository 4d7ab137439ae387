using System.Collections;
using System.Collections.Generic;
using data.scriptable;
using logic.crafting.data;
using sound;
using UnityEngine;
using Utilities.tools;
using world.land.environment.build.data;

namespace general.managers.prefabs
{
    public class DataPrefabManager: PrefabManagerBase
    {
        static InstanceMaker<DataPrefabManager> _pmInst;
        static InstanceMaker<DataPrefabManager> pmInst => _pmInst ??= new InstanceMaker<DataPrefabManager>();
        public static DataPrefabManager       I     => pmInst.I;

        
        public ResourceIconSheet resourceIconSheet;
        public SoundStorageScr   themeMusicStorage;
        public SoundStorageScr   systemSoundStorage;
        public RecipeStorageScr  forgeRecipes;
        public RecipeStorageScr  workbenchRecipes;
        public BuildingPlanStorageScr buildingPlanStorage;

        /// <summary>
        /// Each entry pairs a resource path with a setter lambda, and the callback is the only
        /// place the matching field gets assigned.
        /// </summary>
        protected override List<IEnumerator> SetList() =>
            new List<IEnumerator>
            {
                LoadCoroutine_C<ResourceIconSheet>(
                    itm => { resourceIconSheet = itm; }, "DataLists/Resource Icon Sheet"),
                LoadCoroutine_C<SoundStorageScr>(itm => { themeMusicStorage = itm; },
                                               "Sounds/SoundUtility/Sound_Storage_Themes"),
                LoadCoroutine_C<SoundStorageScr>(itm => { systemSoundStorage = itm; },
                                               "Sounds/SoundUtility/Sound_Storage_System"),
                LoadCoroutine_C<RecipeStorageScr>(
                    itm => { forgeRecipes = itm; }, "Crafting/Recipe_Storage_Forge"),
                LoadCoroutine_C<RecipeStorageScr>(
                    itm => { workbenchRecipes = itm; }, "Crafting/Recipe_Storage_Workbench"),
                LoadCoroutine_C<BuildingPlanStorageScr>(
                    itm => { buildingPlanStorage = itm; }, "Assets/Resources/Buildings/Building_Plan_Storage.asset"),
            };
    }
}
