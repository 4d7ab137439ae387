/*
 * Owns a crafting machine's ingredient and result backpacks, built through subclass factory
 * methods, and forwards ingredient changes to the machine's callback. Init must run before the
 * storage properties are used, because it sets the sizes and the machine that the factories read
 * and then creates both backpacks. Dispose removes the callback subscription.
 */
using System;
using System.Collections.Generic;
using logic;
using UnityEngine;
using world.data;

namespace world.land.environment.craft.subsys
{
    [Serializable]
    public abstract class CraftBackpackProcessorBase : IDisposable
    {
        /// <summary>
        /// These defaults of 2 apply only until Init overwrites them with the machine's sizes.
        /// </summary>
        [SerializeField] protected int ingredStorageSize = 2;
        [SerializeField] protected int resultStorageSize = 2;

        private VirtualBackpackBase _ingredientBackpack;
        private VirtualBackpackBase _resultBackpack;

        private CraftingMachine _machine;

        private Action<Dictionary<ResMatType, int>> _canCraftByItems;

        protected abstract VirtualBackpackBase MakeResultBackpack();

        protected abstract VirtualBackpackBase MakeIngredBackpack();
        public VirtualBackpackBase storVbp => _ingredientBackpack;
        public VirtualBackpackBase resultVbp => _resultBackpack;

        public void Init(CraftingMachine machine, Action<Dictionary<ResMatType, int>> canCraftByItems, int ingSize, int resSize)
        {
            _machine = machine;
            _canCraftByItems = canCraftByItems;
            ingredStorageSize = ingSize;
            resultStorageSize = resSize;
            
            // Sizes and _machine are assigned first because the basic factories read them for
            // capacity and for the tag in the storage name.
            _ingredientBackpack = MakeIngredBackpack();

            _resultBackpack = MakeResultBackpack();

            storVbp.events.OnItemsUpdateSub(_canCraftByItems);
        }


        protected VirtualBackpackBase IngredientVbpBasic() =>
            new VirtualBackpack(ingredStorageSize, 0, $"CraftMachine_{_machine.GetTag()}_IngredStorage", true);
        protected VirtualBackpackBase ResultVbpBasic() =>
            new VirtualBackpack(resultStorageSize, 0, $"CraftMachine_{_machine.GetTag()}_ResultStorage", true);
        public void Dispose() => storVbp.events.OnItemsUpdateSub(_canCraftByItems, false);

        /// <summary>
        /// Ingredient storage comes first and result storage second.
        /// </summary>
        public VirtualBackpackBase[] GetAllBackPacks() => new VirtualBackpackBase[] { storVbp, resultVbp};
    }
}
