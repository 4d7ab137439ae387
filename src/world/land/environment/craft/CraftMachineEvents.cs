/*
 * Wraps two private events for a crafting machine, recipe conditions and progress, behind
 * subscribe and invoke methods so outside code cannot replace the handler list. Dispose drops
 * every subscriber from both.
 */
using System;
using System.Collections.Generic;
using world.data;

namespace world.land.environment.craft
{
    public class CraftMachineEvents : IDisposable
    {
        /// <summary>
        /// Tuple order as CraftingMachine fills it: all ingredients present, ingredient storage
        /// contents, person present, and effective power (zero while the machine is off).
        /// </summary>
        private event Action<(bool, Dictionary<ResMatType, int>, bool, int)> OnRecipeConditionsMet;
        public void OnRecipeConditionsMetSub(Action<(bool, Dictionary<ResMatType, int>, bool, int)> handler, bool sub = true)
        {
            if (sub)
                OnRecipeConditionsMet += handler;
            else
                OnRecipeConditionsMet -= handler;
        }
        
        private event Action<(int, float)> OnProgressChange;
        public void OnProgressChangeSub(Action<(int, float)> handler, bool sub = true)
        {
            if (sub)
                OnProgressChange += handler;
            else
                OnProgressChange -= handler;
        }

        /// <summary>
        /// The null-conditional invoke makes raising with no subscribers, or after Dispose, a
        /// no-op.
        /// </summary>
        public void OnRecipeConditionsInvoke((bool, Dictionary<ResMatType, int>, bool, int) value) =>
            OnRecipeConditionsMet?.Invoke(value);
        public void OnProgressChangeInvoke((int, float) value) =>
            OnProgressChange?.Invoke(value);
        public void Dispose()
        {
            OnProgressChange = null;
            OnRecipeConditionsMet = null;
        }
    }
}
