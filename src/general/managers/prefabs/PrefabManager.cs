/*
 * Loads prefabs and a material from Resources into fields of shared manager instances. Each
 * subclass lists one loader coroutine per asset in SetList, and the base constructor builds that
 * list and counts it. LoadPrefabs_C runs the entries one after another, advancing cnt after each,
 * and then sets isLoaded. A field stays null until its entry has run, so callers should wait for
 * isLoaded or for cnt to pass that entry's index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using core.x.prop;
using UnityEngine;
using Utilities;
using Object = UnityEngine.Object;

namespace general.managers.prefabs
{
    public class MaterialPrefabManager : PrefabManagerBase
    {
        /// <summary>
        /// Created on the first access to pmInst rather than when the type loads.
        /// </summary>
        private static Utilities.tools.InstanceMaker<MaterialPrefabManager> _pmInst;
        private static Utilities.tools.InstanceMaker<MaterialPrefabManager> pmInst => 
            _pmInst ?? (_pmInst = new Utilities.tools.InstanceMaker<MaterialPrefabManager>());
        public static MaterialPrefabManager I => pmInst.I;
        public Material blueprint;

        /// <summary>
        /// A single entry for the blueprint material. Its path has no Assets/Resources prefix or
        /// extension, so the path formatting leaves it unchanged.
        /// </summary>
        protected override List<IEnumerator> SetList() =>
            new List<IEnumerator>
            {
                LoadCoroutine_C<Material>(itm => blueprint = itm, "ResPrefabs/ResPrMaterials/Blueprint Mat")
            };
    }

    public class PrefabManager : PrefabManagerBase
    {
        /// <summary>
        /// Each public field below is assigned by exactly one handler in SetList and holds the
        /// loaded asset returned by Resources.Load. It stays null until that entry runs.
        /// </summary>
        public ui.trackers.ResourcePinPoint pinPoint;
        public ui.trackers.ConfigurableTracker interPinPoint;
        public ui.gameInterface.inventory.PlayerBackpack backpackUi;
        public world.building.ui.BuildingFooterUi buildUi;
        public ui.notice.ConfirmationNoticeLocalized confirmNotice;
        public ui.trackers.ConfigurableTrackerNode confNodeBranch;
        public ui.trackers.nodes.ResourcePinPointNode resPpNode;
        public ui.trackers.nodes.GenericPinPointNode genericPpNode;
        public ui.trackers.nodes.StoragePinPointNode storagePpNode;
        public ui.trackers.nodes.CraftMachinePinPointNode craftPpNode;
        public ui.inventory.StorageBackPack storageUi;
        public ui.crafting.CraftMachineUi craftingMachineUserInterface;
        public ui.crafting.CraftMachineUi workbenchUserInterface;
        public ui.inventory.ResourceItemElement resourceUiItem;
        public ui.inventory.ResourceItemElement resourceUiItemV;
        public ui.inventory.ResourceItemElement resourceUiItemHG;
        public RectTransform recipeFiller;
        public RectTransform catalogueSeparator;
        public RectTransform recipeStatsBlock;
        public ui.common.separators.TextHeaderSep catalogueSeparatorText;
        public world.building.scene.ColliderSelector tileSelectCube;
        public ui.building.BuildingCatalogueUi buildCatalogueUi;
        public GameObject buildCatalogueElement;
        public ui.building.BuidingConstructionHeaderMono buildConstructionHeader;
        public ui.trackers.nodes.ConstructionPinPointNode constructionPin;
        /// <summary>
        /// These properties have non-public setters. Only the loader lambdas in this class can set
        /// them, or for CustomProgPpNode, also a subclass.
        /// </summary>
        public ui.trackers.nodes.CustomizablePinPointNode CustomPpNode { get; private set; }
        public ui.trackers.nodes.CustomizableProgressPinPointNode CustomProgPpNode { get; protected set; }
        public ui.gameInterface.powSwitch.UiBatteryHeader UiQuestBatteryHeader { get; private set; }
        public ui.gameInterface.powSwitch.UiQuestFridgeHeader QuestFridgeHeader { get; private set; }
        public ui.gameInterface.powSwitch.UiSleepHeader QuestSleepHeader { get; private set; }
        

        /// <summary>
        /// The field initializer creates the instance when the type is first used, so the ?? branch
        /// in pmInst acts only if this field is null.
        /// </summary>
        private static Utilities.tools.InstanceMaker<PrefabManager> _pmInst =
            new Utilities.tools.InstanceMaker<PrefabManager>();

        private static Utilities.tools.InstanceMaker<PrefabManager> pmInst =>
            _pmInst ?? (_pmInst = new Utilities.tools.InstanceMaker<PrefabManager>());

        public static PrefabManager I
        {
            get { return pmInst.I; }
        }

        protected override List<IEnumerator> SetList()
        {
            // Order here is load order. LoadPrefabs_C uses the current cnt value as the index, so
            // entry 0 (PinPoint) loads first and QuestSleepHeader last. Paths are written either
            // relative to Resources or as full Assets paths, and LoadCoroutine_C reduces both
            // forms to the same Resources-relative name.
            return new List<IEnumerator>
            {
                LoadCoroutine_C<ui.trackers.ResourcePinPoint>(itm => pinPoint = itm,
                    "Prefabs/Ui/PinPoint"),
                LoadCoroutine_C<ui.trackers.ConfigurableTracker>(itm => interPinPoint = itm,
                    "Prefabs/Ui/Inter PinPoint"),
                LoadCoroutine_C<ui.gameInterface.inventory.PlayerBackpack>(
                    itm => backpackUi = itm,
                    "Assets/Resources/ResPrefabs/ResPrUi/PlayerBackPackOverlay.prefab"),
                LoadCoroutine_C<world.building.ui.BuildingFooterUi>(itm => buildUi = itm,
                    "Assets/Resources/ResPrefabs/ResPrUi/Building Ui Overlay.prefab"),
                //INVENTORY ITEMS
                LoadCoroutine_C<ui.inventory.ResourceItemElement>(itm => resourceUiItem = itm,
                    "Assets/Resources/ResPrefabs/ResPrUi/ResourceItem_Ui_Element.prefab"),
                LoadCoroutine_C<ui.inventory.ResourceItemElement>(itm => resourceUiItemV = itm,
                    "Assets/Resources/ResPrefabs/ResPrUi/ResourceItem_Ui_Element_V Variant.prefab"),
                LoadCoroutine_C<ui.inventory.ResourceItemElement>(itm => resourceUiItemHG = itm,
                    "Assets/Resources/ResPrefabs/ResPrUi/ResourceItem_Ui_Element_HG Variant.prefab"),
                LoadCoroutine_C<RectTransform>(itm => recipeFiller = itm, 
                    "Assets/Resources/ResPrefabs/ResPrUi/RecipeUi/RecipeFiller.prefab"),
                LoadCoroutine_C<RectTransform>(itm => catalogueSeparator = itm, 
                    "Assets/Resources/ResPrefabs/ResPrUi/RecipeUi/CatalogueV_sep.prefab"),
                LoadCoroutine_C<ui.common.separators.TextHeaderSep>(itm => catalogueSeparatorText = itm, 
                    "Assets/Resources/ResPrefabs/ResPrUi/RecipeUi/CatalogueV_sep_Text.prefab"),
                LoadCoroutine_C<RectTransform>(itm => recipeStatsBlock = itm, 
                    "Assets/Resources/ResPrefabs/ResPrUi/RecipeStats.prefab"),
                LoadCoroutine_C<ui.notice.ConfirmationNoticeLocalized>(itm => confirmNotice = itm,
                    "Assets/Resources/Prefabs/Ui/Notice/WarningNotice.prefab"),
                LoadCoroutine_C<ui.trackers.ConfigurableTrackerNode>
                    (itm => confNodeBranch = itm,
                        "Assets/Resources/Prefabs/Ui/Branch PinPoint.prefab"),
                LoadCoroutine_C<ui.trackers.nodes.ResourcePinPointNode> (itm => resPpNode = itm,
                        "Assets/Resources/Prefabs/Ui/InterNodes/Res_InterNode.prefab"), 
                LoadCoroutine_C<ui.trackers.nodes.CustomizablePinPointNode> 
                    (itm => CustomPpNode = itm,
                        "Assets/Resources/Prefabs/Ui/InterNodes/Custom_Pinpoint_Node Variant.prefab"),
                LoadCoroutine_C<ui.trackers.nodes.GenericPinPointNode> (itm => genericPpNode = itm,
                        "Assets/Resources/Prefabs/Ui/InterNodes/Gen_InterNode.prefab"),
                LoadCoroutine_C<ui.trackers.nodes.StoragePinPointNode> (itm => storagePpNode = itm,
                        "Assets/Resources/Prefabs/Ui/InterNodes/Storage_InterNode.prefab"),
                LoadCoroutine_C<ui.inventory.StorageBackPack> (itm => storageUi = itm,
                        "Assets/Resources/ResPrefabs/ResPrUi/StorageBackPack_Ui.prefab"),
                LoadCoroutine_C<ui.trackers.nodes.CraftMachinePinPointNode> (itm => craftPpNode = itm,
                        "Assets/Resources/Prefabs/Ui/InterNodes/CraftMachine_InterNode.prefab"),
                LoadCoroutine_C<ui.crafting.CraftMachineUi> (itm => craftingMachineUserInterface = itm,
                        "Assets/Resources/ResPrefabs/ResPrUi/ForgeCraftMachine_Ui.prefab"),
                LoadCoroutine_C<ui.crafting.CraftMachineUi> (itm => workbenchUserInterface = itm,
                        "Assets/Resources/ResPrefabs/ResPrUi/WorkbenchCraftMachine_Ui.prefab"),
                LoadCoroutine_C<world.building.scene.ColliderSelector> (itm => tileSelectCube = itm,
                        "Assets/Resources/ResPrefabs/ResPrWorld/Tile_Select_Cube.prefab"),
                LoadCoroutine_C<ui.building.BuildingCatalogueUi> (itm => buildCatalogueUi = itm,
                        "Assets/Resources/ResPrefabs/ResPrUi/Headers/Building Ui Header.prefab"),
                LoadCoroutine_C<GameObject> (itm => buildCatalogueElement=itm,
                        "Assets/Resources/ResPrefabs/ResPrUi/Building/Build_CatalogueElement.prefab"),
                LoadCoroutine_C<ui.building.BuidingConstructionHeaderMono>(itm=>buildConstructionHeader = itm,
                        "Assets/Resources/ResPrefabs/ResPrUi/Building/BuildingConstructuionScreen.prefab"),
                LoadCoroutine_C<ui.trackers.nodes.ConstructionPinPointNode>(itm => constructionPin = itm,
                        "Assets/Resources/Prefabs/Ui/InterNodes/Construction_InterNode Variant.prefab"),
                LoadCoroutine_C<ui.trackers.nodes.CustomizableProgressPinPointNode>
                    (itm => CustomProgPpNode = itm,
                        "Assets/Resources/Prefabs/Ui/InterNodes/Custom_Pinpoint_Node_Progress Variant.prefab"),
                LoadCoroutine_C<ui.gameInterface.powSwitch.UiBatteryHeader>
                    (itm => UiQuestBatteryHeader = itm,
                        "Assets/Resources/ResPrefabs/ResPrUi/Headers/Ui_Quest_Battery.prefab"),
                LoadCoroutine_C<ui.gameInterface.powSwitch.UiQuestFridgeHeader>
                    (itm => QuestFridgeHeader = itm,
                        "Assets/Resources/ResPrefabs/ResPrUi/Headers/Ui_Quest_Fridge.prefab"),
                LoadCoroutine_C<ui.gameInterface.powSwitch.UiSleepHeader>
                    (itm => QuestSleepHeader = itm,
                        "Assets/Resources/ResPrefabs/ResPrUi/Headers/Ui_Quest_Sleep.prefab")
            };
        }
    }

    public abstract class PrefabManagerBase
    {
        /// <summary>
        /// Called from the base constructor, before any derived constructor body runs. Overrides
        /// should therefore only build the coroutine list; the lambdas capture this and assign
        /// fields later, when the coroutines run.
        /// </summary>
        protected abstract List<IEnumerator> SetList();
        protected List<IEnumerator> loadList;
        public int amt;
        /// <summary>
        /// Counts finished entries during LoadPrefabs_C. Its value is also the index of the entry
        /// currently running.
        /// </summary>
        public AVar<int> cnt = new AVar<int>(0);
        public bool isLoaded;

        /// <summary>
        /// amt is fixed here from the list size, so entries added to loadList later are not
        /// counted.
        /// </summary>
        protected PrefabManagerBase()
        {
            loadList = SetList();
            amt = loadList.Count;
        }

        /// <summary>
        /// As an iterator method, nothing here runs until the coroutine is first advanced. The
        /// handler then receives the loaded asset.
        /// </summary>
        protected IEnumerator LoadCoroutine_C<T>(Action<T> handler, string path) where T : Object
        {
            // Resources.Load expects a path relative to a Resources folder with no extension. For
            // example, "Assets/Resources/Prefabs/Ui/Notice/WarningNotice.prefab" becomes
            // "Prefabs/Ui/Notice/WarningNotice".
            var formattedPath = path
                                .Replace(".prefab", "")
                                .Replace("Assets/Resources/", "")
                                .Replace(".asset", "")
                                .Replace(".asset", "");
            Debug.Log("Try Load " + formattedPath.Col(System.Drawing.Color.Green) + $" <{typeof(T).Col(System.Drawing.Color.DarkOrchid)}> prefab");
            // Resources.Load is synchronous: it returns the asset, or null, within this same call.
            T prefabInstance = Resources.Load<T>(formattedPath);

            while (prefabInstance == null)
            {
                yield return null;
            }

            Debug.Log($"Loaded {prefabInstance.Col(Utilities.ClrUtil.Object)} prefab");
            // The handler writes the asset into the manager field chosen in SetList.
            handler?.Invoke(prefabInstance);
        }

        /// <summary>
        /// Meant to run as a Unity coroutine. Yielding each stored IEnumerator makes Unity run it
        /// to completion before the loop continues, so assets load strictly in list order.
        /// </summary>
        public IEnumerator LoadPrefabs_C(Action<float> progHandler = null)
        {
            cnt.Set(0);
            while (cnt.Get() < amt)
            {
                yield return loadList[cnt.Get()];
                cnt.Inc(1);
            }

            // Set only after every entry has finished and cnt has reached amt.
            isLoaded = true;
            cnt.Destroy();
        }
    }
}
