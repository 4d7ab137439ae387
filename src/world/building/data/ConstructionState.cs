/*
 * Serializable snapshot of a construction site: id, completion flag, resources already built in,
 * tile and node coordinates, and progress on the current item. The copy constructor replaces only
 * the progress and shares the same builtInResources array reference rather than cloning it.
 * ToString builds a colored debug dump.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using logic.crafting.data;
using world.land.environment.build.data;
using Object = UnityEngine.Object;

namespace world.building.data
{
    [Serializable]
    public struct ConstructionState
    {
        public string id;
        public bool isComplete;
        public RecipeComponent[] builtInResources;
        public int2 tileCoord;
        public int2 nodeCoord;
        public float currentItemProgress;

        public ConstructionState(string id, int2 tileCoord, int2 nodeCoord, bool isComplete = false,
            float currentItemProgress = 0f, params RecipeComponent[] builtInResources)
        {
            this.id = id;
            this.isComplete = isComplete;
            this.builtInResources = builtInResources;
            this.tileCoord = tileCoord;
            this.nodeCoord = nodeCoord;
            this.currentItemProgress = currentItemProgress;
        }

        public ConstructionState(ConstructionState constructionState, float currProgress)
        {
            id = constructionState.id;
            isComplete = constructionState.isComplete;
            builtInResources = constructionState.builtInResources;
            tileCoord = constructionState.tileCoord;
            nodeCoord = constructionState.nodeCoord;
            currentItemProgress = currProgress;
        }

        public override string ToString()
        {
            return $"{base.ToString()}" +
                   $"\nID: {id}" +
                   $"\nIs Complete: {isComplete.ColBool()}" +
                   $"\nCurrent Progress: {(currentItemProgress * 100).Col(Color.HSVToRGB(0.33f * currentItemProgress, 1, 1))}%"+
                   $"\nBuiltInResources:\n --{builtInResources.Print("\n --")}";
        }
    }

}
