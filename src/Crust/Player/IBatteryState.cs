/*
 * Declares a battery contract: observers for time, supply and fill values, a seconds count reduced
 * through TakeSeconds, and charging with a CanCharge flag and its change event.
 */
using System;
using Utility;
using Utility.Tools.Observers;

namespace Crust.Player
{
    public interface IBatteryState
    {
        ValueObserverBase<int> TimeObserver { get; }
        ValueObserverBase<bool> SupplyObserver { get; }
        ValueObserverBase<float> FillObserver { get; }

        void Charge();

        bool CanCharge { get; }

        int SecondsLeft { get; }

        event Action<bool> OnCanCharge;

        void TakeSeconds(int i);
    }
}
