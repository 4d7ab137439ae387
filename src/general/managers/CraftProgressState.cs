/*
 * Serializable value type bundling a crafting machine, its interactive state, two timing floats
 * and a callback taking an int and a float, all set by one constructor. Being a struct, each
 * assignment copies these fields, while the machine, state and handler still refer to the same
 * objects.
 */
using System;
using core.scene;
using general.managers;
using UnityEngine;
using Utilities.tools;
using world.land.environment.craft;

namespace general.managers {
    [Serializable]
    public struct CraftProgressState {
        public IInterObjectState<CraftMachineState> machineState;
        public CraftingMachine machine;
        public float timeDelta;
        public float timeProgress;
        public Action<(int,float)> handler;
        public CraftProgressState(IInterObjectState<CraftMachineState> machineState, CraftingMachine machine, float timeDelta, float timeProgress, Action<(int,float)> handler) {
            this.machineState = machineState;
            this.machine = machine;
            this.timeDelta = timeDelta;
            this.timeProgress = timeProgress;
            this.handler = handler;
        }
    }
}
