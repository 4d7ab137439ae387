/*
 * Names save-data sections, implicitly numbered from 0 in order.
 */
namespace general.managers.saves
{
	public enum SaveSystemKeys
	{
		General,
		Map,
		Backpacks,
		MapResources,
		CraftForges,
		Workbenches,
		ConstructionSites
	}
}
