/*
 * Interactable whose pin toggles the header UI with a receiver and an emitter backpack supplied by
 * the subclass. Clicks are ignored while interactions are locked.
 */
using Utility.Lockers;
using core.ui;
using logic;
using UnityEngine;
using UnityEngine.Events;
using world.data;



namespace world.land.environment
{
    public abstract class InterObjectWithUi : InterObject
    {
        protected override UnityAction InterObjectAction(InterDataPack dataPack)
        {
            return () =>
            {
                // The lock is checked when the pin is clicked, not when the action is built.
                if (!Locker.Interactions.Locked)
                {
                    Action(dataPack);
                }
            };
        }

        private void Action(InterDataPack dataPack)
        {
            Debug.Log("Inter Object Action");
            GameCanvasScript.instance.ToggleHeaderUi(ReceiverVbp(), EmitterVbp(), dataPack);
        }

        protected abstract VirtualBackpackBase EmitterVbp();
        protected abstract VirtualBackpackBase ReceiverVbp();
    }
}
