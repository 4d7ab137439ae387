/*
 * One material with its amount, used to build the intake, result and catalyst lists of a recipe.
 */
using System;
using Random = UnityEngine.Random;

namespace logic.crafting.data
{
	[Serializable]
	public struct RecipeComponent
	{
		public world.data.ResMatType matType;
		public int amount;

		public RecipeComponent(world.data.ResMatType matType, int amount)
		{
			this.matType = matType;
			this.amount = amount;
		}

		public override string ToString()
		{
			return $"{base.ToString()}  {matType.ParseToString()}::{amount}";
		}
	}
}
