/*
 * Editor asset holding the recipe list, with two context-menu commands that get ids from RandIdGen
 * and then rename each recipe to its ToText line.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;
using Utilities.tools.web;

namespace logic.crafting.data
{
	[CreateAssetMenu(fileName = "Recipe_Storage", menuName = "ScriptableObjects/Storage/Recipe", order = 2)]
	public class RecipeStorageScr : ScriptableObject
	{
		[SerializeField]
		private CraftingRecipe[] recipes;
		public CraftingRecipe[] Recipes => recipes;

		[ContextMenu("Generate random IDs")]
		public void GenerateIds()
		{
			RandIdGen.Do(SetIdsToRecipes, recipes.Length, 12);
		}

		[ContextMenu("REPLACE random IDs")]
		public void GenerateIdsReplace()
		{
			RandIdGen.Do(SetReplaceIdsToRecipes, recipes.Length, 12);
		}

		/// <summary>
		/// Fills only empty ids and stops at the shorter of the two arrays; each struct is copied,
		/// changed and written back, because editing only the local copy would leave the array
		/// unchanged.
		/// </summary>
		private void SetIdsToRecipes(string[] ids)
		{
			for (int i = 0; i < Math.Min(ids.Length, recipes.Length); i++)
			{
				var recipe = recipes[i];
				recipe.name = recipe.ToText();
				if (recipe.id.IsNullOrEmpty())
				{
					recipe.id = ids[i];
				}

				recipes[i] = recipe;
			}
		}

		/// <summary>
		/// Overwrites every id, looping over ids.Length.
		/// </summary>
		private void SetReplaceIdsToRecipes(string[] ids)
		{
			for (int i = 0; i < ids.Length; i++)
			{
				var recipe = recipes[i];
				recipe.name = recipe.ToText();
				recipe.id = ids[i];
				recipes[i] = recipe;
			}
		}

	}
}
