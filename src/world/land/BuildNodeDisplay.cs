/*
 * Shows clickable markers for placing a building on the free tile near the player. A toggle turns
 * tracking on and builds markers for the chosen size; from then on Update, driven by Ticker, looks
 * for a free tile within 8 units of the player on x and z and rebuilds the markers whenever that
 * tile changes or reappears. Small size gets one marker per open node of the tile, Medium one
 * enlarged marker for the whole tile, Large none. Clicking a marker opens the build catalogue and
 * stores the tile and node in BuildingManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core.scene;
using core.ui;
using general;
using general.managers;
using general.managers.prefabs;
using Unity.Mathematics;
using Utilities;
using world.building.scene;
using world.data;
using world.land.data;
using Object = UnityEngine.Object;

namespace world.land
{
    public class BuildNodeDisplay : IDisposable
    {
        public BuildNodeDisplay(GroundRoot gRoot)
        {
            _gRoot = gRoot;
            // Stays subscribed until Dispose, so an instance keeps its Update running until it is
            // disposed.
            Ticker.OnTick += Update;
        }

        private GroundRoot _gRoot;

        
        private BaseTile _prevTile;
        private bool _isUpdating;
        /// <summary>
        /// Candidate tiles, refreshed only when markers are built; Update searches this cached
        /// array.
        /// </summary>
        private BaseTile[] _freeTiles;


        private readonly List<ColliderSelector> _selectionNodes = new List<ColliderSelector>();

        private bool _subbed;

        private void Update()
        {
            if (!_isUpdating)
                return;

            var tile = GetClosestTile(_freeTiles).FirstOrDefault();
            if (tile == null)
            {
                ClearNodes();
                // Forgotten, so coming back to the same tile builds its spots again.
                _prevTile = null;
                return;
            }

            // The first tile seen after a toggle only sets the reference, as the toggle built its
            // nodes; nodes are rebuilt when the player moves onto a different tile, or comes back
            // after they were cleared.
            if (_prevTile == null && _selectionNodes.Count > 0)
                _prevTile = tile;

            // Rebuilds only when no tile is remembered or the key differs, so standing on one tile
            // keeps the same markers instead of recreating them every tick.
            if (_prevTile == null || !tile.CoordKey.Equals(_prevTile.CoordKey))
            {
                _prevTile = tile;
                ClearNodes();
                switch (BuildingManager.I.currentSize)
                {
                    case world.land.environment.build.data.BuildingSize.Large:
                        break;
                    case world.land.environment.build.data.BuildingSize.Small:
                        InstantiateSmallNodes();
                        break;
                    case world.land.environment.build.data.BuildingSize.Medium:
                        InstantiateMediumNodes();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public void ToggleSmall(bool b)
        {
            _isUpdating = b;
            // The size is set even when turning off, so it stays the last one toggled.
            BuildingManager.I.currentSize = world.land.environment.build.data.BuildingSize.Small;

            if (!b)
            {
                ClearNodes();
                return;
            }

            InstantiateSmallNodes();
        }

        private void ClearNodes()
        {
            foreach (var node in _selectionNodes)
            {
                Object.Destroy(node.gameObject);
            }

            // Hides the catalogue together with the markers; skipped when no canvas or build UI
            // exists.
            if (GameCanvasScript.instance && GameCanvasScript.instance.buildUi != null)
            {
                GameCanvasScript.instance.buildUi?.HideCatalogue();
            }

            _selectionNodes.Clear();
        }

        /// <summary>
        /// Free means not blocked, not the (0,0) tile and level 0 or below; SpawnBlockers puts rock
        /// on every tile with level above 0.
        /// </summary>
        private BaseTile[] GetFreeTiles() => _gRoot.TileDb.Values.Where((tile) =>
                !tile.blocked && CrutchZeroPos(tile) && _gRoot.TileData[tile.CoordKey].level < 1)
            .ToArray();

        /// <summary>
        /// Not a distance sort: returns the first tile in array order whose center lies inside the
        /// open 16×16 square centered on the player, so the result has at most one element and is
        /// empty when none qualify.
        /// </summary>
        private static BaseTile[] GetClosestTile(BaseTile[] tiles)
        {
            var mainPlayer = player.PlayerController.main;

            const float sideLength = 4 + 4;
            for (var index = 0; index < tiles.Length; index++)
            {
                var tile = tiles[index];
                var diff = tile.GetWorldPosition() - mainPlayer.transform.position;
                if (diff.x < sideLength && diff.z < sideLength &&
                    diff.x > -sideLength && diff.z > -sideLength)
                {
                    return new[] { tile };
                }
            }

            return new BaseTile[0];
        }

        private static bool CrutchZeroPos(BaseTile tile) => !tile.CoordKey.Equals(new int2(0, 0));

        public void ToggleMedium(bool b)
        {
            _isUpdating = b;
            BuildingManager.I.currentSize = world.land.environment.build.data.BuildingSize.Medium;

            if (!b)
            {
                ClearNodes();
                return;
            }

            InstantiateMediumNodes();
        }

        private void InstantiateSmallNodes()
        {
            _freeTiles = GetFreeTiles();
            var freeClosest = GetClosestTile(_freeTiles);
            foreach (var t1 in freeClosest)
            {
                foreach (var sqc in BaseTile.NodeCoords)
                {
                    // Skips nodes already taken, such as cells holding resource nodes or small
                    // buildings.
                    if (_gRoot.TileData[t1.CoordKey].NodeBlocked(sqc))
                        continue;

                    var nodePos = t1.GetPhysSquareCoord(sqc);
                    var sel = Object.Instantiate(PrefabManager.I.tileSelectCube);
                    sel.transform.position = nodePos;
                    // foreach variables are fresh per iteration, so each callback keeps its own
                    // tile and node.
                    sel.SetPointerUp(() => { HandlerSmall(world.land.environment.build.data.BuildingSize.Small, t1.CoordKey, sqc); });
                    _selectionNodes.Add(sel);
                }
            }
        }


        private void InstantiateMediumNodes()
        {
            _freeTiles = GetFreeTiles();
            var freeClosest = GetClosestTile(_freeTiles);
            foreach (var t1 in freeClosest)
            {
                var tWorld = t1.GetWorldPosition();
                var sel = Object.Instantiate(PrefabManager.I.tileSelectCube);
                var selTransform = sel.transform;
                selTransform.position = tWorld;
                // Scaled by 4 in x and z so one marker covers the tile rather than a single node.
                selTransform.localScale = new UnityEngine.Vector3(4, 1, 4);
                sel.SetPointerUp(() => { HandlerMedium(world.land.environment.build.data.BuildingSize.Medium, t1.CoordKey); });
                _selectionNodes.Add(sel);
            }
        }

        /// <summary>
        /// Stores the tile with node (0,0), which stands for the whole tile, and opens the catalogue.
        /// </summary>
        private void HandlerMedium(world.land.environment.build.data.BuildingSize medium, int2 t1CoordKey)
        {
            UnityEngine.Debug.Log($"Clicked on medium-sized node with coord {t1CoordKey}");
            GameCanvasScript.instance.buildUi.ShowBuildCatalogue();
            BuildingManager.I.SetSelectedCoord(t1CoordKey, int2.zero);
        }

        private void HandlerSmall(world.land.environment.build.data.BuildingSize small, int2 tileCoordKey, int2 sqc)
        {
            UnityEngine.Debug.Log($"Clicked on small-sized node with coord {tileCoordKey}:{sqc}");
            GameCanvasScript.instance.buildUi.ShowBuildCatalogue();
            // Every NodeCoords entry is nonzero, so this selects a single cell, unlike the (0,0)
            // stored for Medium.
            BuildingManager.I.SetSelectedCoord(tileCoordKey, sqc);
        }

        public void Dispose()
        {
            Ticker.OnTick -= Update;
        }

        public void Clear()
        {
            // Called after a building is placed; tracking stops, so markers do not return until a
            // size is toggled again.
            _isUpdating = false;
            ClearNodes();
        }
    }
}
