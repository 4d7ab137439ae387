/*
 * Kinds of crafting machine: Smelter is 0, Workbench is 1.
 */
namespace logic.crafting.data
{
	public enum CraftMachineType
	{
		Smelter,
		Workbench
	}
}
