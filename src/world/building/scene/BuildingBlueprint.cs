/*
 * Turns a placed building plan into an interactive construction site. Setup paints unfinished
 * sites with the blueprint material, records coordinates and map layer, and creates one
 * type-limited virtual backpack that serves as both emitter and receiver. Its per-type limits are
 * the plan's components minus those already built in. TryTakeIngredients pulls materials one unit
 * at a time. StartBuild hands the site to BuildingManager with a progress callback raised through
 * ConstructionEvents, the event hub that also tracks player presence.
 */
using Unity.Mathematics;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Localization;
using UnityEngine.Serialization;
using Utilities;
using Utilities.tools;
using world.building.data;
using world.data;
using general.managers;
using general.managers.prefabs;
using logic;
using logic.crafting.data;
using ui.trackers.nodes;
using world.land.environment;
using world.land.environment.build.data;
using world.land.environment.craft.subsys;
using world.land.environment.enums;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace world.building.scene
{
    /// <summary>
    /// Each Sub method adds the handler when sub is true and removes it otherwise; the Invoke
    /// methods do nothing when nobody is subscribed.
    /// </summary>
    public class ConstructionEvents : IDisposable
    {
        public event Action<bool> OnPlayerPresent;
        public event Action<float> OnProgressChange;
        public event Action<RecipeComponent[]> OnBuiltInChange;

        public void OnProgressChangeSub(Action<float> buildProgInvoke, bool sub = true)
        {
            if (sub)
            {
                OnProgressChange += buildProgInvoke;
            }
            else
            {
                OnProgressChange -= buildProgInvoke;
            }
        }

        public void OnProgressChangeInvoke(float buildProg) => OnProgressChange?.Invoke(buildProg);

        public void OnPlayerPresentInvoke(bool b) => OnPlayerPresent?.Invoke(b);

        public void OnPlayerPresentSub(Action<bool> handler, bool sub = true)
        {
            if (sub) {
                OnPlayerPresent += handler;
            }
            else {
                OnPlayerPresent -= handler;
            }
        }

        public void Dispose()
        {
        }

        public void OnBuiltInChanged(RecipeComponent[] resType)
        {
            OnBuiltInChange?.Invoke(resType);
        }

        public void OnBuiltInChangeSub(Action<RecipeComponent[]> handler, bool sub = true)
        {
            if (sub)
            {
                OnBuiltInChange += handler;
            }
            else
            {
                OnBuiltInChange -= handler;
            }
        }
    }
    public class BuildingBlueprint : InterObjectWithUi, INeedPerson
    {
        /// <summary>
        /// OnDestroy sets this to null, so it must not be used after the object is destroyed.
        /// </summary>
        public ConstructionEvents events = new ConstructionEvents();
        public string mapLayerKey => _mapLayerKey;

        private BuildingPlan _plan;
        private MeshRenderer[] _meshRenderers = null;

        private VirtualBackpackBase _vbp;

        public RecipeComponent[] builtInComponents { get; private set; }

        public bool HasPlayer => _hasPerson;

        private int2 _tileCoords;
        private int2 _nodeCoords;
        private string _mapLayerKey;

        [SerializeField, Header("Debug")] 
        private LocalizedString localeName;

        private bool _hasPerson;

        /// <summary>
        /// Setup's material loop reads this renderer array, so Init must have run first; destroying
        /// the Behaviours child removes its components too.
        /// </summary>
        protected override void Init()
        {
            _meshRenderers = GetComponentsInChildren<MeshRenderer>();
            Destroy(tf.FindTransform("Behaviours").gameObject);
        }

        public override InterObjectType GetInterType() => InterObjectType.ConstructionSite;

        protected override PinPointNodeBase PinPointNode()
        {
            return PrefabManager.I.constructionPin;
        }

        public override VirtualBackpackBase[] GetBackpackStorages()
        {
            return new VirtualBackpackBase[] {
                _vbp
            };
        }

        public override string GetObjName() => "Build";

        protected override InterObject GetObject() => this;

        /// <summary>
        /// Only unfinished sites get the blueprint material and record builtInItems; for a complete
        /// site builtInComponents keeps its earlier value. total sums every amount in the plan
        /// regardless of what is already built, so components of 4 and 6 give 10.
        /// </summary>
        public void Setup(BuildingPlan plan, bool isComplete, RecipeComponent[] builtInItems, int2 tileCoord, int2 nodeCoord, string currentMapLayerKey)
        {
            if (!isComplete)
            {
                for (int i = 0; i < _meshRenderers.Length; i++)
                {
                    _meshRenderers[i].material = MaterialPrefabManager.I.blueprint;
                }

                builtInComponents = builtInItems;
                Debug.Log($"Set Up Building - BuiltIn Components:\n{builtInComponents.Print("\n")}");
            }

            _plan = plan;
            localeName = _plan.nameLocale;
            int total = 0;
            for (int i = 0; i < _plan.BuildComponents.Length; i++) {
                total += _plan.BuildComponents[i].amount;
            }
            _tileCoords = tileCoord;
            _nodeCoords = nodeCoord;
            _mapLayerKey = currentMapLayerKey;
            _vbp = new VirtualBackpackTypeLimited(GetRecipeLimits(builtInItems), total, 0f,
                $"Construction_Site_{currentMapLayerKey}_{tileCoord}_{nodeCoord}");
            
            // HasPlayer changes only through this handler; calling Setup twice subscribes it
            // twice.
            events.OnPlayerPresentSub(PersonHere);
        }

        private void PersonHere(bool b)
        {
            _hasPerson = b;
        }

        /// <summary>
        /// With nothing built in, the plan's own array is returned. Otherwise each plan component
        /// is reduced by the built-in amount of the same matType, with a later match overwriting an
        /// earlier one. Components left at zero or below are dropped: a plan of 10 A and 5 B with
        /// 10 A built in gives just 5 B.
        /// </summary>
        private RecipeComponent[] GetRecipeLimits(RecipeComponent[] builtInItems)
        {
            if (builtInItems == null || builtInItems.Length == 0)
            {
                return _plan.BuildComponents;
            }
            var list = new List<RecipeComponent>();
            for (int i = 0; i < _plan.BuildComponents.Length; i++)
            {
                RecipeComponent leftItems = _plan.BuildComponents[i];
                for (int j = 0; j < builtInItems.Length; j++)
                {
                    var builtInItem = builtInItems[j];
                    if (_plan.BuildComponents[i].matType == builtInItem.matType)
                    {
                        leftItems = new RecipeComponent(builtInItem.matType,
                            _plan.BuildComponents[i].amount - builtInItem.amount);
                    }
                }

                if (leftItems.amount > 0)
                {
                    list.Add(leftItems);
                }
            }

            Debug.Log($"Building Blueprint Amounts: {list.Print("\n")}");
            return list.ToArray();
        }

        public Sprite BuildingSprite()
        {
            return _plan.icon;
        }

        private void OnDestroy()
        {
            events?.Dispose();
            events = null;
        }

        /// <summary>
        /// Emitter and receiver share one backpack, so delivered materials are the ones
        /// TryTakeIngredients consumes.
        /// </summary>
        protected override VirtualBackpackBase EmitterVbp() => _vbp;

        protected override VirtualBackpackBase ReceiverVbp() => _vbp;

        public BuildingPlan GetPlan()
        {
            return _plan;
        }

        /// <summary>
        /// Raises OnPlayerPresent instead of setting the flag; before Setup subscribes PersonHere,
        /// HasPlayer does not change.
        /// </summary>
        public void HasPerson(bool b)
        {
            events.OnPlayerPresentInvoke(b);
        }

        /// <summary>
        /// Fails with Generic when the summed amounts are zero. Otherwise it removes one unit of
        /// the first key in resItems' enumeration order and reports that type.
        /// </summary>
        public bool TryTakeIngredients(out ResMatType matType)
        {
            Debug.Log($"Start Building, TryTakeIngredients, backpack contents: {_vbp.resItems.Values.Sum()}");
            if (_vbp.resItems.Values.Sum() == 0)
            {
                matType = ResMatType.Generic;
                return false;
            }

            ResMatType takenKey = _vbp.resItems.Keys.First();
            _vbp.RemoveItem(takenKey, 1);
            matType = takenKey;

            return true;
        }

        /// <summary>
        /// Progress from BuildingManager reaches subscribers added through OnProgressChangeSub.
        /// </summary>
        public void StartBuild()
        {
            BuildingManager.I.StartBuilding(this, events.OnProgressChangeInvoke);
        }

        public Pair<int2, int2> CoordPair()
        {
            return new Pair<int2, int2>(_tileCoords, _nodeCoords);
        }
    }
}
