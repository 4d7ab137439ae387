/*
 * Declares a static entry point for showing a tile's menu; its body takes a base tile and performs
 * no work.
 */
using core.ui;
using NavMeshPlus.Components;
using UnityEngine;
using UnityEngine.AI;
using Utilities;
using static Utilities.Ext;
using static UnityEngine.Object;
using Transform = UnityEngine.Transform;
using world.land;

namespace general
{
    public static class GameWorldController
    {
        public static void ShowTileMenu(BaseTile baseTile) {
        }
    }
}
