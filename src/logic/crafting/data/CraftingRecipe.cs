/*
 * Serializable recipe data: what a machine of a given type consumes, produces and needs as a
 * catalyst, along with time, tier, power, research and id requirements. ToText renders the
 * material lists as one readable line, and the recipe storage uses that line as each recipe's
 * name.
 */
using System;
using System.Linq;
using UnityEngine;

namespace logic.crafting.data
{
	[Serializable]
	public struct CraftingRecipe
	{
		public string name;
		public RecipeComponent[] intake;
		public RecipeComponent[] result;
		public RecipeComponent[] catalyst;
		public int productionTime;
		public CraftMachineType machineType;
		public int minTier;
		public bool needPlayer;
		public int powerNeeded;
		public string researchNeeded;
		public string id;

		public CraftingRecipe(string name, RecipeComponent[] intake, RecipeComponent[] result, RecipeComponent[] catalyst,
			int productionTime,
			CraftMachineType machineType, int minTier, bool needPlayer, int powerNeeded, string researchNeeded, string id)
		{
			this.name = name;
			this.intake = intake;
			this.result = result;
			this.catalyst = catalyst;
			this.productionTime = productionTime;
			this.machineType = machineType;
			this.minTier = minTier;
			this.needPlayer = needPlayer;
			this.powerNeeded = powerNeeded;
			this.researchNeeded = researchNeeded;
			this.id = id;
		}

		/// <summary>
		/// Describes a machine state rather than a real recipe: result is null, minTier is -1,
		/// research and id are empty, and the machine type is fixed to Smelter.
		/// </summary>
		public CraftingRecipe(RecipeComponent[] intake, RecipeComponent[] catalyst, bool needPlayer,
			int powerNeeded)
		{
			name = "Machine_State";
			this.intake = intake;
			this.result = null;
			this.catalyst = catalyst;
			productionTime = 0;
			machineType = CraftMachineType.Smelter;
			minTier = -1;
			this.needPlayer = needPlayer;
			this.powerNeeded = powerNeeded;
			researchNeeded = "";
			id = "";
		}

		public string ToText()
		{
			string intakeText = string.Join(" & ", intake
				.Select(v => $"{v.amount} {v.matType.ParseToString()}"));
			// Only a non-empty catalyst list adds the " with " section; intake and result are
			// always printed, as "amount material" entries joined by " & ".
			bool hasCatalyst = catalyst.Length > 0;
			string catalystText = hasCatalyst
				? string.Join(" & ", catalyst
					.Select(v => $"{v.amount} {v.matType.ParseToString()}"))
				: "";
			string resultText = string.Join(" & ", result
				.Select(v => $"{v.amount} {v.matType.ParseToString()}"));

			// With a catalyst it is named before the result, e.g. "2 A & 1 B with 1 C to 1 D".
			return $"{intakeText}{(hasCatalyst ? " with " + catalystText : "")} to {resultText}";
		}
		
	}
}
