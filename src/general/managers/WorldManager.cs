/*
 * A singleton holding the current ground root and map key. Setting a ground root hooks
 * BuildingManager's RestoreBuildings to the root's load event and registers a disposer on the root
 * that unhooks it.
 */
using System;
using UnityEngine;
using Utilities.tools;
using world;
using world.land;
/*
 now it is managing the little game space switch 
 */
namespace general.managers
{
    public class WorldManager
    {
        public static WorldManager I;
        public event Action<GroundRoot> OnGroundRootLoaded;
        /// <summary>
        /// With the default key and layer, this is TestMapResources_0_Buildings.
        /// </summary>
        public string CurrentMapLayerKey => currentMapKey + "_" + currentMapLayer + "_Buildings";

        public static string currentMapKey = "TestMapResources";
        public static int currentMapLayer = 0;
        
        public GroundRoot groundRoot { get; private set; }

        public WorldManager()
        {
            if(I != null)
                return;
            
            I = this;

        }

        public void SetCurrentGround(GroundRoot gRoot, string rootKey)
        {
            groundRoot = gRoot;
            // The key is static, so this also changes CurrentMapLayerKey for every reader.
            currentMapKey = rootKey;

            groundRoot.OnGroundRootLoaded += BuildingManager.I.RestoreBuildings;
            groundRoot.AddDisposers(new Disposer( 
                     ()=> gRoot.OnGroundRootLoaded -= BuildingManager.I.RestoreBuildings
            ));
        }
    }
}
