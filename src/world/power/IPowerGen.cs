/*
 * Power generator contract: reports CurrentPower, raises OnPowerChange with itself and an int, and
 * subscribes to a manager and to changes.
 */
using System;

namespace world.power
{
    public interface IPowerGen : IBuildingCoords
    {
        event System.Action<IPowerGen, int> OnPowerChange;
        int CurrentPower { get;}
        void SubscribeToManager();
        void SubToChange(Action<IPowerGen, int> generatedPowerChange, bool sub = true);
    }
}
