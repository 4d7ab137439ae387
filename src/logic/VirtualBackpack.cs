/*
 * Defines three backpack variants on a shared base whose stored amounts, capacity and delta events
 * they read. The plain variant caps the total of all materials by one capacity, and the named
 * variant only adds a settable name to it. The type-limited variant instead caps each material by
 * a per-material recipe amount. It subscribes to the base's delta events so that each removal of a
 * material also lowers that material's recipe amount.
 */
using logic.crafting.data;
using UnityEngine;
using Utilities;
using world.data;

namespace logic
{
    public class VirtualBackpack : VirtualBackpackBase
    {
        /// <summary>
        /// Passes every setting to the base unchanged; the tag and save flag defaults apply when
        /// callers omit them.
        /// </summary>
        public VirtualBackpack(int maxCapacity, float acquisitionDelay, string tag = "Player's Backpack", bool saveData = true)
            : base(maxCapacity, acquisitionDelay, tag, saveData){}

        public float Proficiency() => _proficiency;

        /// <summary>
        /// The material type is ignored: all materials share one pool, so with maxCapacity 10 and 7
        /// items of any mix held, any type gets 3.
        /// </summary>
        public override int GetFreeSpace(ResMatType resMatType)
        {
            var freeSpace = maxCapacity - CurrentAmount();
            Debug.Log($"[{Tag}] Current Free Space: {freeSpace}");
            return freeSpace;
        }

        /// <summary>
        /// Returns an empty string; VirtualBackpackWithName is the variant that reports a real
        /// name.
        /// </summary>
        public override string GetName() => "";
    }
    
    public class VirtualBackpackWithName : VirtualBackpack
    {
        string _name;
        
        public VirtualBackpackWithName(int maxCapacity, float acquisitionDelay, string name, string tag = "Player's Backpack", bool saveData = true)
            : base(maxCapacity, acquisitionDelay, tag, saveData)
        {
            _name = name;
        }

        /// <summary>
        /// The name can be replaced after construction, and GetName returns whatever was set last.
        /// </summary>
        public void SetName(string name) => _name = name;
        
        public override string GetName() => _name;
    }
    
    public class VirtualBackpackTypeLimited : VirtualBackpackBase
    {
        /// <summary>
        /// Each entry pairs a material with the amount still wanted, and these amounts shrink as
        /// UpdateRequiredItems handles removals.
        /// </summary>
        RecipeComponent[] _recipeLimits;
        
        public VirtualBackpackTypeLimited(RecipeComponent[] recipeLimits, int maxCapacity, float acquisitionDelay,
            string tag = "Player's Backpack")
            : base(maxCapacity, acquisitionDelay, tag, true)
        {
            _recipeLimits = recipeLimits;
            Debug.Log("[LIMITED VBP] Recipe Limits: " + _recipeLimits.Print("\n"));
            // Subscribing here means removals feed UpdateRequiredItems for the life of the
            // backpack.
            events.OnDeltaSub(UpdateRequiredItems, true);
        }
        void UpdateRequiredItems((ResMatType, int) obj)
        {
            // Only removals change the limits; positive deltas fall through to the log unchanged.
            if (obj.Item2 < 0)
            {
                for (int index = 0; index < _recipeLimits.Length; index++)
                {
                    var recipeComponent = _recipeLimits[index];
                    if (recipeComponent.matType == obj.Item1)
                    {
                        int currentAmt = recipeComponent.amount;
                        // The delta is negative, so adding it lowers the limit, for example 5 with
                        // a delta of -2 becomes 3. Every entry for the material is updated, not
                        // just the first.
                        _recipeLimits[index] = new RecipeComponent {matType = recipeComponent.matType, amount = currentAmt + obj.Item2};
                        Debug.Log($"[{"UpdateRequiredItems".Col(ClrUtil.Method)}] Material: {obj.Item1}, " +
                                  $"current Recipe amount: {currentAmt}, new recipe amount: {_recipeLimits[index].amount}, amount value: {obj.Item2}");
                    }
                }
            }

            Debug.Log($"[{"UpdateRequiredItems".Col(ClrUtil.Method)}] Updated recipe Limits:\n{_recipeLimits.Print("\n")}");
        }

        public float Proficiency() => _proficiency;

        /// <summary>
        /// Free space is the remaining recipe amount for that material less what the backpack already
        /// holds of it, never below 0, and ignores maxCapacity.
        /// Materials not in the recipe get 0, so they cannot be stored.
        /// </summary>
        public override int GetFreeSpace(ResMatType resMatType)
        {
            Debug.Log("[LIMITED VBP] Get Free space by material type "+ resMatType.ToString().Col(System.Drawing.Color.Chocolate));
            // If a material appears more than once, only the first entry decides the result.
            for (int i = 0; i < _recipeLimits.Length; i++)
            {
                var recipeComponent = _recipeLimits[i];
                if (recipeComponent.matType == resMatType)
                {
                    // When nothing of the material is held, TryGetValue leaves held at 0, so the
                    // whole recipe amount is free.
                    resItems.TryGetValue(resMatType, out int held);
                    int free = Mathf.Max(0, recipeComponent.amount - held);
                    Debug.Log($"[LIMITED VBP] Material Type Found, free space {free}");
                    return free;
                }
            }

            return 0;
        }
        
        public override string GetName() => "";
    }
}
