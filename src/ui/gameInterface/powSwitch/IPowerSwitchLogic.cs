/*
 * Power switch contract taking amount and maximum tuples for setup and fill updates.
 */
namespace ui.gameInterface.powSwitch
{
	public interface IPowerSwitchLogic
	{
		void Switch();
		void SetValues((int amt, int maxAmt) amts, bool currState, string customText = "");
		void UpdateFill((int amt, int maxAmt) amts,bool state);
	}
}
