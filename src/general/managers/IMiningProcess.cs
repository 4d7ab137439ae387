/*
 * Declares switching and stopping mining of a resource node into a backpack, with optional bool
 * callbacks.
 */
using logic;
using world.land.environment;

namespace general.managers
{
	public interface IMiningProcess
	{
		void SwitchMining(ResourceNodeBase node, VirtualBackpackBase backpack,
			System.Action<bool> additionalHandlers = null);

		void StopMining(ResourceNodeBase resNode, VirtualBackpackBase vbp, System.Action<bool> additionalHandlers);
	}
}
