/*
 * Builds and owns the ground grid of one map layer. On Awake it prepares helpers, then either
 * generates fresh tile and resource data and saves it as JSON in SaveSystem.testMap, or rebuilds
 * both from that JSON and the stored resource amounts; it then registers with WorldManager, spawns
 * tiles, rock blockers and resource nodes, bakes the nav mesh and raises OnGroundRootLoaded.
 * _tileData is the model keyed by grid coordinate, and _tileDb holds the spawned tiles under the
 * same keys. PlaceBuilding later marks tiles or nodes taken, clears build markers, rebakes and
 * records the building in the save data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using common.geom;
using data.scriptable;
using general;
using general.managers;
using general.managers.saves;
using general.managers.saves.data;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.AI;
using Utilities;
using Utilities.random;
using Utilities.tools;
using world.building.data;
using world.data;
using world.land.data;
using world.land.environment;
using world.power;
using float2 = Unity.Mathematics.float2;
using float3 = Unity.Mathematics.float3;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using RandomUtilities = Utilities.random.RandomUtilities;

namespace world.land
{
    [RequireComponent(typeof(NavMeshSurface))]
    public class GroundRoot : MonoBehaviour
    {
        public event Action<GroundRoot> OnGroundRootLoaded;
        public WorldLayerDatasheet layerDatasheet;
        [SerializeField] private BaseTile tile;
        [SerializeField] private int2 fieldSize;
        [SerializeField] private ResourceNodeBase resourceNode;
        [SerializeField] private GameObject blockRock;
        /// <summary>
        /// Filled only by InstantiateTile, so it is empty until DrawMap runs and lookups before
        /// that throw KeyNotFoundException.
        /// </summary>
        private Dictionary<int2, BaseTile> _tileDb = new Dictionary<int2, BaseTile>();

        private Dictionary<int2, world.land.data.BaseTileData> _tileData = new Dictionary<int2, world.land.data.BaseTileData>();
        private List<ResourceNodeRunData> _resData = new List<ResourceNodeRunData>();

        private IResourceSetter _resourceSetter = new ResourceSetter();
        private Transform _tf;
        /// <summary>
        /// World units per tile side; tile (2,-1) sits at local (32,0,-16), and BaseTile splits the
        /// side into 4-unit node cells.
        /// </summary>
        public const float TileSize = 16f;
        private NavMeshSurface _navMesh;
        private NavMeshSurface NavMesh => _navMesh ?? (_navMesh = GetComponent<NavMeshSurface>());

        internal Dictionary<int2, BaseTile> TileDb => _tileDb;
        public Dictionary<int2, BaseTileData> TileData => _tileData;

        private RandProb<world.data.ResMatType>[] _surfMatProb;
        private Dictionary<world.data.ResMatType, int> _surfMatAmt;

        private BuildNodeDisplay _nodeDisplay;
        public BuildNodeDisplay NodeDisplay => _nodeDisplay;

        /// <summary>
        /// Save key for current resource amounts; the same key plus "_Start" holds starting
        /// amounts.
        /// </summary>
        private string resourcesKey = "TestMapResources";

        private void Awake()
        {
            // Init comes first because DrawMap uses the transform and nav mesh it caches.
            Init();
            // A null or empty saved map string means a new map is generated; otherwise the saved
            // one is loaded.
            if (general.managers.saves.SaveSystem.testMap.IsNullOrEmpty())
            {
                GenerateMap();
            }
            else
            {
                LoadMap(general.managers.saves.SaveSystem.testMap);
            }

            WorldManager.I.SetCurrentGround(this, "TestMap");
            DrawMap();
            OnGroundRootLoaded?.Invoke(this);
        }

        private void LoadMap(string testMap)
        {
            _tileData.Clear();
            _resData.Clear();
            // Field size, tiles and resource nodes all come from the saved JSON; duplicate tile
            // coords would make ToDictionary throw.
            var gLayerData = JsonUtility.FromJson<GroundLayerData>(testMap);
            fieldSize = gLayerData.fieldSize;
            _tileData = gLayerData.tiles.ToDictionary((t) => t.coord, t2 => t2);

            _resData = gLayerData.resNodeData.ToList();

            var resRunValues = SaveSystem.GetResNodeValues(resourcesKey, "ZeroLevel");
            var resStartValues = SaveSystem.GetResNodeValues(resourcesKey + "_Start", "ZeroLevel");

            foreach (var resRunData in _resData)
            {
                var amount = ResAmountSave.GetAmtByCoords(resRunData.parentCoords, resRunData.coords, resRunValues);
                var startAmt = ResAmountSave.GetAmtByCoords(resRunData.parentCoords, resRunData.coords, resStartValues);
                // A negative stored amount leaves the node's amounts as loaded from the JSON.
                if (amount < 0) continue;
                resRunData.SetAmount(amount, startAmt);
            }
        }

        private void DrawMap()
        {
            // Tiles go first because SpawnBlockers and SpawnResNode look them up in _tileDb; the
            // nav mesh is baked last so it sees every spawned object.
            foreach (var td in _tileData.Values)
            {
                InstantiateTile(td);
            }

            SpawnBlockers();
            InstantiateResourceNodes();
            _navMesh.BuildNavMesh();
        }

        private void GenerateMap()
        {
            SetFieldData();

            // Needs the entries from SetFieldData, since CircleBrush rewrites existing keys;
            // resources are placed after, on the finished layout.
            SetBlockedTiles();

            _resourceSetter.SetResourcesOnField(_tileData, out _resData, fieldSize, layerDatasheet);
            var groundData = new GroundLayerData(fieldSize, _tileData.Values.ToArray(), _resData.ToArray());
            // Each node's starting amount is written twice: as the current amount under
            // "TestMapResources", the default value of resourcesKey, and under the "_Start" key.
            foreach (var rData in _resData)
            {
                SaveSystem.SetResNodeValues(rData.parentCoords, rData.coords, rData.startAmt, "TestMapResources", "ZeroLevel");
                SaveSystem.SetResNodeValues(rData.parentCoords, rData.coords, rData.startAmt, resourcesKey + "_Start", "ZeroLevel");
            }

            Debug.Log("Generated Ground Data: " + groundData.ToJson());
            general.managers.saves.SaveSystem.testMap = groundData.ToJson();

            // Read, extended with both keys and written back through the property.
            var testGroundSaveList = general.managers.saves.SaveSystem.levelResourceList;
            testGroundSaveList.TryAdd(resourcesKey);
            testGroundSaveList.TryAdd(resourcesKey + "_Start");
            general.managers.saves.SaveSystem.levelResourceList = testGroundSaveList;
        }

        private void InstantiateResourceNodes()
        {
            foreach (var resRunData in _resData)
            {
                SpawnResNode(resRunData);
            }

            // Saved after spawning because SpawnResNode blocks each resource node's cell in
            // _tileData, and the JSON must include those blocks.
            SaveGround();
        }


        private void SaveGround()
        {
            var groundData = new GroundLayerData(fieldSize, _tileData.Values.ToArray(), _resData.ToArray());
            general.managers.saves.SaveSystem.testMap = groundData.ToJson();
        }

        private void SetBlockedTiles()
        {
            // CircleBrush sets level 0 on every cell it covers, and SpawnBlockers puts rock only
            // on levels above 0, so these brushes carve open ground.
            const int offset = 5;
            var range = Mathf.Min(fieldSize.x, fieldSize.y);

            CircleBrush(range, int2.zero, offset);

            const int islandQty = 4;
            var degr = 360f / islandQty;
            // degr is 90 for four islands; the first island starts with A between 0 and 90 and L
            // of 6.25.
            var island = new VPos(Random.Range(0f, degr), offset * 1.25f);

            for (var i = 0; i < islandQty; ++i)
            {
                // Float bounds, so the radius is anywhere from 2 to 3; the next brush, with L of
                // 10, gets 3 to 4.
                CircleBrush(range, island.ToScal2, Random.Range(2, 3));

                var holer = island.Copy();
                holer.A += RandomUtilities.RandaHole(20, 30);
                holer.L = offset * 2;
                CircleBrush(range, holer.ToScal2, Random.Range(3, 4));

                // The int overload excludes its max, so each step adds 90 plus a value from -5 to
                // 14.
                island.A += degr + Random.Range(-5, 15);
            }

            var edge = new VPos(0, range - 2);
            var wallSegments = 36;
            for (var c = 0; c < wallSegments; c++)
            {
                var edg = edge.Copy();
                // Random.Range(-1, 1) on ints yields -1 or 0, so each segment's L is range-2 or
                // 0.75 less.
                edg.L += Random.Range(-1, 1) * 0.75f;

                CircleBrush(range, edg.ToScal2, 1.5f);

                edge.A += 360f / wallSegments;
            }
        }

        private void SpawnBlockers()
        {
            var blockers = _tileData.Values.Where((v) => v.level > 0);
            foreach (var blocker in blockers)
            {
                // Rock is parented to the tile, so it moves and is destroyed with it.
                var selTile = _tileDb[blocker.coord].Tf;
                Instantiate(blockRock, selTile.position, selTile.rotation, selTile);
            }
        }

        private void SetStartMaterials(List<ResourceNodeRunData> resourceNodeDatas)
        {
            var surfResSel = layerDatasheet.resourcesDistribution.Select((v) => v.resType).ToArray();
            var tileKeys = _tileDb.Keys.Where((v) => v.Equals(int2.zero) && Mathf.Abs(v.x) < 2 && Mathf.Abs(v.y) < 2).GetRandomElements(surfResSel.Length).ToArray();

            for (var index = 0; index < surfResSel.Length; index++)
            {
                resourceNodeDatas.Add(
                    new ResourceNodeRunData(
                        surfResSel[index],
                        tileKeys[index],
                        BaseTile.NodeCoords.GetRandomElement()
                    )
                );
            }
        }

        private void SpawnResNode(ResourceNodeRunData resRunData)
        {
            var tile = _tileDb[resRunData.parentCoords].Tf;
            var selPos = math.float3(tile.position) + BaseTile.GetPhysCoord(resRunData.coords);
            // Marks the node cell taken so small-building markers skip it.
            _tileData[resRunData.parentCoords].BlockCoord(resRunData.coords, true);

            var resNode = Instantiate(resourceNode, selPos, tile.rotation, tile);
            resNode.SetType(resRunData.resType);
            resNode.SetAmount(resRunData.startAmt, resRunData.currAmount);
            resNode.SetCoords(resRunData.parentCoords, resRunData.coords);
        }

        private void Init()
        {
            _nodeDisplay = new BuildNodeDisplay(this);
            _tf = transform;
            _navMesh = GetComponent<NavMeshSurface>();
            _surfMatProb = layerDatasheet.GetResourceProbs();
            _surfMatAmt = layerDatasheet.GetResourceStartAmt();
        }

        private void SetFieldData()
        {
            // Keys run from -fieldSize to fieldSize-1: fieldSize (3,3) gives x and y in -3..2, 36
            // tiles.
            for (var x = -fieldSize.x; x < fieldSize.x; x++)
            {
                for (var y = -fieldSize.y; y < fieldSize.y; y++)
                {
                    var coord = new int2(x, y);
                    _tileData[coord] = new world.land.data.BaseTileData(coord);
                }
            }
        }

        private BaseTile InstantiateTile(world.land.data.BaseTileData btd)
        {
            var currTile = Instantiate(tile, _tf.position, _tf.rotation, _tf);
            var key = btd.coord;
            currTile.SetData(key, btd.blocked);
            // Placed by local position, so the grid follows the root's transform.
            currTile.transform.localPosition = PhysTileCoords(key);
            _tileDb[key] = currTile;
            return currTile;
        }


        public static float3 PhysTileCoords(int2 v2) => new float3(v2.x * TileSize, 0, v2.y * TileSize);

        /// <summary>
        /// Each row's half-width comes from the circle equation; keys are clamped to
        /// -limit..limit-1, the keys SetFieldData makes, so outside points stack on the border.
        /// </summary>
        public void CircleBrush(int limit, float2 center, float radius)
        {
            for (var zi = -(int)radius; zi < (int)radius; zi++)
            {
                // Radius 2 at (0,0): rows -2..1; row -2 has asin(-1), so the half-width rounds to
                // 0 and adds nothing, while rows -1, 0 and 1 get half-width 2, so x runs -2..1 and
                // 12 keys are set.
                var xi = (int)Math.Round(Mathf.Cos(Mathf.Asin(zi / radius)) * radius);

                for (var xxi = -xi; xxi <  xi; xxi++)
                {
                    var keyX = Mathf.Clamp((int)(center.x + xxi), -limit, limit - 1);
                    var keyY = Mathf.Clamp((int)(center.y + zi), -limit, limit - 1);
                    var key = new int2(keyX, keyY);
                    _tileData[key] = _tileData[key].Level(0);
                }
            }
        }

        private void Update() { }

        public void PlaceBuilding(int2 tileCoord, int2 nodeCoord, ConstructionState cState, bool restore)
        {
            // A nonzero node takes one cell; (0,0) stands for the whole tile, which is replaced by
            // a copy with blocked set.
            if (!nodeCoord.Equals(new int2(0, 0)))
            {
                var ground = _tileData[tileCoord];
                ground.BlockCoord(nodeCoord, true);
            }
            else
            {
                _tileData[tileCoord] = new world.land.data.BaseTileData(_tileData[tileCoord]) {
                    blocked = true
                };
            }

            // Markers are cleared and tracking stopped, then the nav mesh is rebaked.
            NodeDisplay.Clear();
            _navMesh.BuildNavMesh();
            var testGroundSaveList = general.managers.saves.SaveSystem.levelBuildingList;
            testGroundSaveList.TryAdd(WorldManager.I.CurrentMapLayerKey);
            general.managers.saves.SaveSystem.levelBuildingList = testGroundSaveList;
            // With restore set, the construction state is not written to the save.
            if (restore) return;
            general.managers.saves.SaveSystem.SetConstructionState(WorldManager.I.CurrentMapLayerKey, cState, new Pair<int2, int2>(tileCoord, nodeCoord));
        }

        public Pair<string, int> GroundRootCoords()
        {
            return new Pair<string, int>(WorldManager.currentMapKey, WorldManager.currentMapLayer);
        }

        /// <summary>
        /// Disposed in OnDestroy; nothing here removes entries.
        /// </summary>
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        public void AddDisposers(IDisposable disposer)
        {
            _disposables.Add(disposer);
        }

        private void OnDestroy()
        {
            _disposables.ForEach(d => d.Dispose());
        }
    }
}
