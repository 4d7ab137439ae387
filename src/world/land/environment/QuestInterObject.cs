/*
 * A toggle object whose type is chosen in the inspector. Its pin opens the header UI with no
 * backpacks, and clicks are skipped while interactions are locked. Breaking the connection also
 * turns off the header items.
 */
using core.ui;
using UnityEngine;
using UnityEngine.Events;
using Utility.Lockers;
using world.data;
using world.land.environment.enums;


namespace world.land.environment
{
    public class QuestInterObject : ToggleInterObject
    {
        [SerializeField]
        InterObjectType _objectType;
        public override InterObjectType GetInterType()
        {
            return _objectType;
        }

        /// <summary>
        /// This replaces the base toggle action, so clicking this pin never invokes OnToggle.
        /// </summary>
        protected override UnityAction InterObjectAction(InterDataPack dataPack)
        {

            return () =>
            {
                ToggleAction(dataPack);
                
                
            };
        }


        private void ToggleAction(InterDataPack dataPack)
        {
            if (Locker.Interactions.Locked) { return; }

            GameCanvasScript.instance.ToggleHeaderUi( null, null, dataPack);
        }

        public override void BreakConnection()
        {
            base.BreakConnection();
            
            GameCanvasScript.instance.TurnOffHeaderItems();
        }
    }
}
