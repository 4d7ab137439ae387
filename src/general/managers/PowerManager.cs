using System;
using UnityEngine;
using world;
using world.power;

namespace general.managers
{
    /// <summary>
    /// Singleton holding one PowerGrid; only the first instance registers as I.
    /// </summary>
    public class PowerManager : IDisposable
    {
        public static PowerManager I;
        
        private readonly PowerGrid _singlePowerGrid;

        public PowerManager()
        {
            if(I != null)
                return;
            
            I = this;
            _singlePowerGrid = new ();
        }

        public void Dispose()
        {
            _singlePowerGrid.Dispose();
        }

        public void SubscribeGen(PowerGenerator powerGenerator)
        {
            _singlePowerGrid.SubscribeGen(powerGenerator);
        }

        public void UnSubscribeGen(PowerGenerator powerGenerator)
        {
            _singlePowerGrid.UnSubscribeGen(powerGenerator);
        }
    }
}
